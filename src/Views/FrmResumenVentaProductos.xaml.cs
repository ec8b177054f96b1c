/*
 * Builds a sales summary for a chosen date and company, either for one route or for a whole day.
 * It reads invoice headers, their detail lines and payment rows, plus expense and direct-discharge
 * records, from App.Database and sums them in memory. Each summary handler first turns the
 * selected company name into a code. In route mode it also reads the selected route, and if either
 * picker has no selection it shows an alert and stops before any query runs. The totals are
 * written as text into LblResultado and LblResultadoDescargaDirecta; the two mode buttons clear
 * these labels and swap which controls are visible. The print handlers repeat the same selection
 * steps and pass the date, company code, route and the mensajeError control to ClsImpresion, and
 * ErrorImprimir shows a toast when mensajeError.Text is non-null.
 */
using System;
using System.Collections.Generic;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmResumenVentaProductos : ContentPage
    {
        /// <summary>
        /// Only loads the controls declared in XAML; the route list, default company and date are
        /// filled in OnAppearing, not here.
        /// </summary>
        public FrmResumenVentaProductos()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page is shown, so the route list is reloaded and the company and date
        /// are reset on every return to this page, discarding earlier choices. Because this is an
        /// async void override, base.OnAppearing runs only after the route query has finished.
        /// </summary>
        protected override async void OnAppearing()
        {
            // The route picker gets its items from the database but no default selection, so the
            // handlers must still check for an empty route selection.
            ComboRutas.ItemsSource = await App.Database.GetRUTASAsync();
            // Index 0 preselects the first company entry declared in XAML, so a company is already
            // chosen when the page opens.
            ComboCompania.SelectedIndex = 0;
            dateFecha.Date = App.Database.GetAdjustedDateTime();
            base.OnAppearing();
        }

     
        /// <summary>
        /// Route summary for the chosen date, company and route: quantity totals per product code,
        /// payment totals, and direct-discharge litres and kilos. The steps run in a fixed order:
        /// company, route, invoice headers, then the details and payments of each header, expenses,
        /// the label text, and last the direct-discharge query.
        /// </summary>
        private async void btnResumenVentas(object sender, EventArgs e)
        {
            String Compania = "";
            DateTime fecha = dateFecha.Date; ;

            string NombreCompania;
           
                // Items[SelectedIndex] throws when nothing is selected (index -1), and the catch
                // turns that into an alert and an early return. A name that matches none of the
                // three literals leaves Compania as the empty string, and the queries still run
                // with that value.
                try
                {
                    NombreCompania = ComboCompania.Items[ComboCompania.SelectedIndex];
                    // Names are matched exactly and case-sensitively; for example, the second
                    // literal yields "02". NombreCompania is kept for the first line of the result
                    // text.
                    if (NombreCompania == "PRIVETIX")
                    {
                        Compania = "01";
                    }
                    if (NombreCompania == "GARDATRA")
                    {
                        Compania = "02";
                    }


                    if (NombreCompania == "SUPER GAS")
                    {
                        Compania = "06";
                    }
                }
                catch
                {
                    await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                    return;
                }

           

            List<Cls_ENCABEZADO_FACTURA> lstEncabezadoFactura = new List<Cls_ENCABEZADO_FACTURA>();
            String IDRUTA = "";
            try
            {
                // The route is the picker's display text for the selected item, filled from
                // GetRUTASAsync in OnAppearing; with no selection the indexer throws and the route
                // alert is shown.
                IDRUTA = ComboRutas.Items[ComboRutas.SelectedIndex];
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Ruta", "OK");
                return;
            }
               
            // Every total below is built only from the headers returned here for this date,
            // company code and route; an empty list leaves all totals at zero.
            lstEncabezadoFactura = await App.Database.DevuelveUltimoSinEliminadoXRuta(fecha, Compania, IDRUTA);



            // One running total per product code recognised in the detail loop; each one is the
            // sum of CANTIDAD over all matching detail lines of all headers.
            decimal T10libRos = 0;
            decimal T20libPre = 0;
            decimal T25libPre = 0;
            decimal T25libRos = 0;
            decimal T30libPre = 0;
            decimal T35libPre = 0;
            decimal T40libPre = 0;
            decimal T45libPre = 0;
            decimal T50libPre = 0;
            decimal T60libRos = 0;
            decimal T100libRo = 0;
            decimal TLitros = 0;
            decimal TKilos = 0;
            decimal TCobroRosz = 0;
            decimal T25InsRosz = 0;
            decimal TotalEfectivo = 0;
            decimal TotalTrasnferencia = 0;
            decimal TotalPendiente = 0;
            decimal TotalCheque = 0;


            // Each header needs two more awaited queries, run one after the other (details, then
            // payments), so N headers cost 2N database calls.
            foreach (Cls_ENCABEZADO_FACTURA Item in lstEncabezadoFactura)
            {

                List<Cls_DETALLE_FACTURA> lstDetalleFactura = await App.Database.GetDetalleFactura(Item.ID);
                // A null detail list counts as an invoice with no lines; the header still adds its
                // payments below.
                if (lstDetalleFactura != null)
                {
                    foreach (Cls_DETALLE_FACTURA Item2 in lstDetalleFactura)
                    {
                        // Codes are compared exactly, and a line whose code matches none of these
                        // literals adds to no total. For example, "25libPre" lines with CANTIDAD 3
                        // and 2 on two invoices give T25libPre = 5, shown as 5.00.
                        if (Item2.CODIGOPRODUCTO == "10libRos")
                        {
                            T10libRos = T10libRos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "20libPre")
                        {
                            T20libPre = T20libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "25libPre")
                        {
                            T25libPre = T25libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "25libRos")
                        {
                            T25libRos = T25libRos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "30libPre")
                        {
                            T30libPre = T30libPre + Item2.CANTIDAD;
                        }

                        if (Item2.CODIGOPRODUCTO == "35libPre")
                        {
                            T35libPre = T35libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "40libPre")
                        {
                            T40libPre = T40libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "45libPre")
                        {
                            T45libPre = T45libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "50libPre")
                        {
                            T50libPre = T50libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "60libRos")
                        {
                            T60libRos = T60libRos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "100libRo")
                        {
                            T100libRo = T100libRo + Item2.CANTIDAD;
                        }
                        // These two codes feed the Litros and Kilos lines of the output rather
                        // than a cylinder line.
                        if (Item2.CODIGOPRODUCTO == "Ldegas")
                        {
                            TLitros = TLitros + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "Kdegas")
                        {
                            TKilos = TKilos + Item2.CANTIDAD;
                        }
                        // The last two codes feed the Cobro Roscas and Instalacion cilindro lines
                        // of the output.
                        if (Item2.CODIGOPRODUCTO == "CobroRosz")
                        {
                            TCobroRosz = TCobroRosz + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "25InsRosz")
                        {
                            T25InsRosz = T25InsRosz + Item2.CANTIDAD;
                        }




                    }


                }


                List<Cls_FORMA_PAGO> lstFormaPagoFactura = await App.Database.GetFORMA_PAGOFACTURAAsync(Item.ID);
                if (lstFormaPagoFactura != null)
                {
                    foreach (Cls_FORMA_PAGO Item2 in lstFormaPagoFactura)
                    {
                        // A single payment row can carry cash, transfer and cheque amounts
                        // together, so cash and cheque are added for every row whatever the
                        // transfer reference is.
                        TotalEfectivo = TotalEfectivo + Item2.EFECTIVO;

                        // A transfer whose reference is exactly "Pendiente" counts as pending
                        // instead of received. For example, rows with a transfer of 100 referenced
                        // "Pendiente" and a transfer of 250 with any other reference give
                        // Pendientes 100.00 and Transferencia 250.00.
                        if (Item2.TRANSFERENCIAREFERENCIA == "Pendiente")
                        {
                            TotalPendiente = TotalPendiente + Item2.TRANSFERENCIAMONTO;
                        }
                        else
                        {
                            TotalTrasnferencia = TotalTrasnferencia + Item2.TRANSFERENCIAMONTO;
                        }


                        TotalCheque = TotalCheque + Item2.CHEQUEMONTO;
                    }
                }

            }

            List<Cls_GASTOS> lstGastos = new List<Cls_GASTOS>();
            // Expense entries are fetched by date and company only, with no route filter.
            lstGastos = await App.Database.DevuelveUltimoGasto(fecha, Compania);
            decimal depostos = 0, gastos = 0;
            decimal totalGastos = 0;
            decimal monto;

            foreach (Cls_GASTOS Item in lstGastos)
            {
                monto = Item.monto;
                totalGastos = totalGastos + monto;
                // In this handler a non-zero Codigo is counted in depostos and a zero Codigo in
                // gastos; btnVentasDia uses the opposite split.
                if (Item.Codigo != 0)
                {
                    monto = Item.monto;
                    depostos = depostos + monto;
                }
                else
                {
                    monto = Item.monto;
                    gastos = gastos + monto;
                }

            }


            gastos.ToString("n2");
            depostos.ToString("n2");
            // Cleared first so that each press replaces the previous summary instead of adding to
            // it.
            LblResultado.Text = "";
            LblResultado.Text = LblResultado.Text + "Compañia: " + NombreCompania + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Ruta: " + IDRUTA + System.Environment.NewLine;
            // "n2" prints two decimals with the current culture's group and decimal separators;
            // for example, 1234.5 becomes 1,234.50 under an en-US culture.
            LblResultado.Text = LblResultado.Text + "10 Ros: " + T10libRos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "20 Pre: " + T20libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "25 Pre: " + T25libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "25 Ros: " + T25libRos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "30 Pre: " + T30libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "35 Pre: " + T35libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "40 Pre: " + T40libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "45 Pre: " + T45libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "50 Pre: " + T50libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "60 Ros: " + T60libRos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "100 Ros: " + T100libRo.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Litros: " + TLitros.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Kilos: " + TKilos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Cobro Roscas: " + TCobroRosz.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Instalacion cilindro: " + T25InsRosz.ToString("n2") + System.Environment.NewLine;
            // A line holding one space separates the product quantities from the payment totals.
            LblResultado.Text = LblResultado.Text + " " + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Efectivo: " + TotalEfectivo.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Transferencia: " + TotalTrasnferencia.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Cheque: " + TotalCheque.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Pendientes: " + TotalPendiente.ToString("n2") + System.Environment.NewLine;


            // Descarga directa

            decimal TLitrosDescargaDirecta = 0;
            decimal TKilosDescargaDirecta = 0;

            List<Cls_Descarga_Directa> lstEncabezadoFacturaDescargaDirecta = new List<Cls_Descarga_Directa>();
            // Direct-discharge records are queried with the fixed company code "08" and the
            // selected date and route, so the same records are reported whichever company was
            // picked.
            lstEncabezadoFacturaDescargaDirecta = await App.Database.DevuelveUltimoSinEliminadoDescargaDirectaXRuta(fecha, "08", IDRUTA);
            foreach (Cls_Descarga_Directa Item in lstEncabezadoFacturaDescargaDirecta)
            {

                List<Cls_DETALLE_DESCARGA_DIRECTA> lstDetalleFactura = await App.Database.GetDetalleDescargaDirecta(Item.ID);
                if (lstDetalleFactura != null)
                {
                    foreach (Cls_DETALLE_DESCARGA_DIRECTA Item2 in lstDetalleFactura)
                    {
                        // For direct discharges only the litre and kilo codes are totalled; any
                        // other code is ignored.
                        if (Item2.CODIGOPRODUCTO == "Ldegas")
                        {
                            TLitrosDescargaDirecta = TLitrosDescargaDirecta + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "Kdegas")
                        {
                            TKilosDescargaDirecta = TKilosDescargaDirecta + Item2.CANTIDAD;
                        }
                    }


                }

            }
            // Assigned rather than appended, so this label is replaced on every press.
            LblResultadoDescargaDirecta.Text = "Descarga Directa:" + System.Environment.NewLine;
            LblResultadoDescargaDirecta.Text = LblResultadoDescargaDirecta.Text + "Litros: " + TLitrosDescargaDirecta.ToString("n2") + System.Environment.NewLine;
            LblResultadoDescargaDirecta.Text = LblResultadoDescargaDirecta.Text + "Kilos: " + TKilosDescargaDirecta.ToString("n2") + System.Environment.NewLine;
        }

        /// <summary>
        /// Checks the company and route selection the same way as the route summary, then passes
        /// them with the date to the route print routine. mensajeError goes along as the control
        /// whose text ErrorImprimir checks.
        /// </summary>
        private async void BtnImprimeVentas(object sender, EventArgs e)
        {

            String Compania = "";
            DateTime fecha = dateFecha.Date; ;
            string NombreCompania;
            try
            {
                NombreCompania = ComboCompania.Items[ComboCompania.SelectedIndex];
                if (NombreCompania == "PRIVETIX")
                {
                    Compania = "01";
                }
                if (NombreCompania == "GARDATRA")
                {
                    Compania = "02";
                }
                if (NombreCompania == "SUPER GAS")
                {
                    Compania = "06";
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }
            String IDRUTA = "";
            try
            {
                IDRUTA = ComboRutas.Items[ComboRutas.SelectedIndex];
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Ruta", "OK");
                return;
            }
            // The call is not awaited. If the company name matched no literal, an empty company
            // code is passed.
            LordaTro.Services.ClsImpresion.ImprimeVentasXRuta(fecha, Compania, IDRUTA, mensajeError);
        }

        /// <summary>
        /// Day summary for the chosen company across all routes. It gives the same product and
        /// payment totals as the route summary, plus invoice totals split by payment form,
        /// expenses, deposits and the cash to hand over. The route picker is never read here.
        /// </summary>
        private async void btnVentasDia(object sender, EventArgs e)
        {
            String Compania = "";
            DateTime fecha = dateFecha.Date; ;
            string NombreCompania;
            try
            {
                NombreCompania = ComboCompania.Items[ComboCompania.SelectedIndex];
                if (NombreCompania == "PRIVETIX")
                {
                    Compania = "01";
                }
                if (NombreCompania == "GARDATRA")
                {
                    Compania = "02";
                }
                if (NombreCompania == "SUPER GAS")
                {
                    Compania = "06";
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }
            List<Cls_ENCABEZADO_FACTURA> lstEncabezadoFactura = new List<Cls_ENCABEZADO_FACTURA>();
            // Headers are fetched by date and company only, so invoices from every route are
            // included.
            lstEncabezadoFactura = await App.Database.DevuelveUltimoEncabezadoSinEliminar(fecha, Compania);
            decimal T10libRos = 0;
            decimal T20libPre = 0;
            decimal T25libPre = 0;
            decimal T25libRos = 0;
            decimal T30libPre = 0;
            decimal T35libPre = 0;
            decimal T40libPre = 0;
            decimal T45libPre = 0;
            decimal T50libPre = 0;
            decimal T60libRos = 0;
            decimal T100libRo = 0;
            decimal TLitros = 0;
            decimal TKilos = 0;
            decimal TCobroRosz = 0;
            decimal T25InsRosz = 0;
            decimal TotalEfectivo = 0;
            decimal TotalTrasnferencia = 0;
            decimal TotalPendiente = 0;
            decimal TotalCheque = 0;

            //totales ventas
            decimal GesubtotalFact = 0;
            decimal Gecredito = 0;
            decimal Gecontado = 0;
            foreach (Cls_ENCABEZADO_FACTURA Item in lstEncabezadoFactura)
            {
                // The TOTAL of every header goes into the grand total, but only FORMAPAGO values
                // that are exactly "Credito" or "Contado" also feed the split. So GesubtotalFact
                // can exceed Gecredito + Gecontado: totals of 100 Contado, 50 Credito and 20 with
                // another value give Total 170, Contado 100 and Crédito 50.
                GesubtotalFact = GesubtotalFact + (decimal)Item.TOTAL;

                if (Item.FORMAPAGO == "Credito")
                {
                    Gecredito = Gecredito + (decimal)Item.TOTAL;

                }
                if (Item.FORMAPAGO == "Contado")
                {
                    Gecontado = Gecontado + (decimal)Item.TOTAL;
                }


                // Detail and payment totalling here is the same as in btnResumenVentas, so a
                // change to product codes or to the "Pendiente" rule has to be made in both
                // handlers to keep their figures in line.
                List<Cls_DETALLE_FACTURA> lstDetalleFactura = await App.Database.GetDetalleFactura(Item.ID);
                if (lstDetalleFactura != null)
                {
                    foreach (Cls_DETALLE_FACTURA Item2 in lstDetalleFactura)
                    {
                        if (Item2.CODIGOPRODUCTO == "10libRos")
                        {
                            T10libRos = T10libRos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "20libPre")
                        {
                            T20libPre = T20libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "25libPre")
                        {
                            T25libPre = T25libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "25libRos")
                        {
                            T25libRos = T25libRos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "30libPre")
                        {
                            T30libPre = T30libPre + Item2.CANTIDAD;
                        }

                        if (Item2.CODIGOPRODUCTO == "35libPre")
                        {
                            T35libPre = T35libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "40libPre")
                        {
                            T40libPre = T40libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "45libPre")
                        {
                            T45libPre = T45libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "50libPre")
                        {
                            T50libPre = T50libPre + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "60libRos")
                        {
                            T60libRos = T60libRos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "100libRo")
                        {
                            T100libRo = T100libRo + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "Ldegas")
                        {
                            TLitros = TLitros + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "Kdegas")
                        {
                            TKilos = TKilos + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "CobroRosz")
                        {
                            TCobroRosz = TCobroRosz + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "25InsRosz")
                        {
                            T25InsRosz = T25InsRosz + Item2.CANTIDAD;
                        }




                    }


                }
                List<Cls_FORMA_PAGO> lstFormaPagoFactura = await App.Database.GetFORMA_PAGOFACTURAAsync(Item.ID);
                if (lstFormaPagoFactura != null)
                {
                    foreach (Cls_FORMA_PAGO Item2 in lstFormaPagoFactura)
                    {
                        TotalEfectivo = TotalEfectivo + Item2.EFECTIVO;

                        if (Item2.TRANSFERENCIAREFERENCIA == "Pendiente")
                        {
                            TotalPendiente = TotalPendiente + Item2.TRANSFERENCIAMONTO;
                        }
                        else
                        {
                            TotalTrasnferencia = TotalTrasnferencia + Item2.TRANSFERENCIAMONTO;
                        }


                        TotalCheque = TotalCheque + Item2.CHEQUEMONTO;
                    }
                }

            }

            List<Cls_GASTOS> lstGastos = new List<Cls_GASTOS>();
            // As in the route summary, expenses are fetched by date and company with no route
            // filter.
            lstGastos = await App.Database.DevuelveUltimoGasto(fecha, Compania);
            decimal depostos = 0, gastos = 0, totalGastos = 0;
            decimal monto;

            foreach (Cls_GASTOS Item in lstGastos)
            {
                monto = Item.monto;
                totalGastos = totalGastos + monto;
                // Here a non-zero Codigo counts as an expense and a zero Codigo as a deposit;
                // totalGastos sums both kinds.
                if (Item.Codigo != 0)
                {
                    monto = Item.monto;
                    gastos = gastos + monto;
                }
                else
                {
                    monto = Item.monto;
                    depostos = depostos + monto;
                }

            }

            decimal totalGastosDepositos = 0, totalEfectivoExcel = 0;

            // Cash to hand over is the cash collected minus expenses and deposits together. For
            // example, Efectivo 1000 with gastos 150 and depositos 300 gives 450 in outflows and
            // Efectivo a Entregar 550; the value goes negative when outflows exceed cash.
            totalGastosDepositos = depostos + gastos;

            totalEfectivoExcel = TotalEfectivo - totalGastosDepositos;

            // Unlike the route summary, no route line is written, and expense, deposit,
            // payment-form split and derived cash lines are added after the payment totals.
            LblResultado.Text = "";
            LblResultado.Text = LblResultado.Text + "Compañia: " + NombreCompania + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "10 Ros: " + T10libRos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "20 Pre: " + T20libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "25 Pre: " + T25libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "25 Ros: " + T25libRos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "30 Pre: " + T30libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "35 Pre: " + T35libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "40 Pre: " + T40libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "45 Pre: " + T45libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "50 Pre: " + T50libPre.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "60 Ros: " + T60libRos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "100 Ros: " + T100libRo.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Litros: " + TLitros.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Kilos: " + TKilos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Cobro Roscas: " + TCobroRosz.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Instalacion cilindro: " + T25InsRosz.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + " " + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Efectivo: " + TotalEfectivo.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Transferencia: " + TotalTrasnferencia.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Cheque: " + TotalCheque.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Pendientes: " + TotalPendiente.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Gastos: " + gastos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Depositos: " + depostos.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Contado: " + Gecontado.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Crédito : " + Gecredito.ToString("n2") + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + " " + System.Environment.NewLine;
            LblResultado.Text = LblResultado.Text + "Efectivo a Entregar : " + totalEfectivoExcel.ToString("n2") + System.Environment.NewLine;
            // Total is the sum of all header TOTAL values whatever their payment form, not Contado
            // plus Crédito.
            LblResultado.Text = LblResultado.Text + "Total : " + GesubtotalFact.ToString("n2") + System.Environment.NewLine;


            // Descarga directa

            decimal TLitrosDescargaDirecta = 0;
            decimal TKilosDescargaDirecta = 0;

            List<Cls_Descarga_Directa> lstEncabezadoFacturaDescargaDirecta = new List<Cls_Descarga_Directa>();
            // Direct discharges for the day use the fixed code "08" and no route filter, so
            // records from every route on that date are counted.
            lstEncabezadoFacturaDescargaDirecta = await App.Database.DevuelveUltimoSinEliminadoDescargaDirecta(fecha, "08");
            foreach (Cls_Descarga_Directa Item in lstEncabezadoFacturaDescargaDirecta)
            {

                List<Cls_DETALLE_DESCARGA_DIRECTA> lstDetalleFactura = await App.Database.GetDetalleDescargaDirecta(Item.ID);
                if (lstDetalleFactura != null)
                {
                    foreach (Cls_DETALLE_DESCARGA_DIRECTA Item2 in lstDetalleFactura)
                    {
                        if (Item2.CODIGOPRODUCTO == "Ldegas")
                        {
                            TLitrosDescargaDirecta = TLitrosDescargaDirecta + Item2.CANTIDAD;
                        }
                        if (Item2.CODIGOPRODUCTO == "Kdegas")
                        {
                            TKilosDescargaDirecta = TKilosDescargaDirecta + Item2.CANTIDAD;
                        }
                    }


                }

            }
            LblResultadoDescargaDirecta.Text = "Descarga Directa:" + System.Environment.NewLine;
            LblResultadoDescargaDirecta.Text = LblResultadoDescargaDirecta.Text + "Litros: " + TLitrosDescargaDirecta.ToString("n2") + System.Environment.NewLine;
            LblResultadoDescargaDirecta.Text = LblResultadoDescargaDirecta.Text + "Kilos: " + TKilosDescargaDirecta.ToString("n2") + System.Environment.NewLine;
        }

        /// <summary>
        /// Switches to route mode: shows the route picker and the route print button, hides the day
        /// print button, and clears both result labels so totals from the other mode are not left
        /// on screen.
        /// </summary>
        private void BtnXRuta(object sender, EventArgs e)
        {
            Xruta.IsVisible = true;
            Xdia.IsVisible = false;
            ComboRutas.IsVisible = true;
            ComboCompania.IsVisible = true;
            BtnImprimirxRuta.IsVisible = true;
            BtnImprimirxDia.IsVisible = false;
            LblResultadoDescargaDirecta.Text = "";
            LblResultado.Text = "";

        }

        /// <summary>
        /// Day mode mirrors BtnXRuta and hides the route picker, because the day summary and day
        /// printing never read it; the company picker stays visible in both modes.
        /// </summary>
        private void BtnXdia(object sender, EventArgs e)
        {
            Xdia.IsVisible = true;
            Xruta.IsVisible = false;
            ComboRutas.IsVisible = false;
            ComboCompania.IsVisible = true;
            BtnImprimirxRuta.IsVisible = false;
            BtnImprimirxDia.IsVisible = true;
            LblResultadoDescargaDirecta.Text = "";
            LblResultado.Text = "";

        }


        /// <summary>
        /// Same company check as the other handlers, then the day print routine is called with the
        /// date and company code only. The company name stays local to the try block because
        /// nothing is displayed here.
        /// </summary>
        private async void BtnImprimeVentasxDia(object sender, EventArgs e)
        {
            String Compania="";
            DateTime fecha = dateFecha.Date; ;
            try
            {
                String NombreCompania= ComboCompania.Items[ComboCompania.SelectedIndex];
                if (NombreCompania == "PRIVETIX")
                {
                    Compania = "01";
                }
                if (NombreCompania == "GARDATRA")
                {
                    Compania = "02";
                }
                if (NombreCompania == "SUPER GAS")
                {
                    Compania = "06";
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }
            // Not awaited; an unmatched company name is passed on as an empty code.
            LordaTro.Services.ClsImpresion.ImprimeVentasXDia(fecha, Compania, mensajeError);
        }

        /// <summary>
        /// Shows a toast for 10000 milliseconds whenever mensajeError.Text is non-null at the time
        /// of the change; an empty string also counts as non-null. The catch discards any exception
        /// from the toast, because an exception escaping an async void handler would be raised on
        /// the UI context.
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
            {


            }
        }
    }
}
