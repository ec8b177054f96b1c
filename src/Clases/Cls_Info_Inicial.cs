/*
 * Holds Nplaca, KMInicial, Lect_Inicial, P_Inicial and two AYUDANTE values, all as strings, so any
 * numeric parsing falls to callers.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Info_Inicial
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nplaca { get; set; }
        public string KMInicial { get; set; }
        public string Lect_Inicial { get; set; }
        public string P_Inicial { get; set; }
        public string AYUDANTE { get; set; }
        public string AYUDANTE2 { get; set; }
    }
}
