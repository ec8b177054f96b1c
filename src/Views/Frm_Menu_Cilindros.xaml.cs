/*
 * Serves as a client-centred menu page: the user first picks a client through a modal search page,
 * whose code and name land in txtcodigo and txtNOMBRE, and every other button reads those two
 * fields. Most handlers then set App.UsuarioActualApp.Compania to a company code and push a
 * billing, pending-invoice, no-purchase or change-register page for that client. Some handlers
 * need an Internet connection and check Connectivity first. The GPS handlers either capture the
 * device location and store it for the client, or parse the stored coordinates back and open them
 * in the platform map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Menu_Cilindros : ContentPage
    {
        /// <summary>
        /// Holds the search page that is currently open, so HandleModalPopping can tell its own
        /// modal apart from others; it is null whenever no search is pending.
        /// </summary>
        private Frm_BUSCA_CLIENTES _myModalPage = null;
        /// <summary>
        /// Public so the page that creates this one can assign it; it only becomes the binding
        /// context in OnAppearing, so it must be set before the page is shown.
        /// </summary>
        public LordaTro.Clases.Cls_RUTAS busqueda;
        /// <summary>
        /// Replaced by BtnGO with the first client row returned for the current code, and read only
        /// there.
        /// </summary>
        private LordaTro.Clases.Cls_CLIENTES ClienteActual = new LordaTro.Clases.Cls_CLIENTES();
        public Frm_Menu_Cilindros()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs each time the page becomes visible, so a new value placed in busqueda is re-bound
        /// after returning from a pushed page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = busqueda;
        }
        private async void Button_BuscarCliente(object sender, EventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription when the button is
            // tapped repeatedly, so the result is never applied twice.
            Application.Current.ModalPopping -= HandleModalPopping;
            Application.Current.ModalPopping += HandleModalPopping;
            // If a second search opens before the first closes, this reference is replaced, and
            // only the newer modal's closing will be matched below.
            _myModalPage = new Frm_BUSCA_CLIENTES();
            await Application.Current.MainPage.Navigation.PushModalAsync(_myModalPage);
        }
        /// <summary>
        /// ModalPopping is raised for every modal closed anywhere in the app, so the reference
        /// check limits the work to the search page this page opened.
        /// </summary>
        private void HandleModalPopping(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPage)
            {
                // A null Data means the search closed without a selection; the code and name boxes
                // then keep whatever client was shown before.
                if (_myModalPage.Data != null)
                {
                    Cls_CLIENTES res = _myModalPage.Data;
                    txtcodigo.Text = res.CODIGO;
                    txtNOMBRE.Text = res.NOMBRE;
                }
                _myModalPage = null;
                // Unsubscribing once the search has closed stops this page from reacting to
                // unrelated modals later.
                Application.Current.ModalPopping -= HandleModalPopping;
            }
        }
        protected async void btnFact(object sender, System.EventArgs e)
        {
            string VarNOMBRE_COMERCIAL = "";
            string VarCodigo = "";
            // Only a null Text counts as no client selected; an empty string passes this check and
            // is sent on to the next page.
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // Company "01" is paired with the "CILINDROS" mode. It is written to the local
                // user record and awaited before navigation, so the saved user already holds the
                // new company when the billing page opens.
                App.UsuarioActualApp.Compania = "01";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new Frm_FACTURACION(VarNOMBRE_COMERCIAL, VarCodigo, "CILINDROS"));
            }
        }
        protected async void btnGardatra(object sender, System.EventArgs e)
        {
            string VarNOMBRE_COMERCIAL = "";
            string VarCodigo = "";
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // Same flow as btnFact, but with company "02" and mode "GARDATRA".
                App.UsuarioActualApp.Compania = "02";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new Frm_FACTURACION(VarNOMBRE_COMERCIAL, VarCodigo, "GARDATRA"));
            }
        }
        protected async void btnFactDia(object sender, System.EventArgs e)
        {
        }
        protected async void btnCierre(object sender, System.EventArgs e)
        {
        }
        protected async void btnTramites(object sender, System.EventArgs e)
        {
        }
        private async void btnFacturasPendientes(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            // Pending invoices need the network; without it a toast is shown for 10000 ms and no
            // page is pushed.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The company is changed only in memory here, not saved; the company the invoice
                // page uses is the third argument.
                App.UsuarioActualApp.Compania = "01";
                string VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                string VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new FrmFacturasPendientesClientes(VarCodigo, VarNOMBRE_COMERCIAL, "01"));
            }
            else
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }
        }
        private async void btnFacturasPendientesGardatra(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The in-memory company is set to "01" while "02" is passed to the pending-invoice
                // page as its company argument.
                App.UsuarioActualApp.Compania = "01";
                string VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                string VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new FrmFacturasPendientesClientes(VarCodigo, VarNOMBRE_COMERCIAL, "02"));
            }
            else
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }
        }
        private async void btnMotivoNoCompra(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                App.UsuarioActualApp.Compania = "01";
                string VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                string VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new Frm_Motivo_NO_Compra(VarCodigo, VarNOMBRE_COMERCIAL, "01"));
            }
        }
        private async void BtnGPS(object sender, EventArgs e)
        {
            // Stops before any database lookup when there is no Internet.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            string VarCodigo = txtcodigo.Text;
            // Whether a client is selected is decided by this query's result rather than by the
            // null check the other buttons use; an empty result shows the selection alert.
            var DATOS = await App.Database.DevuelveClienteValido(VarCodigo);
            if (DATOS.Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            var Confirma = await DisplayAlert("Pregunta?", "¿Está de acuerdo en actualizar la ubicación GPS del cliente actual?", "si", "No");
            if (Confirma)
            {
                string VarGPS;
                try
                {
                    // The cached last location is tried first because it returns quickly; a fresh
                    // high-accuracy fix, waiting up to 30 seconds, is requested only when no
                    // cached value exists.
                    var location = await Geolocation.GetLastKnownLocationAsync();
                    if (location == null)
                    {
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest
                        {
                            DesiredAccuracy = GeolocationAccuracy.Best,
                            Timeout = TimeSpan.FromSeconds(30)
                        });
                    }
                    if (location == null)
                    {
                        VarGPS = "no GPS";
                        TxtGPS.Text = VarGPS;
                        await DisplayAlert("Alert", "Ubicación no válida", "OK");
                        return;
                    }
                    else
                    {
                        // Produces text such as "LAT: 10.5|LONGI: -84.2|g: 0"; BtnGO depends on
                        // this layout to read the values back. Both use the current culture for
                        // the numbers.
                        VarGPS = string.Format("LAT: {0}|LONGI: {1}|g: {2}", location.Latitude, location.Longitude, "0");
                        TxtGPS.Text = VarGPS;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "Error al obtener la ubicación: " + ex.Message, "OK");
                    return;
                }
                // The coordinates are taken from TxtGPS.Text, which was set just above. The
                // clients of the user's route are then written again so the local copy includes
                // the change.
                LordaTro.Clases.DB_SQL.ActualizaGPScliente(VarCodigo, TxtGPS.Text);
                string VarRuta = App.UsuarioActualApp.RUTA;
                await Clases.DB_SQL.EscribeClientesPorRutaLite(mensaje, VarRuta);
                await DisplayAlert("Alert", "la ubicación GPS se actualizo correctamente.", "OK");
            }
        }
        private async void btnResumenVentas(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FrmResumenVentaProductos());
        }
        private async void BtnGO(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // The client is read from the local database, and the first matching row becomes
                // ClienteActual.
                List<Cls_CLIENTES> DATOS = await App.Database.DevuelveCliente(txtcodigo.Text);
                ClienteActual = DATOS[0];
                string GPS = ClienteActual.COORDENADASGPS;
                try
                {
                    // Splitting "LAT: 10.5|LONGI: -84.2|g: 0" on ':' and '|' gives "LAT", " 10.5",
                    // "LONGI", " -84.2", "g", " 0", so latitude is index 1 and longitude index 3.
                    // double.Parse accepts the leading spaces.
                    string[] Coordenadas = GPS.Split(':', '|');
                    double Latitud = double.Parse(Coordenadas[1]);
                    double Longitud = double.Parse(Coordenadas[3]);
                    await Map.OpenAsync(Latitud, Longitud);
                }
                catch
                {
                    await DisplayAlert("Alert", "Ubicación no válida", "OK");
                }
            }
        }
        private async void BtnContadores(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            string VarCodigo = txtcodigo.Text;
            // Repeats the network and client-validity checks from BtnGPS.
            var DATOS = await App.Database.DevuelveClienteValido(VarCodigo);
            if (DATOS.Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
        }
        private async void btnReguistarCambios(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // Only the in-memory company is set; the change-register page receives the code
                // and name but no company argument.
                App.UsuarioActualApp.Compania = "01";
                string VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                string VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new Frm_Registro_cambios(VarCodigo, VarNOMBRE_COMERCIAL));
            }
        }
        private async void btnSuperGas(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // Company "06" is paired with mode "SGas" and saved before navigation, as in
                // btnFact.
                App.UsuarioActualApp.Compania = "06";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                string VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                string VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new Frm_FACTURACION(VarNOMBRE_COMERCIAL, VarCodigo, "SGas"));
            }
        }
        private async void btnFacturasPendientesSGAS(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The pending-invoice page receives "06" as its company, while the in-memory
                // company is set to "01".
                App.UsuarioActualApp.Compania = "01";
                string VarNOMBRE_COMERCIAL = txtNOMBRE.Text;
                string VarCodigo = txtcodigo.Text;
                await Navigation.PushAsync(new FrmFacturasPendientesClientes(VarCodigo, VarNOMBRE_COMERCIAL, "06"));
            }
            else
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }
        }
    }
}
