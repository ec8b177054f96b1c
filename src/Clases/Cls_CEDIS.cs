/*
 * Stores a NOMBRE and a text CODIGO under an auto-assigned ID.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_CEDIS
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NOMBRE { get; set; }
        public string CODIGO { get; set; }
    }
}
