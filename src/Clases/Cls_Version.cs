/*
 * Parameter name and value, both strings, with no key attributes.
 */
namespace LordaTro.Clases
{
    public class Cls_Version
    {
        public string PARAMETRO { get; set; }
        public string VALOR { get; set; }
    }
}
