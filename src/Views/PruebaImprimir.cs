/*
 * Lists Bluetooth devices from a dependency service in a picker, lets the user send a test print
 * to the chosen device, and then stores that device name as the current user's printer in the
 * local database. A separate button stores the marker "NOPRINTER" instead. After either save, the
 * page pops its modal or, if that throws, replaces the main page with a new AppShell. The save
 * button is disabled each time the page appears and is re-enabled only after a test print returns
 * without throwing. A GPS button checks or requests location permission and shows the current
 * coordinates.
 */
using System;
using System.Collections.Generic;
using LordaTro.Clases;
using Dependency = Xamarin.Forms.DependencyService;
using DependencyAttribute = Xamarin.Forms.DependencyAttribute;
using Xamarin.CommunityToolkit.Extensions;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using LordaTro.DependencyServices;
using System.Windows.Input;
using System.Collections.ObjectModel;
using LordaTro.Services;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PruebaImprimir : ContentPage
    {
        private readonly IBlueToothService _blueToothService;
        private IList<string> _deviceList;
        private string _printMessage;
        private string _selectedDevice;
        public Cls_USUARIO_SQLITE Data { get; set; } = new Cls_USUARIO_SQLITE();
        public PruebaImprimir()
        {
            InitializeComponent();
            try
            {
                // The service is resolved as a global instance. If resolving it or listing devices
                // throws, the exception text is shown in an alert that is not awaited, and the
                // picker stays empty.
                _blueToothService = Dependency.Get<IBlueToothService>(DependencyFetchTarget.GlobalInstance);
                CargaImpresoras();
            }
            catch (Exception ex)
            {
                DisplayAlert("Alert", ex.ToString(), "OK");
            }
        }
        private async void CargaImpresoras()
        {
            try
            {
                BindDeviceList();
                // The picker is bound to the same collection that BindDeviceList fills. The cast
                // is needed because ItemsSource takes a non-generic IList.
                picker.ItemsSource = (System.Collections.IList)DeviceList;
               
            }
            catch(Exception ex)
            {
                await this.DisplayToastAsync(ex.ToString(), 10000);
            }
        }
        public IList<string> DeviceList
        {
            get
            {
                // The collection is created lazily, so BindDeviceList can call Clear and Add
                // before any setter has run.
                if (_deviceList == null)
                {
                    _deviceList = new ObservableCollection<string>();
                }
                return _deviceList;
            }

            set { _deviceList = value; }
        }
        public string PrintMessage
        {
            get { return _printMessage; }
            set { _printMessage = value; }
        }
        public string SelectedDevice
        {
            get { return _selectedDevice; }
            set { _selectedDevice = value; }
        }

        /*IMPRIMIR*/
        public ICommand PrintCommand
        {
            get
            {
                return new Command(async () =>
                {
                });
            }
        }
        
        protected override async void OnAppearing()
        {
            Guardar.IsEnabled = false;
            
            // Clearing the selection on every appearance forces the user to pick a device again
            // before printing or saving.
            picker.SelectedIndex = -1;

        }
        /*PRUEBA IMPRESORA*/
        protected async void BtnImprimir(object sender, EventArgs e)
        {
            cargando.IsVisible = true;
            this.IsEnabled = false;
            try
            {
                // With nothing selected, SelectedIndex is -1 and the indexer throws, so the catch
                // block shows the invalid-printer toast.
                var selected = picker.Items[picker.SelectedIndex];
               // The mensajeError label is passed along with the message. Text written to it
               // raises ErrorImprimir through its TextChanged handler.
               ClsImpresion.ImprimeEjemplo(Mensaje.Text, mensajeError, selected);
               
                this.IsEnabled = true;
                cargando.IsVisible = false;
                // This line is reached only when the print call did not throw, so saving is tied
                // to a completed test print.
                Guardar.IsEnabled = true;
            }
            catch
            {
                await this.DisplayToastAsync("Error al imprimir verificar si la impresora es válida.", 10000);
                cargando.IsVisible = false;
                this.IsEnabled = true;
            }

        }
        private void BindDeviceList()
        {
            // The existing collection is cleared and refilled rather than replaced, so the picker
            // keeps the same bound instance.
            var devices = _blueToothService.GetDeviceList();
            DeviceList.Clear();
            foreach (var device in devices)
            {
                DeviceList.Add(device);
            }
        }
        /*GUARDO IMPRESORA */
        private async void BtnGuardaImpresora(object sender, EventArgs e)
        {
            string selected;
            try
            {
                // An index of -1 throws here. The catch turns that into null, which leads to the
                // no-printer-selected alert.
                selected = picker.Items[picker.SelectedIndex];
            }
            catch
            {
                selected = null;
            }
              
            if (selected != null)
            {
                Cls_USUARIO_SQLITE Detalle = new Cls_USUARIO_SQLITE();

                // The in-memory current user is changed, and that same object is then written to
                // the database.
                App.UsuarioActualApp.IMPRESORA = selected;

                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                await DisplayAlert("Alert", "La impresora se guardo correctamente", "OK");

                // Data is replaced with a freshly constructed, empty record and not with the saved
                // user.
                Data = Detalle;

                try
                {
                    // If popping the modal throws, the catch resets the app's main page to a new
                    // AppShell, so the user still leaves this page.
                    await Navigation.PopModalAsync();
                }
                catch
                {
                    Application.Current.MainPage = new AppShell();
                }


            }
            else
            {
                await DisplayAlert("Alert", "No se ha seleccionado la impresora", "OK");
            }

        }
        /* GPS */
        private async void btnGps(object sender, EventArgs e)
        {
            try
            {
                // Verificar si la aplicación tiene los permisos de ubicación
                var isGranted = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                // Permission is requested only when it is not already granted. A refusal shows an
                // alert and stops here.
                if (isGranted != PermissionStatus.Granted)
                {
                    // Solicitar los permisos si no están concedidos
                    var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    if (status != PermissionStatus.Granted)
                    {
                        await DisplayAlert("Permisos de ubicación", "No se otorgaron los permisos de ubicación.", "OK");
                        return;
                    }
                }

                // Obtener la ubicación actual
                try
                {
                    // Obtener la última ubicación conocida
                    string msg;
                    // The cached last-known position is tried first. Only when it is null is a
                    // medium-accuracy fix requested, with a 30-second timeout.
                    Location location = await Geolocation.GetLastKnownLocationAsync();

                    // Si no hay ubicación conocida, obtener la ubicación actual
                    if (location == null)
                    {
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest
                        {
                            DesiredAccuracy = GeolocationAccuracy.Medium,
                            Timeout = TimeSpan.FromSeconds(30)
                        });
                    }

                    // Verificar si se obtuvo la ubicación correctamente
                    if (location != null)
                    {
                        // For example, latitude 10.5 and longitude -66.9 produce "LAT: 10.5|LONGI:
                        // -66.9|g: 0". The g field is always the literal 0.
                        msg = $"LAT: {location.Latitude}|LONGI: {location.Longitude}|g: {"0"}";
                        // Mostrar la info ubicación
                        await DisplayAlert("GPS: ", msg, "OK");
                    }
                    else
                    {
                        msg = "no GPS";
                        await DisplayAlert("GPS: ", msg, "OK");
                    }
                  
                }
                catch (Exception)
                {
                    // Rethrowing passes any location error to the outer catch, which shows
                    // ex.Message in an alert.
                    throw;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Error al obtener la ubicación: " + ex.Message, "OK");
            }
        }
        /*FACTURA SIN IMPRESORA*/
        private async void BtnSinImpresora(object sender, EventArgs e)
        {

            bool answer = await DisplayAlert("Pregunta?", "¿Está de acuerdo en facturar sin impresora?", "si", "No");
            if (answer)
            {
                Cls_USUARIO_SQLITE Detalle = new Cls_USUARIO_SQLITE();

                // The fixed text "NOPRINTER" is stored in the printer field in place of a device
                // name.
                App.UsuarioActualApp.IMPRESORA = "NOPRINTER";

                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");

                Data = Detalle;

                try
                {
                    await Navigation.PopModalAsync();
                }
                catch
                {
                    Application.Current.MainPage = new AppShell();

                }
            }
        }

        private async void ErrorImprimir(object sender, TextChangedEventArgs e)
        {
            try
            {
                var error = mensajeError.Text;
                // This runs on every text change of the error label and shows the toast whenever
                // the new text is not null.
                if (error != null)
                {
                    await this.DisplayToastAsync("Error al imprimir verificar si la impresora es válida.", 10000);
                }
            }
            catch
            {
               
            }
        }
    }
}
