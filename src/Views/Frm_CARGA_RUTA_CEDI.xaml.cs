/*
 * Lets the user choose a route from routes cached in the local SQLite database, shows that route's
 * distribution-center name, and on confirmation saves the route, center name and invoice type on
 * the current user before switching the app to AppShell. OnAppearing empties local clients and
 * routes, then checks the user and then the device against the server through DB_SQL. If either
 * check fails, the user's RUTA is set to "-1", TipoFactura to 0, and both are saved. If the checks
 * pass, routes are downloaded when none are stored locally, bound to the combo, and the saved
 * route is preselected. The refresh button repeats both checks, then re-downloads routes after the
 * user confirms and internet access is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DeviceInfo;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_CARGA_RUTA_CEDI : ContentPage
    {
        /// <summary>
        /// Modal page watched by HandleModalPopping, which reacts only when the popping modal is
        /// this same instance.
        /// </summary>
        PruebaImprimir _myModalPage;
        LOGIN MainPage;

        public Frm_CARGA_RUTA_CEDI()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// If nothing is selected, the cast yields null and reading CODIGOCEDI throws. The catch
        /// then shows "seleccionar RUTA" instead of the exception text.
        /// </summary>
        protected async void GoToNextPage(object sender, EventArgs e)
        {
            try
            {
                cargando.IsVisible = true;
                Cls_RUTAS BusquedaRuta = new Cls_RUTAS();
                Cls_RUTAS BusquedaCedi = new Cls_RUTAS();
                BusquedaCedi = (Cls_RUTAS)ComboRuta.SelectedItem;
                BusquedaRuta.CODIGOCEDI = BusquedaCedi.CODIGOCEDI;
                BusquedaRuta.tipo_fact = BusquedaCedi.tipo_fact;
                BusquedaRuta.CODIGORUTA = BusquedaCedi.CODIGORUTA;
                App.UsuarioActualApp.RUTA = BusquedaRuta.CODIGORUTA;
                // CEDI receives the center name shown in txtCedi, which CargaCedis fills, not
                // CODIGOCEDI.
                App.UsuarioActualApp.CEDI = txtCedi.Text;
                App.UsuarioActualApp.TipoFactura = BusquedaCedi.tipo_fact;
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                // Clients are deleted only after the user update succeeds. If the update throws,
                // the clients stay and the page is not replaced.
                await App.Database.DeleteTodasCLIENTESAsync();
                // Replacing MainPage drops this page and its navigation stack, so the loading
                // indicator is hidden only on the failure path.
                Application.Current.MainPage = new AppShell();
            }
            catch (Exception ex)
            {
                cargando.IsVisible = false;
                await DisplayAlert("Alert", ComboRuta.SelectedItem == null ? "seleccionar RUTA" : ex.Message, "OK");
            }
        }

        void HandleModalPopping(object sender, ModalPoppingEventArgs e)
        {
            // Reference comparison. Pops of other modals leave the handler subscribed.
            if (e.Modal == _myModalPage)
            {
                var value = _myModalPage.Data;
                _myModalPage = null;
                // Unsubscribing after the first match means later pops of any modal are ignored.
                Application.Current.ModalPopping -= HandleModalPopping;
            }
        }

        /// <summary>
        /// Any exception that escapes the inner blocks, including one rethrown from the device
        /// check, ends in the outer catch as a ten-second toast.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                // Both tables are emptied before validation, so a rejected user or device has no
                // routes to pick from.
                await App.Database.DeleteTodasCLIENTESAsync();
                await App.Database.DeleteTodasRUTASAsync();
                // An empty list from the server means the user is not valid. Persisting RUTA "-1"
                // keeps a stale route from being preselected later.
                if (DB_SQL.ObtenerUsuarioValido(App.UsuarioActualApp.IDUSUARIOINTEGRADO).Count == 0)
                {
                    App.UsuarioActualApp.RUTA = "-1";
                    App.UsuarioActualApp.TipoFactura = 0;
                    await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                    await DisplayAlert("Error", "Usuario invalido.", "OK");
                    this.IsEnabled = true;
                    cargando.IsVisible = false;
                    return;
                }

                try
                {
                    // The plugin device id is the key used to find this device's validation
                    // record.
                    var VarDispositivo = CrossDeviceInfo.Current.Id;
                    var VarMarca = DeviceInfo.Manufacturer;
                    List<Cls_Valida_Dispositivo> ldispositivo = DB_SQL.ObtenerDispositivos(VarDispositivo);
                    if (ldispositivo.Count == 0)
                    {
                        App.UsuarioActualApp.RUTA = "-1";                    
                        App.UsuarioActualApp.TipoFactura = 0;
                        await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                        // The popup result is cast to string and stored with the id and
                        // manufacturer as a validation request. The page then stops loading.
                        var result = await Navigation.ShowPopupAsync(new Popup_Validar_Dispositivo(VarDispositivo,VarMarca));
                        DB_SQL.AgregarValidacionDispositivo(VarDispositivo,(string)result,VarMarca);
                        await DisplayAlert("Exito", "La solicitud de validación del dispositivo se envió correctamente.", "OK");
                        this.IsEnabled = true;
                        cargando.IsVisible = false;
                        return;
                    }
                    // Only the first returned record is checked.
                    if (ldispositivo[0].Valido == false)
                    {
                        App.UsuarioActualApp.RUTA = "-1";
                        App.UsuarioActualApp.TipoFactura = 0;
                        await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                        await DisplayAlert("Alerta", "Su dispositivo está pendiente de validar.", "OK");
                        this.IsEnabled = true;
                        cargando.IsVisible = false;                    
                        return;
                    }

                }
                catch
                {
                    this.IsEnabled = true;
                    cargando.IsVisible = false;
                    // Rethrowing after the UI reset hands the error to the outer catch, which
                    // shows the connection toast.
                    throw;
                }

                IEnumerable<Cls_RUTAS> rutasall = await App.Database.GetRUTASAsync();
                if (rutasall.Count() <= 0)
                {
                    try
                    {
                        var ls_usuarios = await App.Database.Get_USUARIO_SQLITE_Async();
                        // The user id comes from the first stored SQLite user row, not from
                        // App.UsuarioActualApp. On failure the method returns with the combo left
                        // unbound.
                        await DB_SQL.EscribeRutaLite(mensaje, ls_usuarios[0].IDUSUARIOINTEGRADO);
                    }
                    catch
                    {
                        await DisplayAlert("Alert", "Error al cargar las rutas, verificar internet", "OK");
                        return;
                    }
                }
                ComboRuta.ItemsSource = await App.Database.GetRUTASAsync();
                // Reloading the user from SQLite makes preselection use the persisted values,
                // including a "-1" written by an earlier check.
                App.UsuarioActualApp = await App.Database.Get_USUARIO_SQLITE_Async(0);
                if (App.UsuarioActualApp.TipoFactura == 0)
                {
                    // The saved route is matched against CODIGORUTA. With RUTA "-1", or any code
                    // not in the list, FirstOrDefault returns null and nothing is selected.
                    ComboRuta.SelectedItem = ComboRuta.ItemsSource.Cast<Cls_RUTAS>().FirstOrDefault(r => r.CODIGORUTA == App.UsuarioActualApp.RUTA);
                }


            }
            catch
            {
                await this.DisplayToastAsync("No se pudo conectar al servidor, favor verificar conexión.", 10000);
            }
        }
        /// <summary>
        /// Any index change refreshes the center name through CargaCedis.
        /// </summary>
        public void ComboRutaSelectedIndexChanged(object sender, EventArgs e)
        {
            var item = ComboRuta.Items[ComboRuta.SelectedIndex];
            CargaCedis();
        }
        private async void CargaCedis()
        {
            Cls_RUTAS BuquedaRuta = new Cls_RUTAS();
            Cls_RUTAS BusquedaCedi = new Cls_RUTAS();
            try
            {
                // A null selection makes the next line throw, which produces the "seleccionar
                // RUTA" alert.
                BusquedaCedi = (Cls_RUTAS)ComboRuta.SelectedItem;
                BuquedaRuta.NOMBRECEDI = BusquedaCedi.NOMBRECEDI;
                txtCedi.Text = BuquedaRuta.NOMBRECEDI;
            }
            catch
            {
                await DisplayAlert("Alert", "seleccionar RUTA", "OK");
            }
        }

        /// <summary>
        /// Unlike OnAppearing, a connection error during the device check ends here with a toast.
        /// Local data is deleted only after the user confirms and internet access is present.
        /// </summary>
        private async void btnCargaRutas(object sender, EventArgs e)
        {
            if (DB_SQL.ObtenerUsuarioValido(App.UsuarioActualApp.IDUSUARIOINTEGRADO).Count == 0)
            {
                App.UsuarioActualApp.RUTA = "-1";
                App.UsuarioActualApp.TipoFactura = 0;
                await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                await DisplayAlert("Error", "Usuario invalido.", "OK");
                this.IsEnabled = true;
                cargando.IsVisible = false;
                return;
            }

            try
            {
                var VarDispositivo = CrossDeviceInfo.Current.Id;
                var VarMarca = DeviceInfo.Manufacturer;
                List<Cls_Valida_Dispositivo> ldispositivo = DB_SQL.ObtenerDispositivos(VarDispositivo);
                if (ldispositivo.Count == 0)
                {
                    App.UsuarioActualApp.RUTA = "-1";
                    App.UsuarioActualApp.TipoFactura = 0;
                    await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                    var result = await Navigation.ShowPopupAsync(new Popup_Validar_Dispositivo(VarDispositivo, VarMarca));
                    DB_SQL.AgregarValidacionDispositivo(VarDispositivo, (string)result, VarMarca);
                    await DisplayAlert("Exito", "La solicitud de validación del dispositivo se envió correctamente.", "OK");
                    this.IsEnabled = true;
                    cargando.IsVisible = false;
                    return;
                }
                if (ldispositivo[0].Valido == false)
                {
                    App.UsuarioActualApp.RUTA = "-1";
                    App.UsuarioActualApp.TipoFactura = 0;
                    await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);
                    await DisplayAlert("Alerta", "Su dispositivo está pendiente de validar.", "OK");
                    this.IsEnabled = true;
                    cargando.IsVisible = false;
                    return;
                }

            }
            catch
            {
                this.IsEnabled = true;
                cargando.IsVisible = false;
                await this.DisplayToastAsync("No se pudo conectar al servidor, favor verificar conexión.", 10000);
                return;
            }

            // DisplayAlert with two buttons returns true when "si" is pressed.
            var opcion = await DisplayAlert("Pregunta?", "Desea sincronizar las Rutas", "si", "No");
            if (opcion == true)
            {
                cargando.IsVisible = true;
                // Uses the network access reported by Xamarin.Essentials. Anything other than
                // Internet, such as ConstrainedInternet, stops the sync.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                    cargando.IsVisible = false;
                    return;
                }
                // Clients and routes are wiped before the download, and the combo is then rebound
                // to whatever EscribeRutaLite stored.
                await App.Database.DeleteTodasCLIENTESAsync();
                await App.Database.DeleteTodasRUTASAsync();
                var ls_usuarios = await App.Database.Get_USUARIO_SQLITE_Async();
                await DB_SQL.EscribeRutaLite(mensaje, ls_usuarios[0].IDUSUARIOINTEGRADO);
                ComboRuta.ItemsSource = await App.Database.GetRUTASAsync();
                cargando.IsVisible = false;
            }
            else
            {
                cargando.IsVisible = false;
            }
        }

        /// <summary>
        /// Internet access is checked before the warning prompt. Frm_Cambia_Servidor is pushed
        /// modally only when "si" is chosen.
        /// </summary>
        private async void ButtonCambiaServidor(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            var opcion = await DisplayAlert("Pregunta?", "La función que desea ejecutar pone en riesgo el funcionamiento de la aplicación. ¿Está seguro que desea continuar?", "si", "No");
            if (opcion == true)
            {
                await Navigation.PushModalAsync(new Frm_Cambia_Servidor());
            }
        }

        private async void CerrarSesion(object sender, EventArgs e)
        {
        }
    }
}
