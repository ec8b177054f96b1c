/*
 * Collects a fuel supply record for a fleet unit from the page's inputs, validates it, stores it
 * locally and then tries to send it to a remote SQL store. OnAppearing fills the fleet, fuel type
 * and supplier pickers from App.Database and presets the date, time and driver name, and the save
 * handler reads those controls back. The handler checks fields in a fixed order and stops at the
 * first problem with an alert. It adds a GPS reading when one can be had and finally resets the
 * app to a new AppShell.
 */
using System;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Suministro_Combustible_Unidades : ContentPage
    {
        public Frm_Suministro_Combustible_Unidades()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page is shown, not just once. So the pickers are reloaded and the
        /// date, time and driver fields are reset to the adjusted current time and the logged-in
        /// user's name whenever the user comes back here.
        /// </summary>
        protected override async void OnAppearing()
        {
            ComboFlota.ItemsSource = await App.Database.GetFLOTASAsync();
            ComboTipoCombustible.ItemsSource = await App.Database.GetListaTipoCombustiblesAsync();
            ComboProveedor.ItemsSource = await App.Database.GetListaProveedoresAsync();
            dateFecha2.Date = App.Database.GetAdjustedDateTime();
            HORA2.Time = App.Database.GetAdjustedDateTime();
            TxtChofer.Text = App.UsuarioActualApp.nombre;
        }

        private async void BTNGUARDA(object sender, EventArgs e)
        {
            // Disables the whole page while the awaits below run, so a second tap cannot start a
            // parallel save; each validation exit turns it back on before returning.
            IsEnabled = false;

            Cls_Suministro_Combustible_Unidades Detalle = new Cls_Suministro_Combustible_Unidades();
            Detalle.Fecha = dateFecha2.Date.Value;
            Detalle.UsuarioIntGrado = App.UsuarioActualApp.IDUSUARIOINTEGRADO;

            DateTime fecha = dateFecha2.Date.Value;
            DateTime hora = HORA2.Time.Value;
            // Joins the picked date and the picked time into one text value: for a time of
            // 14:05:09 it gives the date in yyyy-MM-dd form, a space, then "14:05:09".
            Detalle.FechaHora = fecha.ToString("yyyy-MM-dd") + " " + hora.ToString("HH:mm:ss");

            if (TxtDispensador.Text == "")
            {
                await DisplayAlert("Alert", "Debe ingresar al Dispensador.", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.Dispensador = TxtDispensador.Text;

            if (TxtChofer.Text == "")
            {
                await DisplayAlert("Alert", "Debe ingresar al Chofer.", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.Chofer = TxtChofer.Text;

            if (TxtRuta.Text == "")
            {
                await DisplayAlert("Alert", "Debe ingresar la Ruta.", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.Ruta = TxtRuta.Text;
            Detalle.Observaciones = TxtObservaciones.Text;
            Detalle.Procesado = false;

            Cls_FLOTA flota = (Cls_FLOTA)ComboFlota.SelectedItem;
            if (flota != null)
            {
                Detalle.Nplaca = flota.PLACA;
                Detalle.CodigoPlaca = flota.CODIGO;
            }
            else
            {
                await DisplayAlert("Alert", "Seleccionar Flota", "OK");
                IsEnabled = true;
                return;
            }

            Cls_Proveedores proveedor = (Cls_Proveedores)ComboProveedor.SelectedItem;
            if (proveedor != null)
            {
                Detalle.Proveedor = proveedor.NOMBRE;
            }
            else
            {
                await DisplayAlert("Alert", "Seleccionar Proveedor.", "OK");
                IsEnabled = true;
                return;
            }

            // float.TryParse uses the device's current culture, so which decimal separator is
            // accepted depends on the locale; the same holds for the kilometraje and Maria fields
            // below.
            if (TxtCantidadLitros.Text == "" || !float.TryParse(TxtCantidadLitros.Text, out float cantidadLitros))
            {
                await DisplayAlert("Alert", "Debe ingresar una cantidad valida.", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.CantidadLitros = cantidadLitros;

            Cls_Tipo_Combustible tipoCombustible = (Cls_Tipo_Combustible)ComboTipoCombustible.SelectedItem;
            if (tipoCombustible != null)
            {
                Detalle.TipoCombustible = tipoCombustible.NOMBRE;
            }
            else
            {
                await DisplayAlert("Alert", "Seleccionar Tipo Combustible.", "OK");
                IsEnabled = true;
                return;
            }

            if (TxtKilometraje.Text == "" || !float.TryParse(TxtKilometraje.Text, out float kilometraje))
            {
                await DisplayAlert("Alert", "Debe ingresar el kilometraje.", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.Kilometraje = kilometraje;

            if (TxtMaria.Text == "" || !float.TryParse(TxtMaria.Text, out float maria))
            {
                await DisplayAlert("Alert", "Debe ingresar el consecutivo de la Maria.", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.Maria = maria;

            // Any exception from the location lookup is swallowed, leaving GPS unset by this
            // method, so a missing permission or disabled location service does not stop the save.
            try
            {
                // Prefers the cached last location and asks for a fresh fix, waiting up to 30
                // seconds, only when nothing is cached.
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(30)
                    });
                }

                if (location == null)
                {
                    Detalle.GPS = "no GPS";
                }
                else
                {
                    Detalle.GPS = string.Format("LAT: {0}|LONGI: {1}|g: {2}", location.Latitude, location.Longitude, "0");
                }
            }
            catch (Exception)
            {
            }

            // The local save comes first, so the record is kept even when the remote write below
            // fails; Procesado was set to false above.
            await App.Database.Save_Suministro_Combustible(Detalle);

            // A false result from the remote write only shows a ten-second toast; the success
            // alert and the reset still follow.
            if (!await DB_SQL.Escribe_Suministro_Combustible_SQL(mensaje))
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }

            await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");
            IsEnabled = true;
            // Replaces the main page with a new AppShell, dropping this page and its navigation
            // stack instead of navigating back.
            Application.Current.MainPage = new AppShell();
        }
    }
}
