/*
 * Holds an int Codigo, a BANCO name and Auditoria text.
 */
using SQLite;

namespace LordaTro.Clases
{
    class Cls_BANCOS
    {
        public int Codigo { get; set; }
        public string BANCO { get; set; }
        public string Auditoria { get; set; }
    }
}
