/*
 * Keeps a SERVIDOR text per row under an auto-assigned ID.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Conexion
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string SERVIDOR { get; set; }
    }
}
