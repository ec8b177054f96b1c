/*
 * Drives the invoice screen for one client, from loading that client to saving and printing the
 * finished invoice. The constructor starts the client load as a stored task, which OnAppearing and
 * the screen setup both await before relying on client data. Product buttons look up a price and
 * open a product modal. A page-wide ModalPopping handler adds the returned line to ItemsDetalles,
 * and CargaDetalleFactura then recomputes the totals. Saving checks several conditions first, then
 * branches on FormaPago: credit goes straight to GuardarFacturacredito, while cash first collects
 * a payment through a modal and then calls GuardarFacturaCompleta. Both save paths store the
 * header, stamp its ID on the lines, print what is chosen, upload and then reset the app to a new
 * AppShell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using LordaTro.Clases;
using LordaTro.Services;
using LordaTro.Controls;

namespace LordaTro.Views
{
	public partial class Frm_FACTURACION : ContentPage
    {
        /// <summary>
        /// Invoice lines bound to lsvDetalleFactura. This is a plain List that raises no change
        /// events, so the view only refreshes when CargaDetalleFactura reassigns ItemsSource after
        /// each Add or Remove.
        /// </summary>
        public List<Cls_DETALLE_FACTURA> ItemsDetalles { get; set; }
        /// <summary>
        /// Starts as an empty instance so handlers have an object to read before CargaCliente
        /// replaces it with the first database match for the client code.
        /// </summary>
        private Cls_CLIENTES ClienteFactura = new Cls_CLIENTES();
        private bool original;
        private bool copia;
        private bool copiaDos;
        private bool tramite;

        Frm_BUSCA_DETALLE_FACTURA _myModalPageProductos;
        Frm_FORMA_DE_PAGO _myModalPageFormaPago;
        Frm_Popup_Impresiones _myModalPage;
        /// <summary>
        /// Double-submit guard: BTNGUARDAFACT sets it before saving. Only the zero-payment branch
        /// of HandleModalPoppingFormaPago sets it back to false, so after a successful save the
        /// page stays locked until MainPage is replaced.
        /// </summary>
        public bool EstoyProcesando = false;
        PruebaImprimir _myModalPageGuardaImpresora;
        /// <summary>
        /// Holds the task started by CargaCliente in the constructor; OnAppearing and
        /// Predeterminapantalla await it so they see the loaded client and its counter values.
        /// </summary>
        private Task ClienteCargado;

        public Frm_FACTURACION(string nombre, string codigo, string cual)
        {
            // InitializeComponent must run first because every later step writes to controls that
            // it creates.
            InitializeComponent();
            ItemsDetalles = new List<Cls_DETALLE_FACTURA>();
            // Runs on the empty list so the grid is bound and the total and discount labels start
            // at 0.00.
            CargaDetalleFactura();
            txtNOMBRE.Text = nombre;
            // txtcodigo must be set before CargaCliente starts, because that method reads the code
            // from this control to query the database.
            txtcodigo.Text = codigo;
            // Not awaited here, since a constructor cannot await. The method runs up to its first
            // await and then finishes later, so the task is kept for the methods that depend on
            // the loaded client.
            ClienteCargado = CargaCliente();
            // Setup is also asynchronous; it waits on ClienteCargado itself before changing the
            // layout.
            Predeterminapantalla(cual);
        }

        /// <summary>
        /// Loads the client by the code in txtcodigo and fills the header controls from it. It
        /// reads only the first match, so the query is expected to return at least one row.
        /// </summary>
        private async Task CargaCliente()
        {
            List<Cls_CLIENTES> busqueda = await App.Database.DevuelveCliente(txtcodigo.Text);
            ClienteFactura = busqueda[0];

            // DIAS is the credit term in days; zero means the client pays cash.
            double varPlazoDias = busqueda[0].DIAS;

            // These values are the starting counter readings. For the granel layouts,
            // Predeterminapantalla later overwrites TxtInicialA with the last granel invoice's
            // FinalA.
            TxtInicialA.Text = busqueda[0].UCaraA.ToString(); 
            TxtInicialB.Text = busqueda[0].UCaraB.ToString();

            // Only clients flagged OcEspecial show the special-order section, filled with the
            // value returned by FN_GLO.DevuelveOcEspecial.
            if (busqueda[0].OcEspecial)
            {
                OrdenEspecial.IsVisible = true;
                TxtfacturaEspecial.Text = await Clases.FN_GLO.DevuelveOcEspecial();
            }

            Plazo.Text = varPlazoDias.ToString();
            // Example: DIAS 0 gives "Contado" and hides both the term label and its field; DIAS 30
            // gives "Credito" and shows 30. BTNGUARDAFACT later branches on these exact strings.
            if (varPlazoDias == 0)
            {
                FormaPago.Text = "Contado";
                Plazo.IsVisible = false;
                txtPlazo.IsVisible = false;
            }
            else
            {
                FormaPago.Text = "Credito";
            }
            txtNombreComercial.Text = busqueda[0].NOMBRE_COMERCIAL;
            // Replaces the name passed to the constructor with the one stored for the client.
            txtNOMBRE.Text = busqueda[0].NOMBRE;
        }


        /// <summary>
        /// ModalPopping fires for every modal in the app, so the handler acts only when the closing
        /// page is the printer page it opened, then clears the reference and unsubscribes so it
        /// does not run twice.
        /// </summary>
        async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageGuardaImpresora)
            {                

                var impresora = _myModalPageGuardaImpresora.Data.IMPRESORA;
                _myModalPageGuardaImpresora = null;
                Xamarin.Forms.Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;
            }
        }

        /// <summary>
        /// On each appearance this refreshes the local price table, the TOM number and the printer
        /// choice, then blocks inactive clients.
        /// </summary>
        protected override async void OnAppearing()
        {
            var ListPrecio = await App.Database.GetPRECIOAsync();
            // An empty local price table is loaded from the server first. If that fails, the
            // method alerts and returns before base.OnAppearing, the TOM lookup and the client
            // check.
            if (ListPrecio.Count() <= 0)
            {
                try
                {
                    await Clases.DB_SQL.EscribePRECIOLite(mensaje);
                }
                catch
                {
                    await DisplayAlert("Alert", "Error al cargar los Productos, verificar internet", "OK");
                    return;
                }
            }

            base.OnAppearing();

            // The TOM number shown here is later saved as the invoice's TOM. BTNGUARDAFACT refuses
            // to save while this text is null.
            NoTOM.Text = await Clases.FN_GLO.DevuelveTom();

            // With no printer on the current user, the printer page opens as a modal. The handler
            // is subscribed before the push so it cannot miss the page closing.
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                Xamarin.Forms.Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
            }

            // The client may still be loading from the constructor; awaiting here makes sure
            // ACTIVO reflects the database and not the empty placeholder.
            await ClienteCargado;
            if (!ClienteFactura.ACTIVO)
            {
                await DisplayAlert("Cliente Inactivo", ClienteFactura.ComentarioCXC, "OK");
                // Replacing MainPage discards this page and the whole navigation stack, so an
                // inactive client's invoice cannot be continued.
                Xamarin.Forms.Application.Current.MainPage = new AppShell();
            }
        }

        /// <summary>
        /// Rebinds the grid and recomputes the totals from ItemsDetalles, returning the grand
        /// total. Each line adds CANTIDAD×PRECIOVENTA to the subtotal and that amount times
        /// PORCENTAJEIVA/100 to the tax. Example: 2 units at 100 with 13% gives subtotal 200 and
        /// tax 26, so the total is 226. The discount, CANTIDAD×DESCUENTONOMINAL, is summed only for
        /// txtDescuento and does not change the total: 5 per unit shows 10.00 while the total stays
        /// 226.00.
        /// </summary>
        private decimal CargaDetalleFactura()
        {
            // Clearing ItemsSource before reassigning the same list forces the ListView to redraw,
            // because a List gives no change notification.
            lsvDetalleFactura.ItemsSource = null;
            decimal SubTotal = 0;
            decimal totalmente = 0;
            decimal montoIV = 0;
            decimal totalDescuento = 0;

            lsvDetalleFactura.ItemsSource = ItemsDetalles;

            foreach (Cls_DETALLE_FACTURA detalleFactura in ItemsDetalles)
            {
                // PRECIOVENTA, DESCUENTONOMINAL and PORCENTAJEIVA are cast to decimal so the money
                // math stays in decimal like CANTIDAD.
                decimal xsubtotal = detalleFactura.CANTIDAD * (decimal)detalleFactura.PRECIOVENTA;
                decimal xdescuento = detalleFactura.CANTIDAD * (decimal)detalleFactura.DESCUENTONOMINAL;
                decimal xselIV = (decimal)detalleFactura.PORCENTAJEIVA;
                decimal xmontoIV = (xsubtotal * xselIV / 100);

                totalDescuento += xdescuento;
                SubTotal = SubTotal + xsubtotal;
                montoIV = montoIV + xmontoIV;
            }
            txtDescuento.Text = totalDescuento.ToString("n2");
            totalmente = SubTotal + montoIV;
            // Written with "n2", which adds group separators; BTNGUARDAFACT parses this text back
            // with decimal.Parse to test for an empty invoice.
            total.Text = totalmente.ToString("n2");
            return totalmente;
        }
        /// <summary>
        /// Tapping a row offers to delete it. SelectedItem is null when the selection is cleared,
        /// so that event is ignored instead of asking.
        /// </summary>
        private async void lsvDetalleFactura_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            var resultadoPregunta = await DisplayAlert("Pregunta?", "¿Desea eliminar el registro seleccionado?", "si", "No");
            if (resultadoPregunta == true)
            {
                Cls_DETALLE_FACTURA dataDeDETALLEfACTURA = new Cls_DETALLE_FACTURA();

                if (e.SelectedItem != null)
                {
                    dataDeDETALLEfACTURA = e.SelectedItem as Cls_DETALLE_FACTURA;
                    // Remove works by reference, so only the tapped instance is removed, even when
                    // another line has the same product.
                    ItemsDetalles.Remove(dataDeDETALLEfACTURA);
                    CargaDetalleFactura();
                    // CargaDetalleFactura updates the money totals; CalculaContadorFinal then
                    // updates the granel final counter, which depends on the remaining LTS
                    // quantities.
                    CalculaContadorFinal();
                }
            }
        }
        /// <summary>
        /// Opens the product modal on the given line. The same object is passed in, so the modal
        /// edits it in place and HandleModalPoppingProductos reads it back when the modal closes.
        /// </summary>
        private void NavegarDetalleFactura(Cls_DETALLE_FACTURA detalleFactura)
        {
            // Registrar el evento ModalPopping
            Xamarin.Forms.Application.Current.ModalPopping += HandleModalPoppingProductos;

            // Crear una instancia de Frm_BUSCA_DETALLE_FACTURA
            _myModalPageProductos = new Frm_BUSCA_DETALLE_FACTURA();

            // Asignar el detalleFactura, que contendrá los datos del producto seleccionado
            _myModalPageProductos.detalleFactura = detalleFactura;

            // Mostrar la página modal de búsqueda de productos
            Navigation.PushModalAsync(_myModalPageProductos);

            // PushModalAsync is not awaited, so this runs as soon as the modal is shown and before
            // any quantity is entered. The recalculation that includes the new line happens in
            // HandleModalPoppingProductos.
            CalculaContadorFinal();
        }

        /// <summary>
        /// Runs when any modal closes but acts only for the product modal opened by
        /// NavegarDetalleFactura; it then drops the reference and unsubscribes so later modals do
        /// not trigger it.
        /// </summary>
        void HandleModalPoppingProductos(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageProductos)
            {
                // Si se ingresó una cantidad válida, agregarlo a la lista
                if (_myModalPageProductos.detalleFactura != null && _myModalPageProductos.detalleFactura.CANTIDAD > 0)
                {
                    // A null line or a quantity of zero or less adds nothing, yet the totals below
                    // are still recomputed.
                    ItemsDetalles.Add(_myModalPageProductos.detalleFactura);
                }

                // Recalcular el detalle de la factura
                CargaDetalleFactura();

                // Recalcular el contador final
                CalculaContadorFinal();

                // Limpiar después de cerrar la página modal
                _myModalPageProductos = null;

                // Desregistrar el evento
                Xamarin.Forms.Application.Current.ModalPopping -= HandleModalPoppingProductos;
            }
        }

        /// <summary>
        /// Each product button follows the same pattern: look up the client's price for one product
        /// code, build a line with the price, the old price, PermiteAnterior and a nominal
        /// discount, then open the product modal. Only the first price row returned is used.
        /// </summary>
        protected async void Q10R(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            // DESCUENTO_FIJO is scaled per product. In these handlers the factor is the number in
            // the handler name divided by 25: 0.4 here, 1 for Q25 and 4 for Q100. Example: a fixed
            // discount of 10 gives 4 here, 20 for Q50 and 40 for Q100.
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "10libRos"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q10R";
            busqDetAtm.CODIGOPRODUCTO = "10libRos";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 0.4;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q20(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "20libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q20";
            busqDetAtm.CODIGOPRODUCTO = "20libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 0.8;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q25(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            // Q25 and Q25R also copy the client's current purchase order into TxtNumOrden when it
            // is not the empty string. That field is later saved as ORDENCOMPRA.
            if (ClienteFactura.NOORDENCOMPRAACTUAL != "")
            {
                TxtNumOrden.Text = ClienteFactura.NOORDENCOMPRAACTUAL;
            }

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "25libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q25";
            busqDetAtm.CODIGOPRODUCTO = "25libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q25R(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            if (ClienteFactura.NOORDENCOMPRAACTUAL != "")
            {
                TxtNumOrden.Text = ClienteFactura.NOORDENCOMPRAACTUAL;
            }

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "25libRos"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q25R";
            busqDetAtm.CODIGOPRODUCTO = "25libRos";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q30(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "30libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q30";
            busqDetAtm.CODIGOPRODUCTO = "30libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 1.2;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q35(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "35libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q35";
            busqDetAtm.CODIGOPRODUCTO = "35libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 1.4;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q40(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "40libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q40";
            busqDetAtm.CODIGOPRODUCTO = "40libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 1.6;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q45(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "45libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q45";
            busqDetAtm.CODIGOPRODUCTO = "45libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 1.8;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q50(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "50libPre"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q50";
            busqDetAtm.CODIGOPRODUCTO = "50libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 2;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q60R(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "60libRos"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q60R";
            busqDetAtm.CODIGOPRODUCTO = "60libRos";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 2.4;
            NavegarDetalleFactura(busqDetAtm);
        }

        protected async void Q100(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "100libRo"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q100R";
            busqDetAtm.CODIGOPRODUCTO = "100libRo";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo * 4;
            NavegarDetalleFactura(busqDetAtm);
        }

        /// <summary>
        /// Used only for invoice type "3". It adds the quantities of all "LTS" lines to the initial
        /// counter and shows the result as the final counter. Example: initial 1500 with LTS lines
        /// of 200 and 50 gives TxtFinalA 1750. Other invoice types leave TxtFinalA untouched.
        /// </summary>
        public void CalculaContadorFinal()
        {
            if (TxTipoFactura.Text == "3")
            {
                decimal laCuentaTotal = 0;

                foreach (Cls_DETALLE_FACTURA item in ItemsDetalles)
                {
                    if (item.NOMBREPRODUCTO == "LTS")
                    {
                        laCuentaTotal = laCuentaTotal + item.CANTIDAD;
                    }
                }
                // A null initial reading stops the update, leaving TxtFinalA as it was.
                if (TxtInicialA.Text == null)
                {
                    return;
                }
                else
                {
                    laCuentaTotal = laCuentaTotal + decimal.Parse(TxtInicialA.Text);
                    TxtFinalA.Text = laCuentaTotal.ToString();
                }
            }
        }

        /// <summary>
        /// Sets the layout for the mode passed to the constructor and fixes TxTipoFactura, which is
        /// later saved as TipoFactura: CILZA/GARDATRA 2, GRANEL and SGasGranel 3, CILINDROS 1,
        /// CARBU 4, CENTROCOMERCIAL 5, SGas 6. An unknown mode changes nothing.
        /// </summary>
        private async void Predeterminapantalla(string cual)
        {
            // Waiting for the client first means the granel branch's TxtInicialA is written after
            // CargaCliente has set it from UCaraA, so the last-invoice value wins.
            await ClienteCargado;
            switch (cual)
            {
                case "CILZA":
                case "GARDATRA":
                    Console.WriteLine("Case 1");
                    CILZA.IsVisible = true;
                    TxTipoFactura.Text = "2";
                    break;
                case "GRANEL":
                    Console.WriteLine("Case 2");
                    GRANEL.IsVisible = true;
                    TxtFinalB.IsVisible = false;
                    TxtInicialB.IsVisible = false;
                    Porcentajes.IsVisible = true;
                    TxTipoFactura.Text = "3";

                    // The code was just set to "3", so this block always runs in this case. It
                    // starts counter A from the FinalA of the last granel invoice and counter B
                    // from zero.
                    if (TxTipoFactura.Text == "3")
                    {
                        try
                        {
                            var ListaFacturaAFinalA = await App.Database.GetUltimaFacturaGranel();
                            var resultadoAFinalA = ListaFacturaAFinalA[0].FinalA;
                            TxtInicialA.Text = resultadoAFinalA.ToString();
                            TxtInicialB.Text = 0.ToString();
                        }
                        catch
                        {
                            // Reached when the query fails, including an empty list where [0]
                            // throws, so a first granel invoice starts both counters at 0.
                            TxtInicialA.Text = 0.ToString();
                            TxtInicialB.Text = 0.ToString();
                        }
                    }
                    break;
                case "CILINDROS":
                    Console.WriteLine("Case 3");
                    CILINDROS.IsVisible = true;
                    TxTipoFactura.Text = "1";
                    break;
                case "CARBU":
                    Console.WriteLine("Case 3");
                    // CARBU hides the carburacion section and shows the granel one, like the
                    // granel modes, but it does not hide counter B, does not show the percentages
                    // and does not load the last FinalA.
                    carburacion.IsVisible = false;
                    GRANEL.IsVisible = true;
                    TxTipoFactura.Text = "4";
                    break;
                case "CENTROCOMERCIAL":
                    Console.WriteLine("Case 4");
                    GRANEL.IsVisible = true;
                    // The centro comercial layout swaps the normal invoice section for its own and
                    // hides counter B. Its quantities come from the meter-reading handlers LtrsCC
                    // and M3CC.
                    FactNormal.IsVisible = false;
                    FactCentroComercial.IsVisible = true;
                    TxtFinalB.IsVisible = false;
                    TxtInicialB.IsVisible = false;
                    TxTipoFactura.Text = "5";
                    break;
                case "SGas":
                    Console.WriteLine("Case 5");
                    CILINDROS.IsVisible = true;
                    TxTipoFactura.Text = "6";
                    break;
                case "SGasGranel":
                    Console.WriteLine("Case 6");
                    GRANEL.IsVisible = true;
                    TxtFinalB.IsVisible = false;
                    TxtInicialB.IsVisible = false;
                    Porcentajes.IsVisible = true;
                    TxTipoFactura.Text = "3";

                    if (TxTipoFactura.Text == "3")
                    {
                        try
                        {
                            var ListaFacturaAFinalA = await App.Database.GetUltimaFacturaGranel();
                            var resultadoAFinalA = ListaFacturaAFinalA[0].FinalA;
                            TxtInicialA.Text = resultadoAFinalA.ToString();
                            TxtInicialB.Text = 0.ToString();
                        }
                        catch
                        {
                            TxtInicialA.Text = 0.ToString();
                            TxtInicialB.Text = 0.ToString();
                        }
                    }
                    break;
                default:
                    Console.WriteLine("Default case");
                    break;
            }
        }

        /// <summary>
        /// Opens the product modal on a new, empty line. A line is added only if the modal leaves
        /// it with a quantity above zero.
        /// </summary>
        public void Delete(object Sender, EventArgs args)
        {
            var varDetallefactura = new Cls_DETALLE_FACTURA();
            NavegarDetalleFactura(varDetallefactura);
        }

        protected async void GoToNextPage(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Frm_BUSCA_CLIENTES());
        }

        /// <summary>
        /// Saves a cash invoice after the payment modal, then prints it, asks for the MIGO when
        /// needed, uploads and returns to the shell. The header is saved before the printer check,
        /// so the invoice is stored even when the printer alert appears at the end.
        /// </summary>
        private async void GuardarFacturaCompleta(Cls_FORMA_PAGO FormaPagoDigitada)
        {
            Cls_ENCABEZADO_FACTURA Detalle = new Cls_ENCABEZADO_FACTURA();
            // Route, device, integrated user, company and printer come from the first stored user
            // row, not from App.UsuarioActualApp.
            var usuario = await App.Database.Get_USUARIO_SQLITE_Async();
            var varRUTA = usuario[0].RUTA;
            var varID_Dispositivo = usuario[0].IDDispositivo;
            var VarID_UsuarioIntegrado = usuario[0].IDUSUARIOINTEGRADO;
            var varCompania = usuario[0].Compania;
            var varImpresora = usuario[0].IMPRESORA;



            Detalle.TipoFactura = int.Parse(TxTipoFactura.Text);
            Detalle.Compania = varCompania;
            Detalle.PROCESADO = false;
            Detalle.FECHA = App.Database.GetAdjustedDateTime();
            Detalle.ORDENCOMPRA = TxtNumOrden.Text;
            Detalle.OcEspecial = TxtfacturaEspecial.Text;
            Detalle.PERSONAORDENO = "";
            Detalle.IDCLIENTEINTEGRADO = txtcodigo.Text;
            Detalle.CLIENTE = txtNOMBRE.Text;
            Detalle.IDRUTAINTEGRADO = varRUTA;
            var datosRuta = await App.Database.GetRutaxID(varRUTA);
            // A route company of 0 means none is set, so the user's company number is used
            // instead. Example: route value 0 and Compania "2" store 2; route value 5 stores 5.
            int LordaTroComp = datosRuta[0].LORDATRO_COMPANIA;
            if (LordaTroComp == 0)
            {
                Detalle.LORDATRO_COMPANIA = (int.Parse(varCompania));
            }
            else
            {
                Detalle.LORDATRO_COMPANIA = (datosRuta[0].LORDATRO_COMPANIA);
            }
            // The total is recomputed from the lines, not read back from the label, so it matches
            // the items being saved.
            Detalle.TOTAL = (double)CargaDetalleFactura();
            Detalle.FORMAPAGO = FormaPago.Text;
            string comboFPago = FormaPago.Text;
            // Plazo holds DIAS from CargaCliente, so "0" is stored for a cash client.
            Detalle.DIAS = double.Parse(Plazo.Text);
            Detalle.NOMBRECOMERCIAL = txtNombreComercial.Text;
            Detalle.TOM = NoTOM.Text;
            Detalle.observaciones = "";
            Detalle.IMPUESTO = 0.0000;
            // Parses the "n2" discount label text back into a number for the header.
            Detalle.DESCUENTO = Double.Parse(txtDescuento.Text);
            Detalle.IDDISPOSITIVO = varID_Dispositivo;
            Detalle.IDUSUARIOINTEGRADO = VarID_UsuarioIntegrado;
            Detalle.ReImprimirFactCopia = 2;
            Detalle.ReImprimirFactOriginal = 1;
            // Each counter and percentage is stored as 0 when its control text is null. Any other
            // text is parsed and must be numeric.
            if (TxtInicialA.Text == null)
            {
                Detalle.InicialA = 0;
            }
            else
            {
                Detalle.InicialA = Double.Parse(TxtInicialA.Text);
            }
            if (TxtInicialB.Text == null)
            {
                Detalle.InicialB = 0;
            }
            else
            {
                Detalle.InicialB = Double.Parse(TxtInicialB.Text);
            }
            if (TxtFinalA.Text == null)
            {
                Detalle.FinalA = 0;
            }
            else
            {
                Detalle.FinalA = Double.Parse(TxtFinalA.Text);
            }
            if (TxtFinalB.Text == null)
            {
                Detalle.FinalB = 0;
            }
            else
            {
                Detalle.FinalB = Double.Parse(TxtFinalB.Text);
            }
            if (PInicial.Text == null)
            {
                Detalle.PorcentajeInicial = 0;
            }
            else
            {
                Detalle.PorcentajeInicial = int.Parse(PInicial.Text);
            }
            if (PFinal.Text == null)
            {
                Detalle.PorcentajeFinal = 0;
            }
            else
            {
                Detalle.PorcentajeFinal = int.Parse(PFinal.Text);
            }

            string varmigoresultado;
            // The two client flags are turned into "SI"/"NO" strings. The first decides whether
            // the MIGO popup appears after printing; the second is stored on the header and
            // decides whether the tramite is printed.
            if (ClienteFactura.REQUIERE_ORDEN_COMPRA == true)
            {
                varmigoresultado = "SI";
            }
            else
            {
                varmigoresultado = "NO";
            }

            string varTramiteResultado;

            if (ClienteFactura.TRAMITA_EN_CAJA == false)
            {
                varTramiteResultado = "NO";
                Detalle.ImprimeTramite = "NO";
            }
            else
            {
                varTramiteResultado = "SI";
                Detalle.ImprimeTramite = "SI";
            }

            var cedulaCliente = ClienteFactura.IDENTIFICACION;
            Detalle.CedulaCliente = cedulaCliente;

            // Location is best-effort: the last known fix is tried first, then a fresh
            // medium-accuracy fix with a 30-second timeout. Any exception is swallowed and leaves
            // GPS unset, while an available service with no fix stores "no GPS".
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(30)
                    });

                }

                string varGPS;
                if (location == null)
                {
                    varGPS = "no GPS"; ;
                    Detalle.GPS = varGPS;
                }
                else
                {
                    // The interpolated {0} is the literal integer zero, so every stored string
                    // ends in "g: 0".
                    varGPS = $"LAT: {location.Latitude}|LONGI: {location.Longitude}|g: {0}";
                    Detalle.GPS = varGPS;
                }
            }
            catch (Exception ex)
            {
            }

            // The header must be saved first: the payment and each line are then stamped with
            // Detalle.ID, so the code relies on that ID being set by the save.
            await App.Database.SaveENCABEZADOAsync(Detalle);
            // Not awaited. It writes the final counters for this client code and fills null final
            // counters with 0.00.
            ActualizarContadores();

            FormaPagoDigitada.IDFACTURA = Detalle.ID;
            await App.Database.SaveFORMA_PAGOAsync(FormaPagoDigitada);

            foreach (Cls_DETALLE_FACTURA DetalleFactura in ItemsDetalles)
            {
                DetalleFactura.IDFACTURA = Detalle.ID;
                await App.Database.SaveDetalleFacturaAsync(DetalleFactura);
            }
            await DisplayAlert("Exito", "La factura se genero correctamente", "OK");

            if (varImpresora != null)
            {
                // Any payment text other than "Contado" takes this path. The popup's answer is not
                // read; the original, two copies and, for flagged clients, the tramite are always
                // printed with the credit format.
                if (comboFPago != "Contado")
                {
                    string varPopUp = "NO";
                    await this.Navigation.ShowPopupAsync(new Frm_Popup_Impresiones(varPopUp));

                    await DisplayAlert("Exito", "Imprimir Factura", "OK");
                    ClsImpresion.ImprimeTOMCredito(Detalle, "ORIGINAL", mensajeError);

                    await DisplayAlert("Exito", "Imprimir Copia de Factura", "OK");
                    ClsImpresion.ImprimeTOMCredito(Detalle, "COPIA", mensajeError);

                    await DisplayAlert("Exito", "Imprimir Copia de Factura", "OK");
                    ClsImpresion.ImprimeTOMCredito(Detalle, "COPIA", mensajeError);

                    if (varTramiteResultado == "SI")
                    {
                        await DisplayAlert("Exito", "Imprimir Tramite de Factura", "OK");
                        ClsImpresion.ImprimeTramite(Detalle, mensajeError);
                    }
                }
                else
                {
                    string varPopUp = "NO";
                    // For cash, the popup returns a ClsCantidadImpresiones whose four flags choose
                    // which documents to print, in the fixed order original, copy, second copy,
                    // tramite.
                    var MODALRESULTADO = await this.Navigation.ShowPopupAsync(new Frm_Popup_Impresiones(varPopUp));

                    var ResultadoImpresiones = (ClsCantidadImpresiones)MODALRESULTADO;

                    if (ResultadoImpresiones.Original == true)
                    {
                        await DisplayAlert("Exito", "Imprimir Factura", "OK");
                        ClsImpresion.ImprimeTOM(Detalle, "ORIGINAL", mensajeError);
                    }
                    if (ResultadoImpresiones.Copia == true)
                    {
                        await DisplayAlert("Exito", "Imprimir Copia de Factura", "OK");
                        ClsImpresion.ImprimeTOM(Detalle, "COPIA", mensajeError);
                    }
                    if (ResultadoImpresiones.CopiaDos == true)
                    {
                        await DisplayAlert("Exito", "Imprimir Copia de Factura", "OK");
                        ClsImpresion.ImprimeTOM(Detalle, "COPIA", mensajeError);
                    }
                    if (ResultadoImpresiones.Tramite == true)
                    {
                        await DisplayAlert("Exito", "Imprimir Tramite de Factura", "OK");
                        ClsImpresion.ImprimeTramite(Detalle, mensajeError);
                    }
                }

                // Clients that require a purchase order are asked for the MIGO after printing. The
                // header is saved a second time to store it.
                if (varmigoresultado == "SI")
                {
                    var MODALRESULTADOMIGO = await Navigation.ShowPopupAsync(new frmSolicitaMIGO());
                    Detalle.MIGO = (string)MODALRESULTADOMIGO;
                    await App.Database.SaveENCABEZADOAsync(Detalle);
                    await DisplayAlert("Exito", "El # Migo se guardo correctamente", "OK");
                }

                // Escribe en SQL al guardar
                cargando.IsVisible = true;
                // Sends the saved invoices to the server. A false result shows a 10-second toast,
                // but the app still moves on, so the invoice stays only on the device.
                bool ResultEnvio = await Clases.DB_SQL.Escribe_Encabezado_Factura_SQL(mensaje);
                if (ResultEnvio == false)
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                }

                // Replacing MainPage ends the flow and discards this page.
                Xamarin.Forms.Application.Current.MainPage = new AppShell();
            }
            else
            {
                await DisplayAlert("error", "No ha seleccionado la impresora", "OK");
                // Re-enables the page after the printer error, though EstoyProcesando and the save
                // button keep their locked state.
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Save button. Checks run in a fixed order, each with its own alert and early return: TOM
        /// present, date not earlier than the last processed document, client active, total not
        /// zero, tank percentages when that section is shown, printer chosen. Only then is the
        /// double-submit guard taken.
        /// </summary>
        protected async void BTNGUARDAFACT(object sender, EventArgs e)
        {
            if (NoTOM.Text == null)
            {
                await DisplayAlert("Alert", "Consecutivo invalido, la factura no se puede generar.", "OK");
                return;
            }
            else
            {
                // A non-empty result from this query means an existing header is dated after now.
                // That blocks saving and records an entry in the synchronization log.
                var valida = await App.Database.DevuelveEncabezadoFechaValida();
                var contador = valida.Count();

                if (contador != 0)
                {
                    await DisplayAlert("Alert", "Fecha de documento es anterior al último documento procesado.", "OK");

                    var Bitacora = new Cls_Bitacora_Sincronizacion
                    {
                        Fecha = DateTime.Now,
                        UsuarioIntGrado = App.UsuarioActualApp.IDUSUARIOINTEGRADO,
                        IdRutaIntegrado = App.UsuarioActualApp.RUTA,
                        IdDispositivo = App.UsuarioActualApp.IDDispositivo,
                        Tipo = "Fecha ultima factura invalida"
                    };

                    // Not awaited; the alert has already been shown and the method returns right
                    // after.
                    DB_SQL.Escribe_Bitacora(Bitacora);

                    return;
                }
            }

            if (ClienteFactura.ACTIVO == false)
            {
                await DisplayAlert("Cliente Inactivo", ClienteFactura.ComentarioCXC, "OK");
                return;
            }
            // Parses the "n2" label from CargaDetalleFactura. Example: "0.00" blocks the save with
            // the detail alert.
            if (decimal.Parse(total.Text) == 0)
            {
                await DisplayAlert("Alert", "Debe ingresar el detalle de la factura.", "OK");
                return; ;
            }

            if (Porcentajes.IsVisible == true)
            {
                // int.TryParse rejects empty, null or decimal text such as "45.5", so both
                // percentages must be whole numbers.
                if (!int.TryParse(PInicial.Text, out _))
                {
                    await DisplayAlert("Alert", "Debe ingresar el porcentaje inicial del tanque.", "OK");
                    return;
                }
                else if (!int.TryParse(PFinal.Text, out _))
                {
                    await DisplayAlert("Alert", "Debe ingresar el porcentaje final del tanque.", "OK");
                    return;
                }
            }
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                await DisplayAlert("error", "No ha seleccionado la impresora", "OK");
                return;
            }
            //*--------- doble clic
            if (EstoyProcesando == true)
            {
                return;
            }
            else
            {
                this.IsEnabled = false;
                EstoyProcesando = true;
                factGenerar.IsEnabled = false;
            }

            var EncabezadoTotal = new Cls_ENCABEZADO_FACTURA();
            if (FormaPago.Text == "Credito")
            {
                // Neither call is awaited. ActualizarContadores here starts as soon as
                // GuardarFacturacredito reaches its first await, and GuardarFacturacredito calls
                // it again after saving the header.
                GuardarFacturacredito();
                ActualizarContadores();
            }
            else
            {
                // The cash path only fills the total on a blank header and passes it to the
                // payment modal. HandleModalPoppingFormaPago decides whether to save.
                EncabezadoTotal.TOTAL = (double)CargaDetalleFactura();
                Xamarin.Forms.Application.Current.ModalPopping += HandleModalPoppingFormaPago;
                _myModalPageFormaPago = new Frm_FORMA_DE_PAGO(EncabezadoTotal);
                await Navigation.PushModalAsync(_myModalPageFormaPago);
            }
        }
        /// <summary>
        /// Runs for any modal closing but acts only for the payment modal. The sum of cash, cheque
        /// and transfer decides the outcome. Example: 5000 + 0 + 0 saves the invoice with that
        /// payment; 0 + 0 + 0 is treated as cancelled and releases the guard so the user can try
        /// again.
        /// </summary>
        void HandleModalPoppingFormaPago(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageFormaPago)
            {
                var daEfectivo = _myModalPageFormaPago.Data.EFECTIVO;
                var daCheque = _myModalPageFormaPago.Data.CHEQUEMONTO;
                var daTransfe = _myModalPageFormaPago.Data.TRANSFERENCIAMONTO;
                var mixto = (daEfectivo + daCheque + daTransfe);
                if (mixto != 0)
                {
                    // Not awaited; the handler clears its reference and unsubscribes right after
                    // starting the save.
                    GuardarFacturaCompleta(_myModalPageFormaPago.Data);
                }
                else
                {
                    this.IsEnabled = true;
                    factGenerar.IsEnabled = true;
                    EstoyProcesando = false;
                }
                _myModalPageFormaPago = null;
                Xamarin.Forms.Application.Current.ModalPopping -= HandleModalPoppingFormaPago;
            }
        }
        /// <summary>
        /// The Z variants take the price list from PrecioCilza instead of the client's ID_PRECIO
        /// and look up a "z" code. The line still stores the regular product code and name, and its
        /// nominal discount ends at 0 because the second assignment overwrites the fixed discount.
        /// </summary>
        private async void Q25Z(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "25LibPrez"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q25";
            busqDetAtm.CODIGOPRODUCTO = "25libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);
        }
        private async void Q25RZ(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;
            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "25LibRosz"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q25R";
            busqDetAtm.CODIGOPRODUCTO = "25libRos";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);
        }

        /// <summary>
        /// Chooses the price list ID for the Z products by the client's IDENTIFICACION: two
        /// specific values map to "2" and "3", and every other client gets "1".
        /// </summary>
        private string PrecioCilza(Cls_CLIENTES ClienteActual)
        {
            string Precio = "1";

            if (ClienteActual.IDENTIFICACION == "3101354271")
            {
                Precio = "2";
            }

            if (ClienteActual.IDENTIFICACION == "3102007223")
            {
                Precio = "3";
            }

            return Precio;
        }
        private async void Q100Z(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "100LibRoz"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q100R";
            busqDetAtm.CODIGOPRODUCTO = "100libRo";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);

        }
        /// <summary>
        /// Saves a credit invoice without a payment record. It differs from GuardarFacturaCompleta
        /// in three ways: LORDATRO_COMPANIA is taken from the route without the fallback to the
        /// user's company, the print popup receives the tramite flag, and the documents chosen
        /// there are printed with the credit format.
        /// </summary>
        private async void GuardarFacturacredito()
        {
            Cls_ENCABEZADO_FACTURA Detalle = new Cls_ENCABEZADO_FACTURA();
            var usuario = await App.Database.Get_USUARIO_SQLITE_Async();
            var varRUTA = usuario[0].RUTA;
            var varID_Dispositivo = usuario[0].IDDispositivo;
            var VarID_UsuarioIntegrado = usuario[0].IDUSUARIOINTEGRADO;
            var varCompania = usuario[0].Compania;
            var varImpresora = usuario[0].IMPRESORA;

            Detalle.TipoFactura = int.Parse(TxTipoFactura.Text);
            Detalle.Compania = varCompania;

            Detalle.PROCESADO = false;
            Detalle.FECHA = App.Database.GetAdjustedDateTime();
            Detalle.ORDENCOMPRA = TxtNumOrden.Text;
            Detalle.OcEspecial = TxtfacturaEspecial.Text;
            Detalle.PERSONAORDENO = "";
            Detalle.IDCLIENTEINTEGRADO = txtcodigo.Text;
            Detalle.CLIENTE = txtNOMBRE.Text;
            Detalle.IDRUTAINTEGRADO = varRUTA;
            var datosRuta = await App.Database.GetRutaxID(varRUTA);
            // Unlike the cash path, a route value of 0 is stored as is.
            Detalle.LORDATRO_COMPANIA = (datosRuta[0].LORDATRO_COMPANIA);
            Detalle.TOTAL = (double)CargaDetalleFactura();
            Detalle.FORMAPAGO = FormaPago.Text;
            Detalle.DIAS = double.Parse(Plazo.Text);
            Detalle.NOMBRECOMERCIAL = txtNombreComercial.Text;
            Detalle.TOM = NoTOM.Text;
            Detalle.observaciones = "";
            Detalle.IMPUESTO = 0.0000;
            Detalle.DESCUENTO = Double.Parse(txtDescuento.Text);
            Detalle.IDDISPOSITIVO = varID_Dispositivo;
            Detalle.IDUSUARIOINTEGRADO = VarID_UsuarioIntegrado;
            Detalle.ReImprimirFactOriginal = 1;
            Detalle.ReImprimirFactCopia = 2;
            if (TxtInicialA.Text == null)
            {
                Detalle.InicialA = 0;
            }
            else
            {
                Detalle.InicialA = Double.Parse(TxtInicialA.Text);
            }
            if (TxtInicialB.Text == null)
            {
                Detalle.InicialB = 0;
            }
            else
            {
                Detalle.InicialB = Double.Parse(TxtInicialB.Text);
            }
            if (TxtFinalA.Text == null)
            {
                Detalle.FinalA = 0;
            }
            else
            {
                Detalle.FinalA = Double.Parse(TxtFinalA.Text);
            }
            if (TxtFinalB.Text == null)
            {
                Detalle.FinalB = 0;
            }
            else
            {
                Detalle.FinalB = Double.Parse(TxtFinalB.Text);
            }
            if (PInicial.Text == null)
            {
                Detalle.PorcentajeInicial = 0;
            }
            else
            {
                Detalle.PorcentajeInicial = int.Parse(PInicial.Text);
            }
            if (PFinal.Text == null)
            {
                Detalle.PorcentajeFinal = 0;
            }
            else
            {
                Detalle.PorcentajeFinal = int.Parse(PFinal.Text);
            }

            string varmigoresultado;
            if (ClienteFactura.REQUIERE_ORDEN_COMPRA == true)
            {
                varmigoresultado = "SI";
            }
            else
            {
                varmigoresultado = "NO";
            }

            string varTramiteResultado;

            if (ClienteFactura.TRAMITA_EN_CAJA == false)
            {
                varTramiteResultado = "NO";
                Detalle.ImprimeTramite = "NO";
            }
            else
            {
                varTramiteResultado = "SI";
                Detalle.ImprimeTramite = "SI";
            }

            var cedulaCliente = ClienteFactura.IDENTIFICACION;
            Detalle.CedulaCliente = cedulaCliente;

            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(30)
                    });

                }

                string varGPS;
                if (location == null)
                {
                    varGPS = "no GPS"; ;
                    Detalle.GPS = varGPS;
                }
                else
                {
                    // As in the cash path, the {0} placeholder prints the integer zero.
                    varGPS = $"LAT: {location.Latitude}|LONGI: {location.Longitude}|g: {0}";
                    Detalle.GPS = varGPS;
                }
            }
            catch (Exception ex)
            {
            }

            // The header is saved before the lines so each line can receive Detalle.ID.
            await App.Database.SaveENCABEZADOAsync(Detalle);
            ActualizarContadores();

            foreach (Cls_DETALLE_FACTURA DetalleFactura in ItemsDetalles)
            {
                DetalleFactura.IDFACTURA = Detalle.ID;
                await App.Database.SaveDetalleFacturaAsync(DetalleFactura);
            }
            await DisplayAlert("Exito", "La factura se genero correctamente", "OK");

            if (varImpresora != null)
            {
                // The popup is given "SI" or "NO" from TRAMITA_EN_CAJA and returns the flags that
                // choose which documents to print.
                var MODALRESULTADOCREDITOCONTADO = await this.Navigation.ShowPopupAsync(new Frm_Popup_Impresiones(varTramiteResultado));
                var ResultadoImpresiones = (ClsCantidadImpresiones)MODALRESULTADOCREDITOCONTADO;

                if (ResultadoImpresiones.Original == true)
                {
                    await DisplayAlert("Exito", "Imprimir Factura", "OK");
                    ClsImpresion.ImprimeTOMCredito(Detalle, "ORIGINAL", mensajeError);
                }
                if (ResultadoImpresiones.Copia == true)
                {
                    await DisplayAlert("Exito", "Imprimir Copia de Factura", "OK");
                    ClsImpresion.ImprimeTOMCredito(Detalle, "COPIA", mensajeError);
                }
                if (ResultadoImpresiones.CopiaDos == true)
                {
                    await DisplayAlert("Exito", "Imprimir Copia de Factura", "OK");
                    ClsImpresion.ImprimeTOMCredito(Detalle, "COPIA", mensajeError);
                }
                if (ResultadoImpresiones.Tramite == true)
                {
                    await DisplayAlert("Exito", "Imprimir Tramite de Factura", "OK");
                    ClsImpresion.ImprimeTramite(Detalle, mensajeError);
                }

                if (varmigoresultado == "SI")
                {
                    var MODALRESULTADOMIGO = await Navigation.ShowPopupAsync(new frmSolicitaMIGO());
                    Detalle.MIGO = (string)MODALRESULTADOMIGO;
                    await App.Database.SaveENCABEZADOAsync(Detalle);
                    await DisplayAlert("Exito", "El # Migo se guardo correctamente", "OK");
                }
                
                // Escribe en SQL al guardar
                cargando.IsVisible = true;
                // Upload happens only on the printer branch. The toast on failure does not stop
                // the return to the shell.
                bool ResultEnvio = await Clases.DB_SQL.Escribe_Encabezado_Factura_SQL(mensaje);
                if (ResultEnvio == false)
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                }

                Xamarin.Forms.Application.Current.MainPage = new AppShell();
            }
            else
            {
                await DisplayAlert("error", "No ha seleccionado la impresora", "OK");
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Adds a liters line at the client's price with the full fixed discount.
        /// CalculaContadorFinal sums "LTS" lines into the granel final counter.
        /// </summary>
        private async void Ltrs(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "Ldegas"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "LTS";
            busqDetAtm.CODIGOPRODUCTO = "Ldegas";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            NavegarDetalleFactura(busqDetAtm);
        }
        /// <summary>
        /// Same as the liters button but for the kilogram product, which the granel counter does
        /// not include.
        /// </summary>
        private async void BtnKg(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "Kdegas"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "KG";
            busqDetAtm.CODIGOPRODUCTO = "Kdegas";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            NavegarDetalleFactura(busqDetAtm);
        }
        /// <summary>
        /// Runs whenever the text of mensajeError changes and shows a print error toast while that
        /// text is not null. Any exception here is swallowed.
        /// </summary>
        private async void ErrorImprimir(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (mensajeError.Text != null)
                {
                    await this.DisplayToastAsync("Error al imprimir verificar si la impresora es válida.", 10000);
                    return;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds a liters line from the meter readings: final minus initial, converted by the
        /// client's TipoPiesCubicos, FConv and FCorr, rounded to a whole number away from zero.
        /// Example: readings 1000 and 1353.1 with type 2 and both factors 1 give 353.1/35.31 = 10,
        /// so CANTIDAD shows "10.00". Type 1 multiplies the difference by 100 before dividing by
        /// 35.31, and type 3 applies only the two factors.
        /// </summary>
        private async void LtrsCC(object sender, EventArgs e)
        {
            // Only null readings are caught here; any other text must parse as a number below.
            if (TxtInicialA.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Inicial.", "OK");
                return;
            }
            if (TxtFinalA.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Final.", "OK");
                return;
            }
            int varTipoPiesCubicos = ClienteFactura.TipoPiesCubicos;
            double varFConv = ClienteFactura.FConv;
            double varFCorr = ClienteFactura.FCorr;
            double laCantidad = double.Parse(TxtFinalA.Text) - double.Parse(TxtInicialA.Text);

            if (varTipoPiesCubicos == 1)
            {
                var Valor = (laCantidad * 100) / 35.31 * varFConv * varFCorr;

                // The cast keeps the whole-number result, so the "n2" text always ends in .00.
                // Example: 10.5 becomes 11.
                int rounded = (int)Math.Round(Valor, MidpointRounding.AwayFromZero);
                Console.WriteLine("Original Value = {0}", Valor);
                Console.WriteLine("Rounded Value = {0}", rounded);


                CANTIDAD.Text = rounded.ToString("n2"); ;
                TxtTipoConversion.Text = $"Conversión: Ft³x100.";
                TxtTipoConversion.IsVisible = true;
            }
            if (varTipoPiesCubicos == 2)
            {
                var Valor = (laCantidad / 35.31) * varFConv * varFCorr;

                int rounded = (int)Math.Round(Valor, MidpointRounding.AwayFromZero);
                Console.WriteLine("Original Value = {0}", Valor);
                Console.WriteLine("Rounded Value = {0}", rounded);

                CANTIDAD.Text = rounded.ToString("n2"); ;
                TxtTipoConversion.Text = $"Conversión: Ft³.";
                TxtTipoConversion.IsVisible = true;
            }
            if (varTipoPiesCubicos == 3)
            {
                TxtTipoConversion.Text = $"Conversión: M³";
                TxtTipoConversion.IsVisible = true;
                var Valor = (laCantidad) * varFConv * varFCorr;

                int rounded = (int)Math.Round(Valor, MidpointRounding.AwayFromZero);
                Console.WriteLine("Original Value = {0}", Valor);
                Console.WriteLine("Rounded Value = {0}", rounded);

                CANTIDAD.Text = rounded.ToString("n2"); ;
            }
            // Type 0 stops with an alert. Any other value outside 1 to 3 skips every conversion
            // and goes on with whatever CANTIDAD already holds.
            if (varTipoPiesCubicos == 0)
            {
                await DisplayAlert("Alert", "Al cliente no se le asignó el TIPO.", "OK");
                return;
            }

            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "Ldegas"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "LTS";
            busqDetAtm.CODIGOPRODUCTO = "Ldegas";
            // The quantity is read back from the formatted CANTIDAD text and preset on the line,
            // so the product modal opens with it filled in.
            busqDetAtm.CANTIDAD = decimal.Parse(CANTIDAD.Text);
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            NavegarDetalleFactura(busqDetAtm);
        }
        /// <summary>
        /// Like LtrsCC but accepts only cubic-meter clients (type 3). Any other type, including 0,
        /// gets the same alert and no line. Example: readings 200 and 212.4 with FConv 2 and FCorr
        /// 1 give 24.8, rounded to 25.
        /// </summary>
        private async void M3CC(object sender, EventArgs e)
        {
            if (TxtInicialA.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Inicial.", "OK");
                return;
            }
            if (TxtFinalA.Text == null)
            {
                await DisplayAlert("Alert", "Debe ingresar Lectura Final.", "OK");
                return;
            }
            int varTipoPiesCubicos = ClienteFactura.TipoPiesCubicos;
            double varFConv = ClienteFactura.FConv;
            double varFCorr = ClienteFactura.FCorr;
            double laCantidad = double.Parse(TxtFinalA.Text) - double.Parse(TxtInicialA.Text);
            if (varTipoPiesCubicos != 3)
            {
                await DisplayAlert("Alert", "Al cliente no se le asignó el TIPO.", "OK");
                return;
            }
            TxtTipoConversion.Text = $"Conversión: M³";
            TxtTipoConversion.IsVisible = true;
            var Valor = (laCantidad) * varFConv * varFCorr;

            int rounded = (int)Math.Round(Valor, MidpointRounding.AwayFromZero);
            Console.WriteLine("Original Value = {0}", Valor);
            Console.WriteLine("Rounded Value = {0}", rounded);

            CANTIDAD.Text = rounded.ToString("n2");


            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "Ldegas"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "LTS";
            busqDetAtm.CODIGOPRODUCTO = "Ldegas";
            busqDetAtm.CANTIDAD = decimal.Parse(CANTIDAD.Text);
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            NavegarDetalleFactura(busqDetAtm);
        }
        /// <summary>
        /// Saves the final counters for the current client code. A null final reading is first set
        /// to "0.00", so 0 is saved and the control shows that value.
        /// </summary>
        public async void ActualizarContadores()
        {
            if (TxtFinalA.Text == null)
            {
                TxtFinalA.Text = 0.ToString("n2");
            }
            if (TxtFinalB.Text == null)
            {
                TxtFinalB.Text = 0.ToString("n2");
            }
            // float.Parse reads the "n2" text in the current culture, so values such as "1,750.00"
            // with group separators parse as well.
            await App.Database.ActualizarContadoresAsync(
                float.Parse(TxtFinalA.Text),
                float.Parse(TxtFinalB.Text),
                txtcodigo.Text
            );
        }

        /// <summary>
        /// Installation charge: price list from PrecioCilza, looked-up code also stored as the
        /// product code, and nominal discount forced to 0.
        /// </summary>
        private async void BtnInsCilindro(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "25InsRosz"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Instalación Cilindro";
            busqDetAtm.CODIGOPRODUCTO = "25InsRosz";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);
        }

        /// <summary>
        /// Thread charge, with the same price list choice and zero discount as the installation
        /// line.
        /// </summary>
        private async void BtnCobroRosca(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "CobroRosz"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Cobro Rosca";
            busqDetAtm.CODIGOPRODUCTO = "CobroRosz";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);
        }
        /// <summary>
        /// Z variant for Q35: price list from PrecioCilza, "z" lookup code, regular code and name
        /// stored on the line, and zero discount.
        /// </summary>
        private async void Q35Z(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "35LibPrez"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q35";
            busqDetAtm.CODIGOPRODUCTO = "35libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);
        }
        private async void Q45Z(object sender, EventArgs e)
        {
            var ClienteIdPrecio = ClienteFactura.ID_PRECIO;
            ClienteIdPrecio = PrecioCilza(ClienteFactura);
            double VarDescuentoFijo = (double)ClienteFactura.DESCUENTO_FIJO;

            var precio = await App.Database.DevuelvePrecioValido(ClienteIdPrecio, "45LibPrez"); // el resultado es de algo dentro de una lista :(               
            Cls_DETALLE_FACTURA busqDetAtm = new Cls_DETALLE_FACTURA();
            busqDetAtm.NOMBREPRODUCTO = "Q45";
            busqDetAtm.CODIGOPRODUCTO = "45libPre";
            busqDetAtm.PRECIOVENTA = precio[0].MONTO;
            busqDetAtm.PRECIOVIEJO = precio[0].MONTO_VIEJO;
            busqDetAtm.PermiteAnterior = ClienteFactura.PermiteAnterior;
            busqDetAtm.DESCUENTONOMINAL = VarDescuentoFijo;
            busqDetAtm.DESCUENTONOMINAL = 0;
            NavegarDetalleFactura(busqDetAtm);
        }

        /// <summary>
        /// Returns the device's local time zone through TimeZoneInfo.Local.
        /// </summary>
        public static class TimeZoneHelper
        {
            public static TimeZoneInfo GetDeviceTimeZone()
            {
                return TimeZoneInfo.Local;
            }
        }
    }
}
