/*
 * Device check record: device text, a Valido flag, brand and user cédula, with no key attributes.
 */
namespace LordaTro.Clases
{
    public class Cls_Valida_Dispositivo
    {
        public int ID { get; set; }
        public string Dispositivo { get; set; }
        public bool Valido { get; set; }
        public string Marca { get; set; }

        public string CedulaUsuario { get; set; }


    }
}
