/*
 * Records a cylinder exchange or refill for one customer, whose code and name arrive through the
 * constructor. The user picks a movement type, adds detail rows through a popup, captures a GPS
 * text and a signature, then saves. btnGuardar writes the header first and then uses its ID to
 * link the signature attachment and every detail row. It then calls the DB_SQL upload methods and
 * BtnImprimir before replacing the main page. ItemsDetalles is the in-memory list that the detail
 * handlers, the save and the print step all share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using SignaturePad.Forms;
using Xamarin.Essentials;
using System.IO;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Stream = System.IO.Stream;
using Microcharts.Forms;
using Microcharts;
using LordaTro.Services;
using Xamarin.CommunityToolkit.Extensions;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Registro_cambios : ContentPage
    {

        /// <summary>
        /// Holds the printer-selection page while it is shown modally, so
        /// HandleModalPoppingGuardaImpresora can tell that page apart from other modals being
        /// closed.
        /// </summary>
        PruebaImprimir _myModalPageGuardaImpresora;


        /// <summary>
        /// Unsaved detail rows for the current record. This is a plain List, so the ListView is
        /// refreshed by re-assigning ItemsSource.
        /// </summary>
        public List<Cls_Registro_cambios_Detalles> ItemsDetalles { get; set; }

        string varCODIGO, varNOMBRE;

        public Frm_Registro_cambios(string varCODIGO, string varNOMBRE)
        {
            InitializeComponent();

            ItemsDetalles = new List<Cls_Registro_cambios_Detalles>();
            Txtcodigo.Text = varCODIGO;
            Txtcliente.Text = varNOMBRE;
        }


        /// <summary>
        /// Copies the stream from its current position to the end into a new array. The caller's
        /// stream is not disposed here.
        /// </summary>
        private byte[] GetImageBytes(Stream stream)
        {
            byte[] bytes;
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Tries the cached location first and requests a new fix with a 30-second timeout only
        /// when there is none. The result is written as "LAT: x|LONGI: y|g: 0", with a fixed
        /// altitude of 0. Any exception, such as missing permission, only shows a 10-second toast.
        /// </summary>
        private async void BtnGPS(System.Object sender, System.EventArgs e)
        {
            try
            {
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
                    TxtGps.Text = "no GPS";
                    return;
                }
                var varlatitud = string.Format("LAT: {0}", location.Latitude);
                var varlongitud = string.Format("LONGI: {0}", location.Longitude);
                var varaltitud = string.Format("{0}", "0");
                TxtGps.Text = varlatitud + "|" + varlongitud + "|g: " + varaltitud;
            }
            catch (Exception ex)
            {
                await this.DisplayToastAsync($"Verificar si el dispositivo tiene permisos de localización activos.", 10000);
            }
        }

        private async void btnGuardar(System.Object sender, System.EventArgs e)
        {


            // The signature is rendered as a PNG in black on white. A null stream stops the save
            // before anything is written.
            Stream Imagen = await VBCliente.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, Color.White, 1f, true, true);

            if (Imagen == null)
            {
                await DisplayAlert("Alert", "Ingresar firma del cliente.", "OK");

                return;
            }

            // Route, user and device come from the first stored user row, so an empty user table
            // would throw here.
            List<Cls_USUARIO_SQLITE> Ls_Usuario = await App.Database.Get_USUARIO_SQLITE_Async();
            var varIdRutaIntegrado = Ls_Usuario[0].RUTA;
            var varIdUsuarioIntegrado = Ls_Usuario[0].IDUSUARIOINTEGRADO;
            var varIdDispositivo = Ls_Usuario[0].IDDispositivo;

            Cls_Registro_cambios Detalle = new Cls_Registro_cambios();

            var tipoSeleccionado = CambiosRecargas.SelectedItem;
            if (tipoSeleccionado == null)
            {
                await DisplayAlert("Alert", "Seleccionar Tipo Movimiento", "OK");
                IsEnabled = true;
                return;
            }
            Detalle.Tipo = tipoSeleccionado.ToString();
            Detalle.EliminadoProcesado = false;
            Detalle.Observaciones = TxtObservaciones.Text;
            Detalle.Fecha = App.Database.GetAdjustedDateTime();
            Detalle.Cliente = Txtcliente.Text;
            Detalle.idClienteInteGrado = Txtcodigo.Text;
            Detalle.UsuarioIntGrado = varIdUsuarioIntegrado;
            Detalle.IdRutaIntegrado = varIdRutaIntegrado;
            Detalle.IdDispositivo = varIdDispositivo;

            if (TxtGps.Text != "GPS")
            {
                Detalle.GPS = TxtGps.Text;
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar ubicacion GPS", "OK");

                return;
            }

            if (ItemsDetalles.Count <= 0)
            {
                await DisplayAlert("Alert", "Debe ingresar (Cambios/Recargas).", "OK");
                return;
            }

            // The header is saved before anything else. The attachment and detail rows then read
            // Detalle.ID after this call, so they link to whatever ID the save leaves on Detalle.
            await App.Database.SaveRegistroCambiosAsync(Detalle);

            Cls_Archivos_Adjuntos Adj = new Cls_Archivos_Adjuntos();

            // If the signature fails to save, the method returns with the header already stored
            // and no detail rows written.
            try
            {
                byte[] bStream = GetImageBytes(Imagen);

                Adj.FileName = "Firma Cliente";
                Adj.Tipo = "Registro_Cambio";
                Adj.CodigoRegistro = Detalle.ID;
                Adj.PROCESADO = false;
                Adj.Imagen = bStream;
                await App.Database.SaveAdjuntoAsync(Adj);
            }
            catch
            {
                await DisplayAlert("Alert", "No se pudo guardar la firma del registro.", "OK");
                return;
            }

            try
            {
                foreach (var item in ItemsDetalles)
                {
                    // Each detail row is stamped with the header ID before it is stored.
                    item.CodigoEncabezado = Detalle.ID;
                    await App.Database.SaveDetallesRegistroCambiosAsync(item);
                }
            }
            catch
            {
                await DisplayAlert("Alert", "No se pudo guardar el detalle del registro.", "OK");
                return;
            }

            // A failed upload only shows a toast. The local rows are kept and the flow goes on to
            // printing.
            if (await DB_SQL.Escribe_Cambios(mensaje) == false)
            {

                await this.DisplayToastAsync($"No hay Internet Verifique Conexión", 10000);
            }

            if (await DB_SQL.Escribe_Adjuntos_SQL(mensaje) == false)
            {
                await this.DisplayToastAsync($"No hay Internet Verifique Conexión", 10000);
            }

            await BtnImprimir(Detalle.Fecha, Detalle.IdRutaIntegrado, Detalle.idClienteInteGrado);

            TxtGps.Text = "GPS";

            await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");

            // Replacing MainPage discards this page, together with its detail list and signature.
            Application.Current.MainPage = new AppShell();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the detail popup for the selected movement type and appends one row built from its
        /// result. If the popup returns null, reading its fields throws, the empty catch swallows
        /// it, and no row is added. The list is rebound in either case.
        /// </summary>
        private async void btnGuardarDetalles(System.Object sender, System.EventArgs e)
        {
            var tipoSeleccionado = CambiosRecargas.SelectedItem;
            try
            {
                if (tipoSeleccionado == null)
                {
                    await DisplayAlert("Alert", "Seleccionar Tipo Movimiento", "OK");
                    IsEnabled = true;
                    return;
                }

                string tipoMovimiento = tipoSeleccionado.ToString();
                lsvDetalle.ItemsSource = null;
                Cls_Registro_cambios_Detalles nueva = new Cls_Registro_cambios_Detalles();
                Cls_Registro_cambios_Detalles item = new Cls_Registro_cambios_Detalles();
                item = (Cls_Registro_cambios_Detalles)await Navigation.ShowPopupAsync(new PopUp_Agregar_Cilindros_Detalles(tipoMovimiento));


                // The row's TipoCilindro is the picker's movement type, not a value taken from the
                // popup.
                nueva.TipoCilindro = tipoSeleccionado.ToString();
                nueva.CantidadCilindros = item.CantidadCilindros;
                nueva.StatusCilindro = item.StatusCilindro;
                nueva.Capacidad = item.Capacidad;
                // The stored equivalence is the total for the row: for example, 3 cylinders with a
                // unit equivalence of 25 give 75.
                nueva.Equivalencia = item.Equivalencia * item.CantidadCilindros;
                ItemsDetalles.Add(nueva);
            }
            catch
            {

            }

            lsvDetalle.ItemsSource = ItemsDetalles;
        }

        private void ItemBorrar(object sender, EventArgs e)
        {
            // The swipe item's BindingContext is the row it belongs to. The first list entry equal
            // to that row is removed.
            Cls_Registro_cambios_Detalles detallenuevo = (Cls_Registro_cambios_Detalles)((SwipeItem)sender).BindingContext;

            ItemsDetalles.Remove(detallenuevo);



            // Clearing ItemsSource and setting it again forces the ListView to show the changed
            // List.
            lsvDetalle.ItemsSource = null;

            lsvDetalle.ItemsSource = ItemsDetalles;

        }

        /// <summary>
        /// Runs on every modal pop while subscribed, but acts only on the printer page. It
        /// unsubscribes itself, so it handles that page once.
        /// </summary>
        private async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                string VARIABLE = _myModalPageGuardaImpresora.Data.IMPRESORA;

                _myModalPageGuardaImpresora = null;

                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;
            }
        }

        /// <summary>
        /// With no printer configured, this shows the printer-selection page and returns without
        /// printing. PushModalAsync completes once the page is pushed, so the caller carries on
        /// without waiting for it to close.
        /// </summary>
        private async System.Threading.Tasks.Task BtnImprimir(DateTime fechaHora, string Ruta, string CodigoCliente)
        {

            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;

                _myModalPageGuardaImpresora = new PruebaImprimir();

                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
            }

            else
            {



                if (await DB_SQL.Escribe_Cambios(mensaje) == false)
                {
                    await this.DisplayToastAsync($"No hay Internet Verifique Conexión", 10000);
                }


                if (ItemsDetalles.Count <= 0)
                {
                    await DisplayAlert("Alert", "Debe ingresar (Cambios/Recargas).", "OK");
                    return;
                }

                // If any row has the type "Regalia Cilindro" or "Regalia Gas", the method returns
                // and nothing is printed for the record.
                foreach (var item in ItemsDetalles)
                {
                    if (item.TipoCilindro == "Regalia Cilindro")
                    {
                        return;
                    }

                    if (item.TipoCilindro == "Regalia Gas")
                    {
                        return;
                    }
                }

                ClsImpresion.ImprimeCambiosRecargas(ItemsDetalles, mensajeError, Txtcliente.Text, fechaHora, Ruta, CodigoCliente);
            }
        }
    }
}
