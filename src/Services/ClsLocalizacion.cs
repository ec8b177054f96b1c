/*
 * Holds a latitude and a longitude; ObtieneGPS fills it.
 */
namespace LordaTro.Services
{
    public class ClsLocalizacion
    {
        public double LATITUD { get; set; }
        public double LONGITUD { get; set; }
    }
}
