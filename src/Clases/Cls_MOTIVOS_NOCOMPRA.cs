/*
 * Plain record pairing a reason code with its name and audit text.
 */
namespace LordaTro.Clases
{
    public class Cls_MOTIVOS_NOCOMPRA
    {

        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public string Auditoria { get; set; }
    }
}
