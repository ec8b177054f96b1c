/*
 * Runs a bulk-sales menu page where the user picks a client by modal search, QR scan or typing,
 * which fills txtcodigo and txtNOMBRE. Most actions then read those two fields. Billing-style
 * handlers first confirm that the code exists in the local database, store a company code on
 * App.UsuarioActualApp and save it, then push a billing page with a mode string. Other handlers
 * open pending-invoice and no-purchase pages, capture a GPS position for the client and write it,
 * or open the client's stored coordinates in the map app. The modal search and the scanner both
 * hand back data through callbacks that must be wired before their page is pushed.
 */
using System;
using System.Linq;

using Xamarin.CommunityToolkit.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZXing;
using ZXing.Net.Mobile.Forms;

using LordaTro.Clases;

using Xamarin.Essentials;
using System.Threading;


namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Menu_Granel : ContentPage
    {
        /// <summary>
        /// Holds the search page only while it is open; HandleModalPopping compares against it and
        /// then clears it to null.
        /// </summary>
        private Frm_BUSCA_CLIENTES _myModalPage;
        /// <summary>
        /// Assigned from outside; OnAppearing binds it, so the XAML sees whatever value it has each
        /// time the page appears, including null if it was never set.
        /// </summary>
        public Cls_RUTAS busqueda;
        /// <summary>
        /// Only BtnGO replaces this, with the first local match for the typed code.
        /// </summary>
        Cls_CLIENTES ClienteActual = new Cls_CLIENTES();
        public Frm_Menu_Granel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// BindingContext is reset on every appearance, not just the first, so a change to busqueda
        /// made while another page was on top shows up on return.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // personalizamos la vista 
            this.BindingContext = busqueda;

        }



        /// <summary>
        /// The handler is attached before the push because ModalPopping fires app-wide when the
        /// modal closes; the result is read back there rather than awaited here.
        /// </summary>
        private async void Button_BuscarCliente(Object sender, EventArgs e)

        {
            Application.Current.ModalPopping += HandleModalPopping;
            _myModalPage = new Frm_BUSCA_CLIENTES();
            await Application.Current.MainPage.Navigation.PushModalAsync(_myModalPage);
        }
        /// <summary>
        /// ModalPopping is raised for any modal page, so the reference check ignores pops of
        /// unrelated modals.
        /// </summary>
        private void HandleModalPopping(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPage)
            {

                // mostramos datos 
                if (_myModalPage.Data != null)
                {
                    var cliente = _myModalPage.Data;
                    txtcodigo.Text = cliente.CODIGO;
                    txtNOMBRE.Text = cliente.NOMBRE;
                }

                // Detaching here lets each button press add exactly one subscription; without it
                // the handler would pile up across searches.
                _myModalPage = null;
                Application.Current.ModalPopping -= HandleModalPopping;


            }
        }
        /// <summary>
        /// A code counts as selected only if it is non-null and DevuelveCliente finds at least one
        /// local row. An empty or unknown typed code is rejected with the alert.
        /// </summary>
        protected async void btnFact(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null || (await App.Database.DevuelveCliente(txtcodigo.Text)).Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {


                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "01";
                // The company code is written to SQLite before navigating, so the billing page and
                // later sessions see "01".
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                string NombreCilente = txtNOMBRE.Text;
                string CodigoCiente = txtcodigo.Text;

                // la pagina de facturacion lleva Nombre del cliente, codigo cliente, y tipo de facturacion.

                await Navigation.PushAsync(new Frm_FACTURACION(NombreCilente, CodigoCiente, "GRANEL"));
            }
        }

        /// <summary>
        /// Same flow as btnFact; the only difference is the "CARBU" mode passed to Frm_FACTURACION.
        /// </summary>
        protected async void btnCarburacion(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null || (await App.Database.DevuelveCliente(txtcodigo.Text)).Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {


                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "01";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                string NombreCilente = txtNOMBRE.Text;
                string CodigoCiente = txtcodigo.Text;

                // la pagina de facturacion lleva Nombre del cliente, codigo cliente, y tipo de facturacion.

                await Navigation.PushAsync(new Frm_FACTURACION(NombreCilente, CodigoCiente, "CARBU"));
            }
        }

        protected async void btnCargaCedis(object sender, EventArgs e)
        {
        }
        protected async void btnCargaProductos(object sender, EventArgs e)
        {
        }
        protected async void btnCargaUsuarios(object sender, EventArgs e)
        {
        }
        protected async void btnCargaClientes(object sender, EventArgs e)
        {
        }
        void QR(object sender, EventArgs e)
        {
            Scanner();

        }
        /// <summary>
        /// The result callback is attached before the scanner is pushed. Inside it, IsScanning is
        /// switched off so no further results arrive, and the UI work is sent to the main thread.
        /// </summary>
        private async void Scanner()
        {
            var scannerPage = new ZXingScannerPage();
            scannerPage.Title = "lector QR";
            scannerPage.OnScanResult += (result) =>
            {
                scannerPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Pops the scanner page pushed at the end of this method before the fields are
                    // filled.
                    await Navigation.PopAsync();
                    txtqr.Text = result.Text;
                    // Splitting on double quotes puts every quoted substring at an odd index: in
                    // {"a":"b"} the parts are {, a, :, b, }. So index 9 is the fifth quoted string
                    // and index 17 the ninth.
                    var myParts = txtqr.Text.Split('"');
                    try
                    {
                        txtcodigo.Text = myParts[9];
                        txtNOMBRE.Text = myParts[17];




                    }
                    catch
                    {
                        await DisplayAlert("Alert", "QR invalido", "OK");

                    }
                });
            };
            await Navigation.PushAsync(scannerPage);

        }
        /// <summary>
        /// Takes three gates in order: internet access, a client found by DevuelveClienteValido,
        /// and a yes from the user. Only then does it read a position and write it.
        /// </summary>
        private async void BtnGPS(object sender, EventArgs e)
        {
            // ver si es posible actualizar coordenadas
            // no actualiza coordenadas si no hay internet

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            // ver si hay cliente seleccionado
            string xcliente = txtcodigo.Text;

            var clientes = await App.Database.DevuelveClienteValido(xcliente);

            if (clientes.Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }

            if (await DisplayAlert("Pregunta?", "¿Está de acuerdo en actualizar la ubicación GPS del cliente actual?", "si", "No") == true)
            {


                string texto;
                try
                {
                    // The cached fix is tried first. A fresh high-accuracy reading with a
                    // 30-second limit is requested only when no cached fix exists.
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location == null)
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest()
                        {
                            DesiredAccuracy = GeolocationAccuracy.High,
                            Timeout = TimeSpan.FromSeconds(30)
                        });

                    if (location == null)
                    {
                        texto = "no GPS";
                        TxtGPS.Text = texto;
                        await DisplayAlert("Alert", "Ubicación no válida", "OK");
                        return;

                    }
                    else
                    {
                        // The stored text has the form "LAT: 19.4|LONGI: -99.1|g: 0". BtnGO parses
                        // exactly this shape back, so the two must change together.
                        texto = String.Format("LAT: {0}|LONGI: {1}|g: {2}", location.Latitude, location.Longitude, "0");
                        TxtGPS.Text = texto;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "Error al obtener la ubicación: " + ex.Message, "OK");
                    return;
                }
                DB_SQL.ActualizaGPScliente(xcliente, TxtGPS.Text);
                // The logged-in user's route is passed to EscribeClientesPorRutaLite after the GPS
                // update for the client is issued.
                string xruta = App.UsuarioActualApp.RUTA;

                await DB_SQL.EscribeClientesPorRutaLite(mensaje, xruta);

                await DisplayAlert("Alert", "la ubicación GPS se actualizo correctamente.", "OK");
            }
        }

        /// <summary>
        /// Only a null code is rejected here; the code is not checked against the database as in
        /// the billing handlers.
        /// </summary>
        private async void btnMotivoNoCompra(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "01";

                string NombreCilente = txtNOMBRE.Text;
                string CodigoCiente = txtcodigo.Text;

                await Navigation.PushAsync(new Frm_Motivo_NO_Compra(CodigoCiente, NombreCilente, "01"));
            }
        }

        private async void btnResumenVentas(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FrmResumenVentaProductos());
        }

        /// <summary>
        /// Requires internet as well as a code, since the pending-invoice page is opened for
        /// company "01". The -Gardatra and -SGAS variants differ only in passing "02" and "06".
        /// </summary>
        private async void btnFacturasPendientes(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                    return;
                }

                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "01";

                string NombreCliente = txtNOMBRE.Text;
                string CodigoCliente = txtcodigo.Text;

                await Navigation.PushAsync(new FrmFacturasPendientesClientes(CodigoCliente, NombreCliente, "01"));
            }
        }

        private async void btnFacturasPendientesGardatra(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                    return;
                }

                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "01";

                string NombreCliente = txtNOMBRE.Text;
                string CodigoCliente = txtcodigo.Text;

                await Navigation.PushAsync(new FrmFacturasPendientesClientes(CodigoCliente, NombreCliente, "02"));
            }
        }

        /// <summary>
        /// Reads the first local match for the code and opens its stored coordinates in the device
        /// map app.
        /// </summary>
        private async void BtnGO(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            var clientes = await App.Database.DevuelveCliente(txtcodigo.Text);

            if (clientes.Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            ClienteActual = clientes[0];


            string coordenadas = ClienteActual.COORDENADASGPS;

            try
            {
                // Splitting on ':' and '|' turns "LAT: 19.4|LONGI: -99.1|g: 0" into LAT, " 19.4",
                // LONGI, " -99.1", g, " 0". Indexes 1 and 3 give 19.4 and -99.1, and Double.Parse
                // accepts the leading space.
                var coordenadas2 = coordenadas.Split(new[] { ':', '|' });
                Double latitud = Double.Parse(coordenadas2[1]);
                Double longitud = Double.Parse(coordenadas2[3]);

                await Map.OpenAsync(latitud, longitud);
            }
            catch
            {
                await DisplayAlert("Alert", "Ubicación no válida", "OK");
            }


        }

        /// <summary>
        /// Saves company "08" before opening Frm_Descarga_Directa with the "CARBU" mode.
        /// </summary>
        private async void btnDescargaDirecta(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null || (await App.Database.DevuelveCliente(txtcodigo.Text)).Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "08";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                string NombreCilente = txtNOMBRE.Text;
                string CodigoCiente = txtcodigo.Text;

                await Navigation.PushAsync(new Frm_Descarga_Directa(NombreCilente, CodigoCiente, "CARBU"));
            }
        }

        /// <summary>
        /// Uses company "01" and the "CENTROCOMERCIAL" billing mode; the validation and save order
        /// match btnFact.
        /// </summary>
        private async void btnCentroComercial(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null || (await App.Database.DevuelveCliente(txtcodigo.Text)).Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                App.UsuarioActualApp.Compania = "01";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                string NombreCilente = txtNOMBRE.Text;
                string CodigoCiente = txtcodigo.Text;

                // la pagina de facturacion lleva Nombre del cliente, codigo cliente, y tipo de facturacion.

                await Navigation.PushAsync(new Frm_FACTURACION(NombreCilente, CodigoCiente, "CENTROCOMERCIAL"));
            }
        }

        /// <summary>
        /// Saves company "06" and opens billing in "SGasGranel" mode, after the same client check
        /// as btnFact.
        /// </summary>
        private async void btnSuperGas(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null || (await App.Database.DevuelveCliente(txtcodigo.Text)).Count() == 0)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {


                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "06";
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                string NombreCilente = txtNOMBRE.Text;
                string CodigoCiente = txtcodigo.Text;

                // la pagina de facturacion lleva Nombre del cliente, codigo cliente, y tipo de facturacion.

                await Navigation.PushAsync(new Frm_FACTURACION(NombreCilente, CodigoCiente, "SGasGranel"));
            }
        }

        /// <summary>
        /// Sets the user's company to "01" in memory but opens the pending invoices for "06".
        /// </summary>
        private async void btnFacturasPendientesSGAS(object sender, EventArgs e)
        {
            if (txtcodigo.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
            }
            else
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                    return;
                }

                // guarda la ultima compañia
                App.UsuarioActualApp.Compania = "01";

                string NombreCliente = txtNOMBRE.Text;
                string CodigoCliente = txtcodigo.Text;

                await Navigation.PushAsync(new FrmFacturasPendientesClientes(CodigoCliente, NombreCliente, "06"));
            }
        }
    }
}
