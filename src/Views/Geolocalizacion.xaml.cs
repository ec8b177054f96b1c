/*
 * Reads the device position, shows it on the page and can open the platform map app at that spot.
 * geo first takes the cached last known location and asks for a new high-accuracy fix, waiting up
 * to 30 seconds, only when none is cached. It writes the coordinates into the latitud and longitud
 * labels. BtnAbrirMapa parses those labels back, so the map opens only once geo has filled them
 * with numbers.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;



namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Geolocalizacion : ContentPage
    {
        Placemark placemark = new Placemark
        {
            CountryName = "United States",
            AdminArea = "WA",
            Thoroughfare = "Microsoft Building 25",
            Locality = "Redmond"
        };
        public Geolocalizacion()
        {
            InitializeComponent();
        }

        async void geo(object sender, EventArgs e)
        {
            try
            {
                Location location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.High,
                        Timeout = TimeSpan.FromSeconds(30)
                    });
                }
                // Null here means both the cached and the fresh lookup gave nothing, and the
                // latitud and longitud labels keep their earlier text.
                if(location == null)
                {
                    LabelLocation.Text = "no GPS";
                    await DisplayAlert("Alert", "Ubicación no válida", "OK");
                    return;
                }
                else
                {
                    LabelLocation.Text = string.Format(" {0} {1}", location.Latitude, location.Longitude);
                }
                latitud.Text = string.Format(" {0}", location.Latitude);
                longitud.Text = string.Format(" {0}", location.Longitude);

            }
            catch (Exception ex)
            {
                // Failures such as a refused permission or location being turned off land here,
                // and none of the labels change.
                await DisplayAlert("Error", "Error al obtener la ubicación: " + ex.Message, "OK");
            }
        }


        private async void BtnAbrirMapa(object sender, EventArgs e)
        {
            // The labels hold text with a leading space, which TryParse accepts. If either label
            // does not parse, the button returns without any message.
            if (!double.TryParse(longitud.Text, out double longitude) || !double.TryParse(latitud.Text, out double latitude))
                return;
            await Map.OpenAsync(latitude, longitude);
        }

    }
}
