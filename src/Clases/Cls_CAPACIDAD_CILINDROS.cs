/*
 * Maps an int Codigo and NOMBRE to a double Equivalencia; Codigo is separate from the
 * auto-assigned ID.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_CAPACIDAD_CILINDROS
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NOMBRE { get; set; }          
        public int Codigo { get; set; }
        public double Equivalencia { get; set; }
        
    }
}
