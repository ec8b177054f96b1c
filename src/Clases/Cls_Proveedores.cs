/*
 * Supplier record whose ID the database assigns, alongside a separate int Codigo.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Proveedores 
    {

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NOMBRE { get; set; }
        public int Codigo { get; set; }
    }
}
