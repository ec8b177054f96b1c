/*
 * Code-behind for a tank registration form. On appearing, it fills the controls from the first
 * stored tank record that matches the IdNube value. The save handler checks each control in turn,
 * builds a Cls_Registra_Tanque, stores it through App.Database, then calls
 * DB_SQL.Escribe_Registro_Tanque_SQL and branches on its result. The GPS button writes a formatted
 * location into TxtGps. The customer button opens Frm_BUSCA_CLIENTES modally, and
 * HandleModalPopping copies the chosen customer back when that modal closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using System.Net.Http;
using Xamarin.CommunityToolkit.Extensions; 

using System.Threading;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Registro_Tanque : ContentPage
    {
        /// <summary>
        /// Holds the customer search page while it is open, so HandleModalPopping can tell it apart
        /// from other modals. It is reset to null once that page pops.
        /// </summary>
        private Frm_BUSCA_CLIENTES _myModalPage;

        public Cls_Registra_Tanque RegistroTanque; // This is the object you will be binding all your data to      	   

        Cls_CLIENTES ClienteActual = new Cls_CLIENTES();

        /// <summary>
        /// Prefills the customer fields. Because TxtCodigoCliente is then not null, OnAppearing
        /// keeps these values instead of loading the customer from the stored record.
        /// </summary>
        public Frm_Registro_Tanque(string nombre, string codigo, string nombreComercial)
        {
            InitializeComponent();
            TxtCliente.Text = nombre;
            TxtCodigoCliente.Text = codigo;
            TxtClienteComercial.Text = nombreComercial;

        }

        
        /// <summary>
        /// Leaves the customer fields empty, so OnAppearing fills them from the stored record.
        /// </summary>
        public Frm_Registro_Tanque()
        {
            InitializeComponent();

        }


      

        /// <summary>
        /// The checks run in a fixed order, and the first missing value shows an alert and returns
        /// before anything is saved. Only when every check passes is the record written locally,
        /// and the remote write decides between a toast and the success path.
        /// </summary>
        private async void btnGuardar(object sender, EventArgs e)
        {
            // The first stored user row supplies route, user and device ids, so at least one user
            // row must exist.
            var USUARIOS = await App.Database.Get_USUARIO_SQLITE_Async();
            var RUTA = USUARIOS[0].RUTA;
            var IdUsuario = USUARIOS[0].IDUSUARIOINTEGRADO;
            var IdDispositivo = USUARIOS[0].IDDispositivo;

            Cls_Registra_Tanque RegistroTanqueRuta = new Cls_Registra_Tanque();
                        
            // Only a null code counts as "no customer". The success path sets it back to null, so
            // the next save fails here until a customer is chosen again.
            if (TxtCodigoCliente.Text == null)
            {
                await DisplayAlert("Alert", "Seleccionar Cliente", "OK");
                return;
            }
            else
            {
                RegistroTanqueRuta.NombreCliente = TxtCliente.Text; 
                RegistroTanqueRuta.IdCliente = TxtCodigoCliente.Text;  
                RegistroTanqueRuta.NombreComercial = TxtClienteComercial.Text;  
            }           
                    

            if (TxtContrato.Text != null)
            {
                RegistroTanqueRuta.NumeroContrato = TxtContrato.Text;                
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar Numero de Contrato", "OK");
                return;
            }

            if (TxtMarca.Text != null)
            {
                RegistroTanqueRuta.MarcaTanque = TxtMarca.Text;                
            }
            else 
            {
                await DisplayAlert("Alert", "Ingresar Marca", "OK");
                return;
            }

            try
            {
                // With nothing selected, SelectedIndex is -1 and the Items indexer throws, which
                // the catch turns into the alert. The same pattern is used for every picker below.
                string item = ComboPosicion.Items[ComboPosicion.SelectedIndex];
                RegistroTanqueRuta.Posicion = item;                
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Posición del Tanque", "OK");
                return;
            }

            try
            {
                string item = comboSerieTanque.Items[comboSerieTanque.SelectedIndex];
                RegistroTanqueRuta.SerieTanque = item;
            }
            catch
            {
                await DisplayAlert("Alert", "Indicar serie del tanque.", "OK");
                return;
            }

            if (TxtCapacidad.Text != null )
            {
                // decimal.Parse uses the current culture and allows group separators, so a value
                // that OnAppearing formatted with "n2", such as "1,000.00" under an English
                // culture, parses back to 1000.
                RegistroTanqueRuta.CapacidadLitros = decimal.Parse(TxtCapacidad.Text);               
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar Capacidad de Litros", "OK");
                return;
            }

            if (TxtFabricante.Text != null)
            {
                RegistroTanqueRuta.Fabricante = TxtFabricante.Text;                
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar Fabricante", "OK");
                return;
            }


            RegistroTanqueRuta.FechaClave = FechaClave.Date;

            try
            {
                string item = ComboContrato.Items[ComboContrato.SelectedIndex];
                RegistroTanqueRuta.ContratoActivo = item;
            }
            catch
            {
                await DisplayAlert("Alert", "Indicar si el contrato está activo.", "OK");
                return;
            }

            try
            {
                string item = ComboEstadoTanque.Items[ComboEstadoTanque.SelectedIndex];
                RegistroTanqueRuta.EstadoTanque = item;
            }
            catch
            {
                await DisplayAlert("Alert", "Ingresar estado del tanque.", "OK");
                return;
            }

            try
            {
                string item = ComboProvincia.Items[ComboProvincia.SelectedIndex];

                // Converts the province name into a code from "1" to "7", e.g. "Cartago" gives
                // "3". OnAppearing reverses this as code minus one, so the picker items must
                // follow the same order. An item that matches none of these names leaves Provincia
                // unset and raises no alert.
                if (item == "San Jose")
                {
                    RegistroTanqueRuta.Provincia = "1";
                }

                if (item == "Alajuela")
                {
                    RegistroTanqueRuta.Provincia = "2";
                }

                if (item == "Cartago")
                {
                    RegistroTanqueRuta.Provincia = "3";
                }

                if (item == "Heredia")
                {
                    RegistroTanqueRuta.Provincia = "4";
                }

                if (item == "Guanacaste")
                {
                    RegistroTanqueRuta.Provincia = "5";
                }

                if (item == "Puntarenas")
                {
                    RegistroTanqueRuta.Provincia = "6";
                }

                if (item == "Limon")
                {
                    RegistroTanqueRuta.Provincia = "7";
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Provincia", "OK");
                return;
            }            


            // "GPS" is the placeholder restored after a save, and "no GPS" is what BtnGPS writes
            // when no location is found. Any other text is taken as a captured location.
            if (TxtGps.Text != "GPS" && TxtGps.Text != "no GPS")
            {
                RegistroTanqueRuta.GPS = TxtGps.Text;
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar ubicacion GPS", "OK");
                return;                
            }
           
            RegistroTanqueRuta.IdIntgrado = IdUsuario;
            RegistroTanqueRuta.Ruta = RUTA;
            RegistroTanqueRuta.IdDispositivo = IdDispositivo;
            RegistroTanqueRuta.idUbicacion = 7;
            // IdNube must hold integer text here, or int.Parse throws.
            RegistroTanqueRuta.IdNube = int.Parse(IdNube.Text);

            // guarda localmente
            await App.Database.SaveRegistroTanqueAsync(RegistroTanqueRuta);

            //ESCRIBE EN SQL LA INFO DE EL TANQUE
            if (await DB_SQL.Escribe_Registro_Tanque_SQL(mensaje) != true)
            {

                // The toast stays up for 10000 ms, i.e. ten seconds. The form is not cleared, so
                // the user can retry with the same values.
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);

            }
            else
            {

                // LIMPIA LA VISTA
                comboSerieTanque.SelectedIndex = -1;
                // Puts the form back in its empty state. Reset pickers go to -1 and TxtGps gets
                // its placeholder again, so an unchanged form fails validation.
                TxtCodigoCliente.Text = null;
                TxtCliente.Text = "Buscar Cliente:";
                TxtContrato.Text = null;
                TxtMarca.Text = null;
                ComboPosicion.SelectedIndex = -1;
                TxtCapacidad.Text = null;
                TxtFabricante.Text = null;
                // The date picker is reset to the value from App.Database.GetAdjustedDateTime
                // rather than left at the saved date.
                FechaClave.Date = App.Database.GetAdjustedDateTime();
                ComboContrato.SelectedIndex = -1;
                ComboEstadoTanque.SelectedIndex = -1;
                ComboProvincia.SelectedIndex = -1;
                TxtGps.Text = "GPS";
                IdNube.Text = null;
                
                await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");

                // This runs only after the remote write succeeds. On the failure path, the row
                // saved locally stays in place.
                await App.Database.DeleteTodasTanquesAsync();

                // Replacing MainPage with a new AppShell drops the current navigation stack,
                // including this form.
                App.Current.MainPage = new AppShell();


            }
        }

        private async void BtnGPS(object sender, EventArgs e)
        {
            try
            {
                
                // The cached location is tried first because it is fast. A fresh fix with medium
                // accuracy and a 30 second timeout is requested only when no cached value exists.
                Xamarin.Essentials.Location position = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();

                if (position == null)
                {
                    position = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(30)
                    });
                }

                if (position != null)
                {
                    // Produces text such as "LAT: 9.93|LONGI: -84.08|g: 0". The third part is
                    // always the literal "0".
                    TxtGps.Text = string.Format("LAT: {0}|LONGI: {1}|g: {2}", position.Latitude, position.Longitude, "0");
                    return;
                }
                else
                {
                    TxtGps.Text = "no GPS";
                }

                

            }
            catch (Exception ex)
            {
                // Exceptions from the location calls, such as missing permission or an unsupported
                // feature, end up here and leave TxtGps unchanged.
                await DisplayAlert("Error", "Error al obtener la ubicación: " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// The handler is subscribed before the push, so the pop of the search page is caught. It
        /// removes itself in HandleModalPopping.
        /// </summary>
        private async void Button_BuscarCliente(object sender, EventArgs e)
        {


           //  NO TOCAR ESTO - HACE EL NEXT HACIA ATRAS
            Xamarin.Forms.Application.Current.ModalPopping += HandleModalPopping;

            // Create your new modal page
            _myModalPage = new Frm_BUSCA_CLIENTES();

            // Navigate to it modally
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(_myModalPage);               


        }

        /// <summary>
        /// Runs each time the page appears. It needs IdNube to hold integer text and the series
        /// query to return at least one row, or Parse or the [0] index throws.
        /// </summary>
        protected override async void OnAppearing()
        {

            base.OnAppearing();
            this.BindingContext = RegistroTanque;

            
            Cls_Registra_Tanque RegistroTanqueRuta = new Cls_Registra_Tanque();
            // The same query runs twice: once to fill the series picker, and once to take its
            // first row as the source for the other fields.
            comboSerieTanque.ItemsSource = await App.Database.GetSeriesTanquesAsyncIdNube(Int32.Parse(IdNube.Text));

            
            RegistroTanqueRuta = (await App.Database.GetSeriesTanquesAsyncIdNube(Int32.Parse(IdNube.Text)))[0];

            if (TxtCodigoCliente.Text == null)
            {
                TxtCodigoCliente.Text = RegistroTanqueRuta.IdCliente;
                TxtCliente.Text = RegistroTanqueRuta.NombreCliente;
                TxtClienteComercial.Text = RegistroTanqueRuta.NombreComercial;

            }           

            TxtGps.Text = RegistroTanqueRuta.GPS;
            TxtMarca.Text = RegistroTanqueRuta.MarcaTanque;
            TxtFabricante.Text = RegistroTanqueRuta.Fabricante;
            // Selects the first series, which matches the row whose values were just loaded.
            comboSerieTanque.SelectedIndex = 0;
            TxtCapacidad.Text = RegistroTanqueRuta.CapacidadLitros.ToString("n2");

            TxtContrato.Text = RegistroTanqueRuta.NumeroContrato;

            // Any value other than "HORIZONTAL" selects index 1. The same two-way rule applies to
            // ContratoActivo with "SI".
            if (RegistroTanqueRuta.Posicion.ToUpper() == "HORIZONTAL")
            {
                ComboPosicion.SelectedIndex = 0;
            }
            else 
            {
                ComboPosicion.SelectedIndex = 1;
            }

            if (RegistroTanqueRuta.ContratoActivo.ToUpper() == "SI")
            {
                ComboContrato.SelectedIndex = 0;
            }
            else
            {
                ComboContrato.SelectedIndex = 1;
            }

            // Maps the four known states to indexes 0 to 3. Any other text leaves the picker's
            // selection as it was.
            if (RegistroTanqueRuta.EstadoTanque.ToUpper() == "OBSOLETO")
            {
                ComboEstadoTanque.SelectedIndex = 0;
            } 

            if (RegistroTanqueRuta.EstadoTanque.ToUpper() == "BUEN ESTADO")
            {
                ComboEstadoTanque.SelectedIndex = 1;
            }

            if (RegistroTanqueRuta.EstadoTanque.ToUpper() == "EXCELENTE ESTADO")
            {
                ComboEstadoTanque.SelectedIndex = 2;
            }

            if (RegistroTanqueRuta.EstadoTanque.ToUpper() == "RECUPERADO")
            {
                ComboEstadoTanque.SelectedIndex = 3;
            }

            // Reverses the save mapping, e.g. Provincia "3" selects index 2.
            ComboProvincia.SelectedIndex = Int32.Parse(RegistroTanqueRuta.Provincia) -1;




        }

        private void HandleModalPopping(object sender, ModalPoppingEventArgs e)
        {
          
            // Other modals popping are ignored. A pop of the tracked page with no chosen customer
            // still clears the reference and unsubscribes.
            if (e.Modal == _myModalPage)
            {
                if (_myModalPage.Data != null)
                {

                    Cls_CLIENTES Client = _myModalPage.Data;

                    // Only the code and name are copied, while TxtClienteComercial keeps its
                    // previous value.
                    TxtCodigoCliente.Text = Client.CODIGO;
                    TxtCliente.Text = Client.NOMBRE;

                }
                _myModalPage = null;
                // Unsubscribing stops later modal pops from calling this handler and frees the
                // application-wide event's reference to this page.
                Xamarin.Forms.Application.Current.ModalPopping -= HandleModalPopping;
            }


        }        

    }
}
