/*
 * Plain record pairing an expense code with its name and audit text.
 */
using SQLite;

namespace LordaTro.Clases
{
    public class Cls_Lista_Gastos
    {
        public int Codigo { get; set; }
        public string NombreGasto { get; set; }
        public string Auditoria { get; set; }
    }
}
