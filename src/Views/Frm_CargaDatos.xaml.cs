/*
 * Code-behind for a page of buttons that pull catalog data from a remote SQL server into the local
 * SQLite store and push locally captured records back. Each handler first asks for confirmation
 * with DisplayAlert and then awaits one or more DB_SQL methods, passing mensaje along. The longer
 * runs toggle the cargando indicator and the page's IsEnabled flag around the work. The full
 * catalog load snapshots local clients and routes, validates the user and device against the
 * server, and reinserts the snapshot when the server cannot be reached. App.UsuarioActualApp and
 * App.Database are the shared state that the route-aware handlers read or update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordaTro.Clases;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;


using SkiaSharp;

using Xamarin.Forms.PlatformConfiguration;

using SignaturePad;

using DevExpress.XamarinForms.DataGrid;
 
using Plugin.DeviceInfo;



namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_CargaDatos : ContentPage
    {
        /// <summary>
        /// Builds the Version label from the installed app version. When a user is logged in, it
        /// appends session, company, route, printer, adjusted date and assigned hours.
        /// </summary>
        public Frm_CargaDatos( )
        {
            InitializeComponent();

            var ver = VersionTracking.CurrentVersion;

            Version.Text = "LordaTro Versión: " + ver + " Nornetra Software";
            // Read before the null check, but it is only displayed when a current user exists.
            int cantHoras = App.CantidadHoras;
            
            if (App.UsuarioActualApp != null)
            {
                string compania = "";
                // Codes "00" and "01" map to the same display name, and every other code,
                // including null or empty, takes the last branch. For example, "01" gives the
                // first name and "02" gives the second.
                if (App.UsuarioActualApp.Compania == "00")
                {
                    compania = "Privetix";
                }
                else if (App.UsuarioActualApp.Compania == "01")
                {
                    compania = "Privetix";
                }
                else
                {
                    compania = "Gardatra";
                }
                // The date shown comes from App.Database.GetAdjustedDateTime rather than the
                // device clock.
                Version.Text += $"\nSesión: {App.UsuarioActualApp.CEDULA}\nCompañia: {compania}\nRuta Actual: {App.UsuarioActualApp.RUTA}\nImpresora: {App.UsuarioActualApp.IMPRESORA}\nFecha: {App.Database.GetAdjustedDateTime().ToString()}\nHoras asignadas: {cantHoras}";
            }
        }

        /// <summary>
        /// Syncs clients for the route stored on the first row of the local user table, so that
        /// table is expected to hold at least one row.
        /// </summary>
        protected async void btnCargaClientesRuta(System.Object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Pregunta?", "Desea sincronizar los clientes por Rutas", "si", "No"))
            {
              
                var ListaRutas = await App.Database.Get_USUARIO_SQLITE_Async();
                // The route is read from the saved SQLite row, not from App.UsuarioActualApp, so
                // it is whatever was last written to the database.
                string rutaActual = ListaRutas[0].RUTA;

                await DB_SQL.EscribeClientesPorRutaLite(mensaje, rutaActual);

                
            }
         
        }
        /// <summary>
        /// The route list is requested by the integrated user id taken from the first stored user
        /// row.
        /// </summary>
        protected async void btnCargaRuta(System.Object sender, System.EventArgs e)
        {

          
            if (await DisplayAlert("Pregunta?", "Desea sincronizar las Rutas", "si", "No"))
            {
                var ListaRutas = await App.Database.Get_USUARIO_SQLITE_Async();
                string IdUsuarioIntegrado = ListaRutas[0].IDUSUARIOINTEGRADO;
                await DB_SQL.EscribeRutaLite(mensaje, IdUsuarioIntegrado);
            }

        }

        protected async void btnCargaCedis(System.Object sender, System.EventArgs e)
        {

          
            if (await DisplayAlert("Pregunta?", "Desea sincronizar los Cedis", "si", "No"))
            {
                await DB_SQL.EscribeCediLite(mensaje);
            }

        }

        protected async void btnCargaProductos(System.Object sender, System.EventArgs e)
        {

           
            if (await DisplayAlert("Pregunta?", "Desea sincronizar los Productos", "si", "No"))
            {
                await DB_SQL.EscribePRECIOLite(mensaje);
            }

        }
       
        protected async void btnCargaUsuarios(System.Object sender, System.EventArgs e)
        {

           
            if (await DisplayAlert("Pregunta?", "Desea sincronizar los Usuarios", "si", "No"))
            {
                await DB_SQL.SINCRONIZAUSUARIOSAsync(mensaje);
            }

        }



        /// <summary>
        /// The indicator is shown before the question, so it stays visible while the dialog is
        /// open. Both branches hide it again, and the page is never disabled here.
        /// </summary>
        protected async void btnCargaClientes(System.Object sender, System.EventArgs e)
        {
            // Desactiva los botones y muestra el indicador de Loading
            cargando.IsVisible = true;
            
            if (await DisplayAlert("Pregunta?", "Desea sincronizar los clientes", "si", "No"))
            {
                await DB_SQL.EscribeCLIENTESLite(mensaje);
                // Reactiva los botones y oculta el indicador de Loading
                cargando.IsVisible = false;
                
            }
            else
            {
                // Reactiva los botones y oculta el indicador de Loading
                cargando.IsVisible = false;
            }
        }

       
       


        /// <summary>
        /// A false result from sending initial data is treated as a lost connection and shows a
        /// 10000 ms (10 second) toast instead of the success alert.
        /// </summary>
        protected async void btnEnviarIniciales(System.Object sender, System.EventArgs e)
        {
           
            if (await DisplayAlert("Pregunta?", "Desea Enviar los Datos Iniciales", "si", "No"))
            {
                if (!await DB_SQL.Escribe_Info_Inicial_SQL(mensaje)) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); return; }
                await DisplayAlert("Alert", "Sincronizo correctamente", "OK");
            }
        }


        /// <summary>
        /// Full catalog load, in this order: snapshot local clients and routes, wipe them, validate
        /// the user, validate the device, sync users, and then download each catalog in sequence.
        /// </summary>
        async void btnCargaDatos(object sender, EventArgs e)
        {

          
            if (await DisplayAlert("Pregunta?", "Desea sincronizar los Catalogos", "si", "No"))
            {
                // Desactiva los botones y muestra el indicador de Loading
                this.IsEnabled = false;
                cargando.IsVisible = true;


                // Copia local de clientes y rutas, se restaura si la carga se detiene sin servidor
                var ClientesLocales = await App.Database.GetCLIENTESAsync();
                var RutasLocales = await App.Database.GetRUTASAsync();
                // Only the catch block and the failed user sync reinsert the snapshot. The early
                // returns for an invalid user or device leave both tables empty.
                await App.Database.DeleteTodasCLIENTESAsync();
                await App.Database.DeleteTodasRUTASAsync();


                // Verifica que el usuario sea correcto
                try {
                // An empty server result for the integrated user id marks the local user with
                // route "-1" and TipoFactura 0, saves it, and stops. Any exception from this call,
                // for example with no connection, jumps to the catch below.
                if (DB_SQL.ObtenerUsuarioValido(App.UsuarioActualApp.IDUSUARIOINTEGRADO).Count == 0) {
                    
                    App.UsuarioActualApp.RUTA = "-1";
                   
                    App.UsuarioActualApp.TipoFactura = 0;
                    await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);

                    await DisplayAlert("Error", "Usuario invalido.","OK");
                    this.IsEnabled = true;
                    cargando.IsVisible = false;
                    return;
                };








                //Verificar que el dispositivo esté validado
                   string VarDispositivo = CrossDeviceInfo.Current.Id;

                   // The manufacturer is sent along with the device id when a validation request
                   // is registered.
                   string VarMarca = DeviceInfo.Manufacturer;

                    // Devices are looked up by the plugin's device Id. No rows means the device
                    // was never registered, so a registration request is started.
                    List<Cls_Valida_Dispositivo> DispositivoValidoBD = DB_SQL.ObtenerDispositivos(VarDispositivo);
                    if (DispositivoValidoBD.Count == 0)
                    {
                        // Si el dispositivo no existe, cambia la ruta en la App Local para que no se trabaje con él. 
                        App.UsuarioActualApp.RUTA = "-1";
                        
                        App.UsuarioActualApp.TipoFactura = 0;
                        await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);


                        // The popup's result is cast to string and passed as the name in the
                        // validation log entry, together with the device id and manufacturer.
                        string nombreCompletoPopup = (string)await Navigation.ShowPopupAsync(new Popup_Validar_Dispositivo(VarDispositivo, VarMarca));
                       

                        // Hace el registro en la bitácora de Privetix App.
                        DB_SQL.AgregarValidacionDispositivo(VarDispositivo, nombreCompletoPopup, VarMarca);

                        await DisplayAlert("Exito", "La solicitud de validación del dispositivo se envió correctamente.", "OK");

                        this.IsEnabled = true;
                        cargando.IsVisible = false;
                        return;
                    }
                    else
                    {
                        // Only the first returned row's Valido flag decides whether the device is
                        // pending. Pending devices get the same route "-1" and TipoFactura 0 reset
                        // as an invalid user.
                        if (!DispositivoValidoBD[0].Valido)
                        {
                            // Si el dispositivo no ha sido validado por la empresa.
                            // Cambia la ruta en la App Local para que no se trabaje con él
                            App.UsuarioActualApp.RUTA = "-1";
                            
                            App.UsuarioActualApp.TipoFactura = 0;
                            await App.Database.Update_USUARIO_SQLITE_Async(App.UsuarioActualApp);


                            await DisplayAlert("Alerta", "Su dispositivo está pendiente de validar.", "OK");


                            this.IsEnabled = true;
                            cargando.IsVisible = false;
                            return;
                        }
                      

                        // Ya está validado

                        if (App.UsuarioActualApp.RUTA == "-1")
                        {
                            // A validated device whose user still has route "-1" leaves this page
                            // by replacing the main page with a new AppShell, instead of
                            // re-enabling the controls.
                            await DisplayAlert("Alert", "Debes asignar la ruta al usuario actual.", "OK");
                            App.Current.MainPage = new AppShell();
                            return;
                        }

                    }
                }
                catch {
                    // Reached by any exception in the validation block, including from the alerts
                    // or the popup. Clients and routes are reinserted one by one before the page
                    // is re-enabled.
                    foreach (var cliente in ClientesLocales) await App.Database.SincronizaCLIENTESAsync(cliente);
                    foreach (var ruta in RutasLocales) await App.Database.SincronizaRUTASAsync(ruta);
                    this.IsEnabled = true;
                    cargando.IsVisible = false;
                    await this.DisplayToastAsync("No se pudo conectar al servidor, favor verificar conexión.", 10000);
                    return;
                }

                // ------------------------Fin de verificar validación de dispositivo





                bool instanciaI = await DB_SQL.SINCRONIZAUSUARIOSAsync(mensaje);
                // A failed user sync restores the snapshot in the same way as the catch block and
                // then stops before any catalog is downloaded.
                if (!instanciaI)
                {
                    foreach (var cliente in ClientesLocales) await App.Database.SincronizaCLIENTESAsync(cliente);
                    foreach (var ruta in RutasLocales) await App.Database.SincronizaRUTASAsync(ruta);
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); cargando.IsVisible = false; this.IsEnabled = true; return;
                }

            
       

                // Results of these catalog steps are ignored, so a failing step does not stop the
                // ones after it.
                await DB_SQL.EscribeCediLite(mensaje);
                await DB_SQL.EscribePRECIOLite(mensaje);
                await DB_SQL.EscribeVersionLite(mensaje);
                // The user row is read again after the user sync, rather than taken from
                // App.UsuarioActualApp. Its route and cedula then drive the route-specific
                // catalogs below.
                var ListaRutas = await App.Database.Get_USUARIO_SQLITE_Async();
                string rutaActual = ListaRutas[0].RUTA;
                string UsuarioActual = ListaRutas[0].CEDULA;

                await DB_SQL.EscribeClientesPorRutaLite(mensaje, rutaActual);
                string IdUsuarioIntegrado = ListaRutas[0].IDUSUARIOINTEGRADO;
                await DB_SQL.EscribeRutaLite(mensaje, IdUsuarioIntegrado);
                await DB_SQL.EscribeGastosLite(mensaje);
                await DB_SQL.EscribeBancosLite(mensaje);
                // Fleets are requested by the user's cedula, while tanks and helpers further down
                // use the route.
                await DB_SQL.EscribeFlotasLite(mensaje, UsuarioActual);
                await DB_SQL.EscribeMotivoNOCompraLite(mensaje);
                await DB_SQL.Escribe_Info_Inicial_SQL(mensaje); 
                await DB_SQL.EscribetanquesLite(mensaje, rutaActual);
                await DB_SQL.EscribeCapacidadesLite(mensaje);
                await DB_SQL.Escribe_Tipos_remesas_Lite(mensaje);
                await DB_SQL.EscribeAyudantesLite(mensaje, rutaActual);
                
                await DB_SQL.EscribeCombustiblesLite(mensaje);
                await DB_SQL.EscribeProveedoresLite(mensaje);

                var ver = VersionTracking.CurrentVersion;

               
             


                // Runs after EscribeVersionLite. If no local version row matches the installed
                // version, the user is warned, but the load still counts as finished.
                if ((await App.Database.version(ver)).Count() == 0)
                {
                    await DisplayAlert("Alert", "No está usando la última versión Verifique.", "OK");
                }


                cargando.IsVisible = false;
                this.IsEnabled = true;
            }
            else
            {
                // Reactiva los botones y oculta el indicador de Loading
                cargando.IsVisible = false;
            }

            // Reactiva los botones y oculta el indicador de Loading
            this.IsEnabled = true;
        }
        /// <summary>
        /// Sends locally captured records to the server. Only a failed header upload aborts the
        /// run; every later step just shows the connection toast and the remaining steps still run.
        /// </summary>
        async void btnEnviarFacturas(object sender, EventArgs e)
        {

            string rutaActual = App.UsuarioActualApp.RUTA;


            if (await DisplayAlert("Pregunta?", "Desea Enviar datos ", "si", "No"))
            {
                // Desactiva los botones y muestra el indicador de Loading
              
                cargando.IsVisible = true;
                this.IsEnabled = false;

                bool instanciaSQL = await DB_SQL.Escribe_Encabezado_Factura_SQL(mensaje);
                // The early return restores the indicator and the page state itself because it
                // skips the common re-enable at the end.
                if (!instanciaSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); cargando.IsVisible = false; this.IsEnabled = true; return; }
                else
                {
                    // The sync log entry is written only after the invoice header upload
                    // succeeded. It records the current time, user, route and device id.
                    DB_SQL.Escribe_Bitacora(new Cls_Bitacora_Sincronizacion { Fecha = DateTime.Now, UsuarioIntGrado = App.UsuarioActualApp.IDUSUARIOINTEGRADO, IdRutaIntegrado = App.UsuarioActualApp.RUTA, IdDispositivo = App.UsuarioActualApp.IDDispositivo, Tipo = "Sincronización completa"});
                }
                // From here on, each upload is independent: a false result produces a toast, but
                // the remaining uploads continue in the same order.
                bool EscribeClientesLordaTroSQL = await DB_SQL.Escribe_ClientesLordaTro_SQL(mensaje);
                if (!EscribeClientesLordaTroSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                bool instancia = await DB_SQL.Escribe_Gastos_SQL(mensaje);
                if (!instancia) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                bool instanciaVisitasClientes = await DB_SQL.Escribe_VisitasClientes_SQL(mensaje);
                if (!instanciaVisitasClientes) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }
                bool instanciaInfoInicialSQL = await DB_SQL.Escribe_Info_Inicial_SQL(mensaje);
                if (!instanciaInfoInicialSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }
                bool instanciaInfoInicialSql = await DB_SQL.Escribe_Info_Inicial_SQL(mensaje);
                if (!instanciaInfoInicialSql) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                bool instanciaRegistroTanqueSQL = await DB_SQL.Escribe_Registro_Tanque_SQL(mensaje);
                if (!instanciaRegistroTanqueSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                bool instanciaDesgloseBilletesSQL = await DB_SQL.Escribe_DesgloseBilletes_SQL(mensaje);
                if (!instanciaDesgloseBilletesSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                bool instanciaDescargaDirectaSQL = await DB_SQL.Escribe_Descarga_Directa_Factura_SQL(mensaje);
                if (!instanciaDescargaDirectaSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                bool instanciaCambiosSQL = await DB_SQL.Escribe_Cambios(mensaje);
                if (!instanciaCambiosSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }


                bool instanciaAdjuntosSQL = await DB_SQL.Escribe_Adjuntos_SQL(mensaje);
                if (!instanciaAdjuntosSQL) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }

                // Reactiva los botones y oculta el indicador de Loading
              
                cargando.IsVisible = false;
            }
            else
            {
                // Reactiva los botones y oculta el indicador de Loading
               
                cargando.IsVisible = false;
            }

            // Reactiva los botones y oculta el indicador de Loading
           
            this.IsEnabled = true;
        }

        /// <summary>
        /// Sends only expenses. There is no loading indicator, and a failure shows the 10-second
        /// connection toast.
        /// </summary>
        async void btnEnviarGastos(object sender, EventArgs e)
        {
            if (await DisplayAlert("Pregunta?", "Desea Enviar las Gastos a INTEGRADO", "si", "No"))
            {


                bool instancia = await DB_SQL.Escribe_Gastos_SQL(mensaje);
                if (!instancia) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }



            }
          
        }

       
        /// <summary>
        /// Shows the current position. It checks or requests the when-in-use location permission,
        /// prefers the cached last location, and only then asks for a fresh fix.
        /// </summary>
        async void btnGps(object sender, EventArgs e)
        {
            
            try
            {
                // Verificar permisos
                if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                {
                    // Requesting is attempted only when the check did not return Granted. A second
                    // refusal shows a message and ends the handler.
                    if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                    {
                        await DisplayAlert("Permisos de ubicación", "No se otorgaron los permisos de ubicación.", "OK");
                        return;
                    }
                }

          
                try
                {
                    // Primero intenta obtener la última ubicación conocida
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    // The last known location can be null when the device has no cached fix. In
                    // that case a high-accuracy fix is requested with a 30-second timeout.
                    if (location == null)
                    {
                        // Si no hay última ubicación, intenta obtener una actualizada
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest
                        {
                            DesiredAccuracy = GeolocationAccuracy.High,
                            Timeout = TimeSpan.FromSeconds(30)
                        });
                    }

                    // If both lookups return null, nothing is shown to the user.
                    if (location != null)
                    {
                        // Concatenar latitud y longitud en una cadena y mostrarla
                        string loc = $"LAT: {location.Latitude}|LONGI: {location.Longitude}|g: {"0"}";

                        // The text is built as "LAT: x|LONGI: y|g: 0", with the last field always
                        // the literal "0".
                        await DisplayAlert("GPS: ", loc, "OK");
                    }
                    else
                    {
                        // No se pudo obtener la ubicación
                    }

                }
                catch (Exception)
                {
                    // Rethrowing hands every location error to the outer catch, which reports it
                    // in a single alert.
                    throw;
                }
                
            }
            catch (Exception ex)
            {
                // Shows the exception message for any failure, such as a timeout or the location
                // feature being unavailable.
                await DisplayAlert("Error", $"Error al obtener la ubicación: {ex.Message}", "OK");
            }


        }


    } // Fin classe


} // fin namespace
