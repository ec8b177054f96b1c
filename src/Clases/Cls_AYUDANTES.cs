/*
 * Holds a Nombre, Cedula and IDUSUARIOINTEGRADO per row; sqlite-net assigns ID on insert.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_AYUDANTES
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nombre { get; set; }
        public string Cedula { get; set; }
        public string IDUSUARIOINTEGRADO { get; set; }
    }
}
