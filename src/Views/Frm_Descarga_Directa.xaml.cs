/*
 * Builds and saves a descarga directa record for one client: the constructor fills the client
 * fields, starts the client lookup and shows a panel chosen by `cual`. Detail lines are edited on
 * a modal product page. A ModalPopping handler adds the returned line when its quantity is
 * positive, then recomputes the totals. The save button checks the readings, the tank series and
 * the printer before GuardarDescargaDirecta runs. That method writes the header and then each
 * line, prints, syncs and resets the shell. ItemsDetalles, ClienteFactura and the two modal-page
 * fields are the state these handlers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using System.Threading;
using LordaTro.Services;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Descarga_Directa : ContentPage
    {
        #region INICIALIZAR
        /// <summary>
        /// Lines of the record being built. They are bound to the list view, summed by
        /// CargaDetalleFactura, appended by the modal handler and written one by one at save time.
        /// </summary>
        public List<Cls_DETALLE_DESCARGA_DIRECTA> ItemsDetalles { get; set; }

        /// <summary>
        /// The product modal that is open now. HandleModalPoppingProductos compares against it to
        /// tell which modal closed, then clears it.
        /// </summary>
        private Frm_BUSCA_DETALLE_DESCARGA_DIRECTA _myModalPageProductos;
        /// <summary>
        /// The printer modal opened from OnAppearing, matched and cleared the same way by
        /// HandleModalPoppingGuardaImpresora.
        /// </summary>
        private PruebaImprimir _myModalPageGuardaImpresora;

        /// <summary>
        /// Starts as an empty instance, so property reads made before the async lookup finishes get
        /// its default values.
        /// </summary>
        private Cls_CLIENTES ClienteFactura = new Cls_CLIENTES();

        public Frm_Descarga_Directa(string nombre, string codigo, string cual)
        {
            InitializeComponent();
            ItemsDetalles = new List<Cls_DETALLE_DESCARGA_DIRECTA>();
            // Runs before any line exists, so total and txtDescuento start as a formatted zero;
            // BTNGUARDAFACT later parses total.
            CargaDetalleFactura();
            txtNOMBRE.Text = nombre;
            txtcodigo.Text = codigo;
            // CargaCliente is async void and not awaited. The constructor returns before it
            // finishes, and it later overwrites the name set above.
            CargaCliente();
            Predeterminapantalla(cual);

        }

        private async void CargaCliente()
        {
            // Uses only the first row returned for the code, and copies its names into the
            // entries.
            var clientes = await App.Database.DevuelveCliente(txtcodigo.Text);
            ClienteFactura = clientes[0];
            txtNombreComercial.Text = ClienteFactura.NOMBRE_COMERCIAL;

            txtNOMBRE.Text = ClienteFactura.NOMBRE;
        }
        #endregion

        #region Al navegar

        /// <summary>
        /// Runs each time the page shows, including after a modal closes. If no local prices exist,
        /// it downloads them, and if that fails it alerts and returns before the tank list, TOM and
        /// printer steps.
        /// </summary>
        protected async override void OnAppearing()
        {
            var precio = await App.Database.GetPRECIOAsync();
            if (precio.Count() <= 0)
            {
                try
                {
                    await DB_SQL.EscribePRECIOLite(mensaje);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Alert", "Error al cargar los Productos, verificar internet", "OK");
                    return;
                }
            }

            // Guarded so the tank series list is loaded only once, not on every reappearance.
            if (ComboCilindros.ItemsSource == null)
                ComboCilindros.ItemsSource = await App.Database.GetSeriesTanquesAsync(txtcodigo.Text);
            base.OnAppearing();

            NoTOM.Text = await FN_GLO.DevuelveTomDescargaDirecta();

            // With no printer on the current user, it subscribes first and then pushes the printer
            // modal, so the popping event cannot be missed.
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
            }


        }


        #endregion

        #region Detalle de Factura

        /// <summary>
        /// Resetting ItemsSource to null and back forces the list view to redraw, because a plain
        /// List sends no change notices. Example: one line with quantity 2, price 10, discount 1
        /// and IVA 12 gives price 20, IVA 2.4 and discount 2. The method returns 22.4, while the
        /// total label shows 2.00, which is the sum of quantities and not money.
        /// </summary>
        private decimal CargaDetalleFactura()
        {
            lsvDetalleFactura.ItemsSource = null;
            lsvDetalleFactura.ItemsSource = ItemsDetalles;

            decimal subtotal = 0;
            decimal impuesto = 0;
            decimal totalDescuentoNominal = 0;
            decimal DETALLE = 0;


            foreach (var item in ItemsDetalles)
            {
                DETALLE = DETALLE + (item.CANTIDAD);

                decimal precio = item.CANTIDAD * (decimal)item.PRECIOVENTA;
                decimal _descuentonominal = item.CANTIDAD * (decimal)item.DESCUENTONOMINAL;
                totalDescuentoNominal = totalDescuentoNominal + _descuentonominal;

                decimal _iva = (decimal)item.PORCENTAJEIVA;
                _iva = precio * _iva / 100;


                subtotal += precio;
                impuesto += _iva;

            }

            txtDescuento.Text = totalDescuentoNominal.ToString("n2");
            total.Text = DETALLE.ToString("n2");
            return subtotal + impuesto;
        }

        private void lsvDetalleFactura_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // When the selection is null, as after a clear, the method does nothing.
            Cls_DETALLE_DESCARGA_DIRECTA detalle = new Cls_DETALLE_DESCARGA_DIRECTA();
            if (e.SelectedItem != null)
            {
                detalle = e.SelectedItem as Cls_DETALLE_DESCARGA_DIRECTA;

                // Adds the per-unit discount back onto the price before editing. Example: price 9
                // with discount 1 is passed on as 10.
                var descuento = detalle.DESCUENTONOMINAL;
                var pre = detalle.PRECIOVENTA + descuento;

                detalle.PRECIOVENTA = pre;

                // The line leaves the list now. The modal handler puts it back only if it returns
                // with a quantity above zero, so editing the quantity to 0 drops it.
                ItemsDetalles.Remove(detalle);

                NavegarDetalleFactura(e.SelectedItem as Cls_DETALLE_DESCARGA_DIRECTA);

            }
        }
        #endregion

        #region BUSQUEDA DE PRODUCTOS

        /// <summary>
        /// Subscribes before pushing. The push is not awaited, so the method returns while the page
        /// is still opening.
        /// </summary>
        private void NavegarDetalleFactura(Cls_DETALLE_DESCARGA_DIRECTA detalleFactura)
        {
            Application.Current.ModalPopping += HandleModalPoppingProductos;
            _myModalPageProductos = new Frm_BUSCA_DETALLE_DESCARGA_DIRECTA();
            _myModalPageProductos.detalleFactura = detalleFactura;
            Navigation.PushModalAsync(_myModalPageProductos);



        }

        /// <summary>
        /// ModalPopping fires for every modal in the app, so only the product page is handled. The
        /// handler unsubscribes itself, which makes it run once per opened modal.
        /// </summary>
        private void HandleModalPoppingProductos(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageProductos)
            {

                // A null line or one with quantity 0 or less is not added, but the totals are
                // still recomputed below.
                if (_myModalPageProductos.detalleFactura != null)
                {
                    if (_myModalPageProductos.detalleFactura.CANTIDAD > 0)
                    {
                        ItemsDetalles.Add(_myModalPageProductos.detalleFactura);
                    }
                }

                CargaDetalleFactura();
                _myModalPageProductos = null;
                Application.Current.ModalPopping -= HandleModalPoppingProductos;
                return;
            }


        }


        #endregion

        #region Siguiente Cliente

        /// <summary>
        /// Only sets panels visible and never hides them. CILINDROS shows no panel, CARBU uses the
        /// GRANEL panel, and any other value leaves the XAML defaults.
        /// </summary>
        private void Predeterminapantalla(string cual)
        {

            switch (cual)
            {
                case "CILZA":
                    System.Console.WriteLine("Case 1");
                    this.CILZA.IsVisible = true;
                    break;
                case "GRANEL":
                    System.Console.WriteLine("Case 2");
                    this.GRANEL.IsVisible = true;
                    break;
                case "CILINDROS":
                    System.Console.WriteLine("Case 3");

                    break;
                case "CARBU":
                    System.Console.WriteLine("Case 3");
                    this.GRANEL.IsVisible = true;

                    break;
                default:
                    System.Console.WriteLine("Default case");
                    break;
            }
        }


        public void Delete(object Sender, EventArgs args)
        {
            // Opens the product editor with a new, empty line. Whatever comes back is added
            // through the usual modal handler.
            NavegarDetalleFactura(new Cls_DETALLE_DESCARGA_DIRECTA());
        }
        protected async void GoToNextPage(object sender, EventArgs e)
        {
            // Pushes client search onto the navigation stack, above this page.
            await Navigation.PushAsync(new Frm_BUSCA_CLIENTES());
        }

        #endregion

        #region Guardar Factura

        protected async void BTNGUARDAFACT(object sender, EventArgs e)
        {
            // total holds the sum of quantities, so zero means no line has quantity yet.
            if (decimal.Parse(total.Text) == 0)
            {
                await DisplayAlert("Alert", "Debe ingresar el detalle de la descarga directa.", "OK");
                return;
            }

            Cls_Descarga_Directa Detalle = new Cls_Descarga_Directa();


            if (!decimal.TryParse(TxtInicial.Text, out _))
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Inicial.", "OK");
                return;
            }
            if (!decimal.TryParse(TxtFinal.Text, out _))
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Final.", "OK");
                return;
            }
            if (!decimal.TryParse(TxtPorcentajeInicial.Text, out _))
            {
                await DisplayAlert("Alert", "Debe ingresar Porcentaje Inicial.", "OK");
                return;
            }
            if (!decimal.TryParse(TxtPorcentajeFinal.Text, out _))
            {
                await DisplayAlert("Alert", "Debe ingresar Porcentaje Final.", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtMotivo.Text))
            {
                await DisplayAlert("Alert", "Debe ingresar Motivo.", "OK");
                return;
            }


            var sinSerieTanque = 0;
            try
            {
                // With no tank selected, SelectedIndex is -1 and the indexer throws. The catch
                // sets the flag, and SerieTanque on the fresh Detalle stays null, which triggers
                // the alert.
                Detalle.SerieTanque = ComboCilindros.Items[ComboCilindros.SelectedIndex];
            }
            catch
            {
                sinSerieTanque = 1;
            }

            if (sinSerieTanque == 1)
            {
                if (Detalle.SerieTanque == null)
                {
                    await DisplayAlert("Alert", "Debe ingresar serie del tanque.", "OK");
                    return;

                }
            }

            // Checks the printer on the in-memory user. GuardarDescargaDirecta later reads it
            // again from the stored user.
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                await DisplayAlert("error", "No ha seleccionado la impresora", "OK");
                return;
            }

            // The page and button are disabled before the save starts, so a second tap cannot
            // start another save. GuardarDescargaDirecta is async void and is not awaited.
            this.IsEnabled = false;
            DescargaGenerar.IsEnabled = false;
            GuardarDescargaDirecta();
        }

        private void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            // Filters to the printer modal, then drops the reference and unsubscribes so later
            // modals do not reach this handler.
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                var datos = _myModalPageGuardaImpresora.Data.IMPRESORA;
                _myModalPageGuardaImpresora = null;
                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;
                return;
            }
        }

        /// <summary>
        /// Builds a new header instead of reusing the one from BTNGUARDAFACT. User data comes from
        /// the first stored user row, TOTAL comes from CargaDetalleFactura's return value, and
        /// IMPUESTO is fixed at 0.
        /// </summary>
        private async void GuardarDescargaDirecta()
        {
            Cls_Descarga_Directa Detalle = new Cls_Descarga_Directa();



            var usuario = await App.Database.Get_USUARIO_SQLITE_Async();
            var ruta = usuario[0].RUTA;

            var iddis = usuario[0].IDDispositivo;
            var iduserintegrado = usuario[0].IDUSUARIOINTEGRADO;
            var compania = usuario[0].Compania;

            string varImpresora = usuario[0].IMPRESORA;

            Detalle.Motivo = txtMotivo.Text;
            Detalle.Compania = compania;

            Detalle.PROCESADO = false;
            Detalle.FECHA = App.Database.GetAdjustedDateTime();
            Detalle.PERSONAORDENO = "";
            Detalle.IDCLIENTEINTEGRADO = txtcodigo.Text;
            Detalle.CLIENTE = txtNOMBRE.Text;
            Detalle.IDRUTAINTEGRADO = ruta;
            Detalle.TOTAL = (double)CargaDetalleFactura();
            Detalle.NOMBRECOMERCIAL = txtNombreComercial.Text;


            Detalle.TOM = NoTOM.Text;
            Detalle.observaciones = "";
            Detalle.IMPUESTO = 0;
            // txtDescuento holds the "n2" text written by CargaDetalleFactura and is parsed back
            // here.
            Detalle.DESCUENTO = double.Parse(txtDescuento.Text);
            Detalle.IDDISPOSITIVO = iddis;
            Detalle.IDUSUARIOINTEGRADO = iduserintegrado;
            Detalle.ReImprimirFactOriginal = 1;
            Detalle.ReImprimirFactCopia = 2;

            Detalle.SerieTanque = ComboCilindros.Items[ComboCilindros.SelectedIndex];
            if (TxtInicial.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Inicial.", "OK");
                return;
            }
            Detalle.InicialA = decimal.Parse(TxtInicial.Text);
            if (TxtFinal.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Final.", "OK");
                return;
            }
            Detalle.FinalA = decimal.Parse(TxtFinal.Text);
            if (TxtPorcentajeInicial.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Porcentaje Inicial.", "OK");
                return;
            }
            Detalle.PorcentajeInicial = decimal.Parse(TxtPorcentajeInicial.Text);
            if (TxtPorcentajeFinal.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Porcentaje Final.", "OK");
                return;
            }
            Detalle.PorcentajeFinal = decimal.Parse(TxtPorcentajeFinal.Text);

            Detalle.CedulaCliente = ClienteFactura.IDENTIFICACION;


            //GPS
            try
            {
                string GPS;
                // Tries the last known fix first, then a new medium-accuracy request with a
                // 30-second timeout. The stored text looks like "LAT: x|LONGI: y|g: 0", or "no
                // GPS" when there is no fix. Any exception leaves GPS unset and the save
                // continues.
                var location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                if (null == location)
                    location = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest
                    {
                        DesiredAccuracy = Xamarin.Essentials.GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(30)
                    });

                if (location == null)
                {
                    GPS = "no GPS";
                }
                else { GPS = string.Format("LAT: {0}|LONGI: {1}|g: {2}", location.Latitude, location.Longitude, "0"); }

                Detalle.GPS = GPS;
            }

            catch (System.Exception) { }

            // The header is saved before the lines, so each line takes the header's ID as read
            // after that save.
            await App.Database.SaveDescargaDirectaAsync(Detalle);

            foreach (Cls_DETALLE_DESCARGA_DIRECTA item in ItemsDetalles)
            {
                item.IDDESCARGADIRECTA = Detalle.ID;
                await App.Database.SaveDetalleDescargaDirectaAsync(item);

            }

            await DisplayAlert("Exito", "La Descarga se genero correctamente", "OK");



            // Each print waits for an alert to be dismissed, which spaces out the original and the
            // copy. A failed sync only shows a 10-second toast, and the main page is replaced with
            // a new AppShell either way.
            if (varImpresora != null)
            {
                await DisplayAlert("Exito", "Imprimir", "OK");
                ClsImpresion.ImprimeDescargaDirecta(Detalle, "ORIGINAL", mensajeError);
                await DisplayAlert("Exito", "Imprimir Copia", "OK");
                ClsImpresion.ImprimeDescargaDirecta(Detalle, "COPIA", mensajeError);
                cargando.IsVisible = true;

                bool isComplete = await DB_SQL.Escribe_Descarga_Directa_Factura_SQL(mensaje);
                if (!isComplete) { await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); }
                App.Current.MainPage = new AppShell();
            }
            else
            {
                await DisplayAlert("error", "No ha seleccionado la impresora", "OK");
                // Re-enables only the page here; the button disabled in BTNGUARDAFACT stays as it
                // was.
                this.IsEnabled = true;
            }



        }
        #endregion

        #region datos extra

        //  GRANEL KILOS
        private async void Ltrs(object sender, EventArgs e)
        {
            // Reads a price for the client's price list with code Ldegas, then opens the product
            // editor on a new line preset to LTS / Ldegas.
            var IDPrecio = ClienteFactura.ID_PRECIO;

            var listatotal = await App.Database.DevuelvePrecioValido(IDPrecio, "Ldegas");
            var detalleFactura = new Cls_DETALLE_DESCARGA_DIRECTA
            {
                NOMBREPRODUCTO = "LTS",
                CODIGOPRODUCTO = "Ldegas"
            };
            NavegarDetalleFactura(detalleFactura);

        }

        private async void BtnKg(object sender, EventArgs e)
        {
            // Same flow as Ltrs with code Kdegas and label KG.
            var IDPrecio = ClienteFactura.ID_PRECIO;

            var listatotal = await App.Database.DevuelvePrecioValido(IDPrecio, "Kdegas");

            var detalleFactura = new Cls_DETALLE_DESCARGA_DIRECTA
            {
                NOMBREPRODUCTO = "KG",
                CODIGOPRODUCTO = "Kdegas"
            };

            NavegarDetalleFactura(detalleFactura);
        }

        /// <summary>
        /// Fires on every text change of mensajeError. Any non-null text, including an empty
        /// string, shows a 10-second toast, and exceptions from the toast are swallowed.
        /// </summary>
        private async void ErrorImprimir(object sender, TextChangedEventArgs e)
        {
            try
            {

                if (mensajeError.Text != null)
                {

                    await this.DisplayToastAsync("Error al imprimir verificar si la impresora es válida.", 10000);
                }
            }
            catch
            { }

        }

        #endregion
    }



}
