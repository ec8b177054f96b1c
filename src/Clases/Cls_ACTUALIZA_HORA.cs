/*
 * Stores an integer CantidadHoras per row under an auto-incremented ID.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Actualiza_Hora
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int CantidadHoras { get; set; }
    }
}
