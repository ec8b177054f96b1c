/*
 * Runs the login screen against a user list stored in the local database, which is filled from the
 * server through DB_SQL. On appearing it skips login when a session row with key 0 exists, or
 * downloads users when the local list is empty. A successful login replaces that session row,
 * loads it into App.UsuarioActualApp and makes Frm_CARGA_RUTA_CEDI the root page. Resyncing users
 * first requires this device's id to be approved through DB_SQL. The cargando indicator is shown
 * and hidden around each long step.
 */
using System;
using System.Linq;
using LordaTro.Clases;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DeviceInfo;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;

namespace LordaTro.Views
{
    public partial class LOGIN : ContentPage
    {

        public LOGIN()
        {
            InitializeComponent();
            // The device id is shown in titleDeviceId, and the login later copies it from that
            // label into the session row, so the label's text is what gets saved.
            var deviceId = CrossDeviceInfo.Current.Id;

            titleDeviceId.Text = deviceId;

        }

        /// <summary>
        /// The credentials are checked against the locally stored users, so the check is only
        /// attempted when that list has entries.
        /// </summary>
        protected async void GoToNextPage(object sender, EventArgs e)
        {
            var listaUsuarios = await App.Database.GetUSUARIOSAsync();
            
            if (listaUsuarios.Count() == 0)
            {
                await DisplayAlert("Alert", "Lista de usuarios vacía, favor volver a cargar lista de usuarios.", "OK");
                return;
            }

            try
            {
                // The raw entry texts are passed in. Any non-empty result counts as success, and
                // only the first element's CODIGO and NOMBRE are used.
                var resultado = await App.Database.DevuelveUsuarioValido(txtusuario.Text, txtcontrasena.Text);
                var Detalle = new Cls_USUARIO_SQLITE();
                if (resultado.Count() > 0)
                {
                    // The session table is cleared before the new row is inserted with ID 0, which
                    // is the key read back below and in OnAppearing.
                    await App.Database.DeleteTodas_USUARIO_SQLITE_Async(Detalle);
                    Detalle.IDUSUARIOINTEGRADO = resultado[0].CODIGO;
                    Detalle.CEDULA = txtusuario.Text;
                    Detalle.PASSWORD = txtcontrasena.Text;
                    Detalle.ID = 0;
                    Detalle.nombre = resultado[0].NOMBRE;
                    Detalle.IDDispositivo = titleDeviceId.Text;
                    Detalle.Compania = "00";

                    await App.Database.Insert_USUARIO_SQLITE_Async(Detalle);
                    // The row is read back by key 0 rather than reusing Detalle, so
                    // App.UsuarioActualApp holds what the database returns.
                    App.UsuarioActualApp = await App.Database.Get_USUARIO_SQLITE_Async(0);
                    // Assigning MainPage replaces the navigation root, so Back cannot return to
                    // this login page.
                    Application.Current.MainPage = new Frm_CARGA_RUTA_CEDI();
                }
                else
                {
                    await DisplayAlert("Alerta", "Verifique su usuario/contraseña", "Ok");
                }
                
                return;
            }
            catch (Exception)
            {
                throw;
            }




        }



        /// <summary>
        /// This runs on every appearance. A stored session row skips login entirely, and the server
        /// sync is attempted only when no local users exist.
        /// </summary>
        protected override async void OnAppearing()
        {
            cargando.IsVisible = true;
            App.UsuarioActualApp = await App.Database.Get_USUARIO_SQLITE_Async(0);

            if (App.UsuarioActualApp != null)
            {
                cargando.IsVisible = false;
                await Navigation.PushAsync(new Frm_CARGA_RUTA_CEDI());
            }
            else
            {
                var listaUsuarios = await App.Database.GetUSUARIOSAsync();

                if (listaUsuarios.Count() == 0)
                {
                    try
                    {
                        // A false sync result is shown as a 10000 ms toast, while exceptions fall
                        // through to the alert. The indicator is hidden before the call, so it is
                        // not visible during this sync.
                        cargando.IsVisible = false; if (!await DB_SQL.SINCRONIZAUSUARIOSAsync(mensaje)) await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                    }
                    catch
                    {
                        cargando.IsVisible = false;
                        await DisplayAlert("Alert", "Error al cargar los Usuarios, verificar internet", "OK");
                    }
                }
                else
                {
                    cargando.IsVisible = false;
                }

            }
        }

        /// <summary>
        /// Shows the indicator for the duration of a user sync and hides it on both the failed and
        /// successful paths.
        /// </summary>
        public async void CargaUsuarios()
        {
            cargando.IsVisible = true;

            if (!await DB_SQL.SINCRONIZAUSUARIOSAsync(mensaje))
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                cargando.IsVisible = false;
                return;
            }

            cargando.IsVisible = false;

        }

        /// <summary>
        /// The sync is gated on device approval. An unknown device id opens a popup whose answer is
        /// submitted with the id and manufacturer as a validation request, and a known device that
        /// is not yet valid is stopped. Only approved devices reach the sync.
        /// </summary>
        private async void btnCargaUsuarios(object sender, EventArgs e)
        {
            var yesno = await DisplayAlert("Pregunta?", "Desea sincronizar los Usuarios", "si", "No");

            if (yesno == true)
            {
                cargando.IsVisible = true;
                
                try
                {
                    var VarDispositivo = CrossDeviceInfo.Current.Id;
                    var VarMarca = DeviceInfo.Manufacturer;
                    var dispositivo = DB_SQL.ObtenerDispositivos(VarDispositivo);
                    if (dispositivo.Count == 0)
                    {
                        // The popup's result is cast to string and sent as the request's answer as
                        // returned.
                        var respuesta = (string)await Navigation.ShowPopupAsync(new Popup_Validar_Dispositivo(VarDispositivo, VarMarca));
                        DB_SQL.AgregarValidacionDispositivo(VarDispositivo, respuesta, VarMarca);
                        await DisplayAlert("Exito", "La solicitud de validación del dispositivo se envió correctamente.", "OK");
                        cargando.IsVisible = false;
                        return;
                    }
                    else
                    {
                        // Only the first entry returned for this id is checked for its Valido
                        // flag.
                        if (!dispositivo[0].Valido)
                        {
                            await DisplayAlert("Alerta", "Su dispositivo está pendiente de validar.", "OK");
                            cargando.IsVisible = false;
                            return;
                        }
                    }
                }
                catch
                {
                    // Any exception from the device lookup, the popup or the request ends here,
                    // before the local users are touched.
                    cargando.IsVisible = false;
                    await DisplayAlert("Alert", "Error al cargar los Usuarios, verificar internet", "OK");
                    return;
                }
                // Local users are deleted only when internet access is reported, so an offline
                // device keeps its existing list even though the sync below then runs.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet) await App.Database.DeleteTodasUSUARIOSAsync();
                if (!await DB_SQL.SINCRONIZAUSUARIOSAsync(mensaje))
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                    cargando.IsVisible = false;
                    return;
                }
                cargando.IsVisible = false;

            }
            // This runs after both branches, so the declined prompt also leaves the indicator
            // hidden.
            cargando.IsVisible = false;


        }

        private void nornetra(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri("http://nornetra.appsnornetra.example/"));
        }

        private async void ButtonCambiaServidor(object sender, EventArgs e)
        {
            // Connectivity is checked before the confirmation, so the risk prompt is never shown
            // while offline.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            var yesno = await DisplayAlert("Pregunta?", "La función que desea ejecutar pone en riesgo el funcionamiento de la aplicación. ¿Está seguro que desea continuar?", "si", "No");
            if (!yesno)
            {
                return;
            }

            await Navigation.PushModalAsync(new Frm_Cambia_Servidor());

        }

        private async void ButtonActualizaVersion(object sender, EventArgs e)
        {
            var url = "http://nornetra.appsnornetra.example/Descargas/LordaTro.zip";
            try
            {
                // The download is handed to the system-preferred browser, and a launch failure is
                // reported with the exception's message.
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "No se pudo abrir la URL: " + ex.Message, "OK");
            }
        }

    }
}
