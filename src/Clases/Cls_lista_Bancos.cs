/*
 * Plain record pairing a bank code with its name and audit text.
 */
namespace LordaTro.Clases
{
    public class Cls_lista_Bancos
    {
        public int Codigo { get; set; }
        public string NombreBanco { get; set; }
        public string Auditoria { get; set; }
    }
}
