/*
 * Shows one saved invoice (header, payment breakdown and line items) and lets the user reprint it,
 * print a tramite document, change its payment form or delete it. Every database query is keyed by
 * the ID in TxtID after the page's BindingContext is set to EncabezadoFact in OnAppearing.
 * Original print, copy print and delete are allowed only when that ID equals the ID returned by
 * GetUltimaFactura. When the current user has no printer, a PruebaImprimir modal is pushed
 * instead, and a ModalPopping handler detaches itself when that modal closes. Payment changes go
 * through a Frm_FORMA_DE_PAGO modal whose popping handler hands the entered amounts to GuardarFP.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using DevExpress.XamarinForms.Editors;
using LordaTro.Services;
using LordaTro.Views;

namespace LordaTro.Views
{
    public partial class Frm_Consulta_Factura_Detalle : ContentPage
    {
        /// <summary>
        /// Payment-form modal; set only while it is open, so the popping handler can tell it apart
        /// from other modals by reference.
        /// </summary>
        Frm_FORMA_DE_PAGO _myModalPageFormaPago;
        /// <summary>
        /// Must be assigned by the caller before the page appears, since it becomes the
        /// BindingContext and is passed to every print call.
        /// </summary>
        public Cls_ENCABEZADO_FACTURA EncabezadoFact;
        /// <summary>
        /// Printer-setup modal, held the same way as the payment-form modal so its popping handler
        /// can recognise it.
        /// </summary>
        PruebaImprimir _myModalPageGuardaImpresora;

        public Frm_Consulta_Factura_Detalle()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {            
            base.OnAppearing();

            // BindingContext is assigned before TxtID.Text is read by the queries below.
            BindingContext = EncabezadoFact;
            // Only the first returned row is used; the query is expected to return at least one
            // header for this ID.
            var Verifica = await App.Database.DevuelveEncabezado(TxtID.Text);
            string Var_NomCliente = Verifica[0].NOMBRECOMERCIAL;
            string Var_ordcompra= Verifica[0].ORDENCOMPRA;
            string Var_TOM= Verifica[0].TOM;
            double Var_descuento=Verifica[0].DESCUENTO;
            double Var_total = Verifica[0].TOTAL;
            string Var_FORMAPAGO = Verifica[0].FORMAPAGO;
            double Var_dias = Verifica[0].DIAS;
            string Var_compania = Verifica[0].Compania;
            string Var_MIGO = Verifica[0].MIGO;


            // A header with no MIGO value hides both the field and its caption.
            if (Var_MIGO == null)
            {
                txtMIGO.IsVisible = false;
                Encabezadomigo.IsVisible = false;
            }
            // Only codes 01, 02 and 06 relabel num_compania; any other code leaves the label as it
            // is.
            if(Var_compania =="01")
            {
                num_compania.Text = "ORBITA:";

            }
            if (Var_compania == "02")
            {
                num_compania.Text = "CELTA:";

            }
            if (Var_compania == "06")
            {
                num_compania.Text = "NOVARA:";
            }

            txtPlazoDias.Text = Var_dias.ToString();
            TxtCliente.Text=Var_NomCliente;
            txtOrdenCompra.Text=Var_ordcompra;
            txtTOM.Text=Var_TOM;
            txtFormaPago.Text= Var_FORMAPAGO;
            // "n2" gives two decimals with group separators in the current culture, for example
            // 1234.5 becomes 1,234.50 under en-US.
            txtDescuento.Text=Var_descuento.ToString("n2");
            txtTotal.Text=Var_total.ToString("n2");
            txtMIGO.Text= Var_MIGO;
            // Credit invoices have no payment row to show, so the cash breakdown and CFP are
            // hidden; every other form loads the payment row and hides the term-days block
            // instead.
            if (txtFormaPago.Text == "Credito")
            {
                MontosContado.IsVisible = false;
                CFP.IsVisible = false;
            }
            else
            {
                var VerifFP = await App.Database.DevuelveFormaPago(TxtID.Text);
                decimal Var_Efectivo = VerifFP[0].EFECTIVO;
                decimal Var_Chequemonto = VerifFP[0].CHEQUEMONTO;
                decimal Var_TransferenciaMonto = VerifFP[0].TRANSFERENCIAMONTO;
                string Var_Transferenciaref = VerifFP[0].TRANSFERENCIAREFERENCIA;
                string Var_Chequeref = VerifFP[0].CHEQUEREFERENCIA;



                txtEfectivo.Text = Var_Efectivo.ToString("n2");
                txtCheque.Text = Var_Chequemonto.ToString("n2");
                txtTransferencia.Text = Var_TransferenciaMonto.ToString("n2");
                txtTransrefe.Text = Var_Transferenciaref;
                txtChequerefe.Text = Var_Chequeref;

                plazo.IsVisible = false;

                // CFP becomes visible only when the transfer reference is exactly "Pendiente".
                if (Var_Transferenciaref == "Pendiente")
                {
                    CFP.IsVisible = true;
                }
                else
                {
                    CFP.IsVisible = false;
                }
            }               
            lsvDetalleFactura.ItemsSource = await App.Database.DevuelveDetalle(TxtID.Text);
        }
        private async void btnImprimir(object sender, EventArgs e)
        {
            cargando.IsVisible = true;
            // Reprinting the original is allowed only for the most recent invoice; comparing IDs
            // is how "most recent" is decided.
            var UltFactura = await App.Database.GetUltimaFactura();
            var VarId = UltFactura[0].ID;
            var VarFacturaActual = int.Parse(TxtID.Text);

            if (VarId == VarFacturaActual)
            {
                // Without a saved printer, the setup modal is opened and nothing is printed on
                // this press.
                if (App.UsuarioActualApp.IMPRESORA == null)
                {
                    Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                    _myModalPageGuardaImpresora = new PruebaImprimir();
                    await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
                }
                else
                {
                    var Verifica = await App.Database.DevuelveEncabezado(TxtID.Text);

                    // Any form other than "Contado", including "Credito", uses the credit layout.
                    if (txtFormaPago.Text != "Contado")
                    {
                        ClsImpresion.ImprimeTOMCredito(EncabezadoFact, "ORIGINAL", mensajeError);
                    }
                    else
                    {
                        ClsImpresion.ImprimeTOM(EncabezadoFact, "ORIGINAL", mensajeError);
                    }
                    // After printing, the header is marked as having had its original printed.
                    int VARID = int.Parse(TxtID.Text);
                    Verifica[0].ID = VARID;
                    await App.Database.ActualizaEncabezadoOriginal(VARID);

                }
            }
            else
            {
                await DisplayAlert("Alert", "Este documento ya no tiene permitido reimprimir.", "OK");
            }
            // Also runs right after the setup modal has been pushed, because PushModalAsync
            // completes once the modal is shown.
            cargando.IsVisible = false;
        }
        /// <summary>
        /// Runs for every modal that closes; only the printer-setup modal is acted on, and the
        /// handler then unsubscribes so repeated presses do not stack handlers.
        /// </summary>
        async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                string impresora = _myModalPageGuardaImpresora.Data.IMPRESORA;
                _myModalPageGuardaImpresora = null;
                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;
            }
        }
        /// <summary>
        /// Saves the entered payment only when the three amounts do not sum to zero, e.g. 100 cash
        /// + 0 cheque + 50 transfer = 150 is saved, while all zeros saves nothing.
        /// </summary>
        void HandleModalPoppingFormaPago(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageFormaPago)
            {
                decimal VarEfectivo = _myModalPageFormaPago.Data.EFECTIVO;
                decimal VarCheque = _myModalPageFormaPago.Data.CHEQUEMONTO;
                decimal VarTransferencia = _myModalPageFormaPago.Data.TRANSFERENCIAMONTO;
                decimal Var_FormaPago= VarEfectivo + VarCheque + VarTransferencia;

                if (Var_FormaPago != 0)
                {

                    // GuardarFP is async void and is not awaited here, so the handler clears the
                    // field and unsubscribes before the database update finishes.
                    GuardarFP(_myModalPageFormaPago.Data);

                }

                _myModalPageFormaPago = null;
                Application.Current.ModalPopping -= HandleModalPoppingFormaPago;
            }
        }
        /// <summary>
        /// Unlike the original and copy prints, this has no most-recent-invoice check.
        /// </summary>
        private async void btnImprimirTramite(object sender, EventArgs e)
        {
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
            }
            else
            {
                ClsImpresion.ImprimeTramite(EncabezadoFact, mensajeError);
            }
        }
        /// <summary>
        /// Same flow as btnImprimir, but prints "COPIA" and records the copy print with
        /// ActualizaENCABEZADOCopia.
        /// </summary>
        private async void btnImprimirCopia(object sender, EventArgs e)
        {
            cargando.IsVisible = true;
            var UltFactura = await App.Database.GetUltimaFactura();
            var VarId = UltFactura[0].ID;
            var VarFacturaActual = int.Parse(TxtID.Text);
            if (VarId == VarFacturaActual)
            {
                if (App.UsuarioActualApp.IMPRESORA == null)
                {
                    Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                    _myModalPageGuardaImpresora = new PruebaImprimir();
                    await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
                }
                else
                {
                    var Verifica = await App.Database.DevuelveEncabezado(TxtID.Text);

                    if (txtFormaPago.Text != "Contado")
                    {
                        ClsImpresion.ImprimeTOMCredito(EncabezadoFact, "COPIA", mensajeError);
                    }
                    else
                    {
                        ClsImpresion.ImprimeTOM(EncabezadoFact, "COPIA", mensajeError);
                    }
                    int VARID = int.Parse(TxtID.Text);
                    Verifica[0].ID = VARID;
                    await App.Database.ActualizaENCABEZADOCopia(VARID);

                }
            }
            else
            {
                await DisplayAlert("Alert", "Este documento ya no tiene permitido reimprimir.", "OK");
            }
            cargando.IsVisible = false;
        }
        private async void BtnCambiaFormaPago(object sender, EventArgs e)
        {
            // Only TOTAL is filled in for the payment modal; double.Parse accepts the group
            // separators added by the "n2" formatting in the current culture.
            Cls_ENCABEZADO_FACTURA DatosConFP = new Cls_ENCABEZADO_FACTURA();
            DatosConFP.TOTAL = double.Parse(txtTotal.Text);

            // The handler is attached before the modal is pushed so its closing is not missed.
            Application.Current.ModalPopping += HandleModalPoppingFormaPago;
            _myModalPageFormaPago = new Frm_FORMA_DE_PAGO(DatosConFP);
            await Navigation.PushModalAsync(_myModalPageFormaPago);
        }
        private async void BtnEliminaFactura(object sender, EventArgs e)
        {
            string motivo = "";
            var VerificaFactura = await App.Database.GetUltimaFactura();
            var ValIdFact = int.Parse(TxtID.Text);
            int Var_ID = VerificaFactura[0].ID;

            // Deletion is allowed only for the most recent invoice, the same check used for
            // reprinting.
            if (Var_ID == ValIdFact)
            {
                bool answer = await DisplayAlert("Pregunta?", "¿Está de acuerdo en eliminar este documento?", "si", "No");
                if (answer)
                {
                    int varId = int.Parse(TxtID.Text);
                    // A reason in TxtBitacora is required; the method returns before any database
                    // change when it is empty.
                    if (TxtBitacora.Text == "")
                    {

                        await DisplayAlert("Alert", "Debe ingresar el motivo de eliminación de la factura.", "OK");
                        return;
                    }



                    // Reason is stored as the current date in dd/MM/yyyy format, a comma, then the
                    // typed text.
                    motivo= DateTime.Now.ToString("dd/MM/yyyy") + "," + TxtBitacora.Text;

                    // Header, detail and payment rows are updated in that order, each awaited
                    // before the next.
                    await App.Database.ActualizaEliminarEncabezado(varId, motivo);
                    await App.Database.ActualizaEliminarDetalle(varId);

                    await App.Database.ActualizaEliminarFormaPago(varId);

                    await DisplayAlert("Alert", "La Factura se elimino correctamente", "OK");

                    // Replacing MainPage with a new AppShell discards the current navigation
                    // stack, so this page is no longer reachable.
                    Application.Current.MainPage = new AppShell();
                }


            }
            else
            {
                await DisplayAlert("Alert", "Este documento ya no puede ser eliminado.", "OK");
            }


        }
        private async void GuardarFP(Cls_FORMA_PAGO FormaPagoDigitada)
        {          
            int VarIDEncabezado = int.Parse(TxtID.Text);
            // The payment object from the modal is tied to this invoice by setting its IDFACTURA
            // before saving.
            FormaPagoDigitada.IDFACTURA = VarIDEncabezado;

            decimal Var_Efectivo = FormaPagoDigitada.EFECTIVO;
            decimal Var_Cheque = FormaPagoDigitada.CHEQUEMONTO;
            decimal Var_Transferencia = FormaPagoDigitada.TRANSFERENCIAMONTO;
            string Var_ChequeBanco = FormaPagoDigitada.CHEQUEBANCO;
            string Var_TransferenciaBanco = FormaPagoDigitada.TRANSFERENCIABANCO;
            string Var_TransferenciaReferencia = FormaPagoDigitada.TRANSFERENCIAREFERENCIA;
            string Var_ChequeReferencia = FormaPagoDigitada.CHEQUEREFERENCIA;

            // Argument order matters: the transfer reference comes before the cheque reference,
            // and the transfer bank before the cheque bank.
            await App.Database.ActualizaFormaPagoSqlite(VarIDEncabezado, Var_Efectivo, Var_Cheque, Var_Transferencia, Var_TransferenciaReferencia, Var_ChequeReferencia, Var_TransferenciaBanco, Var_ChequeBanco);

        }
    }
}
