/*
 * Records a customer visit that ended without a sale. The constructor puts the customer name and
 * code into the page's text fields, and OnAppearing then uses that code to load the tanks to
 * choose from. BtnGPS fills the location field. btnGuardar checks the reason, notes and location,
 * adds route and device data from the first stored user, saves the record and swaps the main page
 * back to the shell.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Motivo_NO_Compra : ContentPage
    {
        /// <summary>
        /// The code must be set here because OnAppearing reads it back from Txtcodigo to query tank
        /// series.
        /// </summary>
        public Frm_Motivo_NO_Compra(string codigo, string nombre, string cual)
        {
            InitializeComponent();

            Txtcliente.Text = nombre;
            Txtcodigo.Text = codigo;
        }
        private async void btnGuardar(object sender, EventArgs e)
        {
            // Only the first stored user row supplies route, integrated user id and device id.
            var _Users = await App.Database.Get_USUARIO_SQLITE_Async();
            string RUTA = _Users[0].RUTA;
            string IDINTEGRADO = _Users[0].IDUSUARIOINTEGRADO;
            string IDDispo = _Users[0].IDDispositivo;


            var ClsVisitaClientes = new Cls_VisitasClientes();

            try
            {
                // With nothing picked, SelectedIndex is -1 and the indexer throws, so the catch
                // doubles as the "no reason chosen" check.
                ClsVisitaClientes.MotivoNoCompra = ListaMotivos.Items[ListaMotivos.SelectedIndex];
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Motivo de no compra", "OK"); return;

            }
            // Only null is rejected; an empty string still passes and is saved.
            if (TxtObservacion.Text != null)
            {
                ClsVisitaClientes.Observaciones = TxtObservacion.Text;
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar Observaciones", "OK"); return;

            }

            ClsVisitaClientes.fecha = App.Database.GetAdjustedDateTime();
            ClsVisitaClientes.Cliente = Txtcliente.Text;
            ClsVisitaClientes.IdCliente = Txtcodigo.Text;
            ClsVisitaClientes.IDintGrado = IDINTEGRADO;
            ClsVisitaClientes.IdRutaIntegrado = RUTA;
            ClsVisitaClientes.IdDispositivo = IDDispo;
           

            // "GPS" is the placeholder text that the reset below puts back, so matching it means
            // no location was captured.
            if (TxtGps.Text != "GPS")
            {
                ClsVisitaClientes.GPS = TxtGps.Text;
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar ubicacion GPS", "OK"); return;

            }



            try
            {
                // The tank series is optional: with no selection the indexer throws and an empty
                // string is stored instead.
                ClsVisitaClientes.SerieTanque = ComboCilindros.Items[ComboCilindros.SelectedIndex];
            }
            catch
            {
                ClsVisitaClientes.SerieTanque = "";

            }



            await App.Database.SaveMotivoNoCompraAsync(ClsVisitaClientes);
            await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");





            // The fields are cleared before the shell replaces this page as the main page.
            ListaMotivos.SelectedIndex = -1;
            TxtObservacion.Text = null; TxtGps.Text = "GPS";
            ComboCilindros.SelectedIndex = -1;
            Application.Current.MainPage = new AppShell();




        }

        protected override async void OnAppearing()
        {

            ListaMotivos.ItemsSource = await App.Database.GetListaMotivoNoCompraSAsync();

            ComboCilindros.ItemsSource = await App.Database.GetSeriesTanquesAsync(Txtcodigo.Text);
          

            base.OnAppearing();
        }

        private async void BtnGPS(object sender, EventArgs e)
        {
            try
            {
                // A cached fix is tried first, and a fresh medium-accuracy fix with a 30-second
                // timeout is requested only if none exists.
                Xamarin.Essentials.Location location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest
                    {
                        DesiredAccuracy = Xamarin.Essentials.GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(30)
                    });
                }

                if (location == null)
                {
                    TxtGps.Text = "no GPS";
                    return;
                }
                // For example, latitude 4.6 and longitude -74.1 give "LAT: 4.6|LONGI: -74.1|g: 0".
                TxtGps.Text = string.Format("LAT: {0}|LONGI: {1}|g: {2}", location.Latitude, location.Longitude, "0");
            }
            catch (Exception ex)
            {
                // The toast stays up for 10000 ms, which is 10 seconds, and the location field is
                // left unchanged.
                await PageExtension.DisplayToastAsync(this,"Verificar si el dispositivo tiene permisos de localización activos.",10000);
            }
        }
    }
}
