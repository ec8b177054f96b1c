/*
 * Gets the device position: the last known location first, and only if there is none a fresh fix
 * at medium accuracy with a 30-second timeout. If both give null, the result keeps 0 for latitude
 * and longitude, which looks like a real position at 0,0. Exceptions from Geolocation are not
 * caught and reach the caller.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace LordaTro.Services
{
    public static class FnGlobales
    {
        public static async Task<ClsLocalizacion> ObtieneGPS()
        {
            var localizacion = new ClsLocalizacion();
            Location location = await Geolocation.GetLastKnownLocationAsync();
            if (location == null)
            {
                location = await Geolocation.GetLocationAsync(new GeolocationRequest
                {
                    DesiredAccuracy = GeolocationAccuracy.Medium,
                    Timeout = TimeSpan.FromSeconds(30)
                });
            }
            if (location != null)
            {
                localizacion.LATITUD = location.Latitude;
                localizacion.LONGITUD = location.Longitude;
            }
            return localizacion;
        }
    }
}
