/*
 * Lets the user split an invoice total across cash, check and bank transfer, and builds a payment
 * record from that split. The total label and the SalTotal label act as shared state: every amount
 * change or fill button recomputes SalTotal as the total minus the three entered amounts. The
 * genera handler reads all entries into a new record and stores it in Data, then closes the modal
 * page, but only when the remaining balance is zero. BtnPendiente skips that check and records the
 * whole total as a pending transfer.
 */
using System;
using LordaTro.Clases;
using Xamarin.CommunityToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_FORMA_DE_PAGO : ContentPage
    {
        /// <summary>
        /// Holds the result of the page. It is replaced by genera only on success, and by
        /// BtnPendiente.
        /// </summary>
        public Cls_FORMA_PAGO Data = new Cls_FORMA_PAGO();
        
        public Frm_FORMA_DE_PAGO(Cls_ENCABEZADO_FACTURA EncabezadoFinal)
        {
            InitializeComponent();
            // SaldoTotal and the fill handlers parse this label back, so it must stay a number
            // formatted with "n2".
            total.Text = EncabezadoFinal.TOTAL.ToString("n2");
        }

        protected async void NBANCO(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Frm_Nuevo_Banco() { BindingContext = new Cls_lista_Bancos() });
        }

        /// <summary>
        /// This runs each time the page becomes visible, not just once, so the balance and both
        /// bank lists are rebuilt on every appearance.
        /// </summary>
        protected override async void OnAppearing()
        {
            SaldoTotal();

            this.ComboBANCO.ItemsSource = await App.Database.GetListaBancosSAsync();
            this.ComboBANCO2.ItemsSource = await App.Database.GetListaBancosSAsync();

            base.OnAppearing();
        }

        /// <summary>
        /// The button is disabled at the start and re-enabled only on the failure path. This blocks
        /// a second press while the alert or navigation is awaited.
        /// </summary>
        protected async void genera(object sender, EventArgs e)
        {
            BtnGenerar.IsEnabled = false;
            Cls_FORMA_PAGO DataFormaPago = new Cls_FORMA_PAGO();
            DataFormaPago.PROCESADO = false;
            try
            {
                // Empty or unparseable text falls back to zero rather than stopping the save.
                DataFormaPago.EFECTIVO = decimal.Parse(TxtEfectivo.Text);
            }
            catch
            {
                DataFormaPago.EFECTIVO = decimal.Zero;
            }
            DataFormaPago.CHEQUEFECHA = DateTime.Now;
            try
            {
                DataFormaPago.CHEQUEMONEDA = "CRC";
            }
            catch
            {
                DataFormaPago.CHEQUEMONEDA = null;
            }
            try
            {
                // With no selection SelectedIndex is -1, the indexer throws and the catch leaves
                // the bank null.
                DataFormaPago.CHEQUEBANCO = ComboBANCO.Items[(ComboBANCO.SelectedIndex)];
            }
            catch
            {
                DataFormaPago.CHEQUEBANCO = null;
            }
            try
            {
                DataFormaPago.CHEQUEMONTO = decimal.Parse(MontoCheque.Text);
            }
            catch
            {
                DataFormaPago.CHEQUEMONTO = decimal.Zero;
            }
            try
            {
                DataFormaPago.CHEQUEREFERENCIA = ChequeReferencia.Text;
            }
            catch
            {
                DataFormaPago.CHEQUEREFERENCIA = null;
            }
            DataFormaPago.TRANSFERENCIAFECHA = DateTime.Now;
            try
            {
                DataFormaPago.TRANSFERENCIAMONEDA = "CRC";
            }
            catch
            {
                DataFormaPago.TRANSFERENCIAMONEDA = null;
            }
            try
            {
                DataFormaPago.TRANSFERENCIABANCO = ComboBANCO2.Items[(ComboBANCO2.SelectedIndex)];
            }
            catch
            {
                DataFormaPago.TRANSFERENCIABANCO = null;
            }
            try
            {
                DataFormaPago.TRANSFERENCIAMONTO = decimal.Parse(MontoTransferencia.Text);
            }
            catch
            {
                DataFormaPago.TRANSFERENCIAMONTO = decimal.Zero;
            }
            try
            {
                DataFormaPago.TRANSFERENCIAREFERENCIA = ReferenciaTransferencia.Text;
            }
            catch
            {
                DataFormaPago.TRANSFERENCIAREFERENCIA = null;
            }
            // This reads the balance label rather than the inputs, so it depends on SaldoTotal
            // having run after the last edit.
            double total = double.Parse(this.SalTotal.Text);
            total.ToString("n2");
            if (total != 0)
            {
                await DisplayAlert("Alert", "El Monto total de la factura no es correcto", "OK");
                BtnGenerar.IsEnabled = true;
                return;
            }
            else
            {
                // Data is assigned only here, so a rejected attempt leaves the previous result
                // untouched.
                Data = DataFormaPago;
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Missing or unparseable amounts count as zero. For example, with a total of 1,000.00,
        /// cash 400, check 250 and an empty transfer, the balance is 1000 − 650 = 350, shown as
        /// "350.00". A negative result means the entries exceed the total.
        /// </summary>
        private void SaldoTotal()
        {
            double saldo = double.Parse(total.Text);
            double Efectivo;
            double Banco;
            double Cheque;

            if (MontoTransferencia.Text == null)
            {
                Banco = 0;
            }
            else
            {
                try
                {
                    Banco = double.Parse(MontoTransferencia.Text);
                }
                catch
                {
                    Banco = 0;
                }
            }

            if (TxtEfectivo.Text == null)
            {
                Efectivo = 0;
            }
            else
            {
                try
                {
                    Efectivo = double.Parse(TxtEfectivo.Text);
                }
                catch
                {
                    Efectivo = 0;
                }
            }
            
            if (MontoCheque.Text == null)
            {
                Cheque = 0;
            }
            else
            {
                try
                {
                    Cheque = double.Parse(MontoCheque.Text);
                }
                catch
                {
                    Cheque = 0;
                }
            }
            
            saldo = saldo - (Efectivo + Cheque + Banco);
            this.SalTotal.Text = saldo.ToString("n2");

        }

        private void CargaEfectivo(object sender, TextChangedEventArgs e)
        {
            SaldoTotal();
        }

        private void CargaCheque(object sender, TextChangedEventArgs e)
        {
            SaldoTotal();
        }

        private void CargaTransferencia(object sender, TextChangedEventArgs e)
        {
            SaldoTotal();
        }

        /// <summary>
        /// This puts the full total into cash and zeroes the other two fields. It only zeroes a
        /// field whose text is already non-null, so an untouched field stays null, which SaldoTotal
        /// also reads as zero.
        /// </summary>
        private void MontoEfectivo(object sender, EventArgs e)
        {
            if (this.MontoCheque.Text != null)
            {
                MontoCheque.Text = 0.ToString("n2");
            }

            if (this.MontoTransferencia.Text != null)
            {
                MontoTransferencia.Text = 0.ToString("n2");
            }

            double saldo = double.Parse(total.Text);

            TxtEfectivo.Text = saldo.ToString("n2");
                       
        }

        /// <summary>
        /// This works the same way as MontoEfectivo, but the full total goes to the check amount.
        /// </summary>
        private void BntMontoCheque(object sender, EventArgs e)
        {
            if(this.TxtEfectivo.Text != null)
            {
                TxtEfectivo.Text = 0.ToString("n2");
            }

            if (this.MontoTransferencia.Text != null)
            {
                MontoTransferencia.Text = 0.ToString("n2");
            }

            double saldo = double.Parse(total.Text);

            MontoCheque.Text = saldo.ToString("n2");
        }

        /// <summary>
        /// This works the same way as MontoEfectivo, but the full total goes to the transfer
        /// amount.
        /// </summary>
        private void BntMontoTransferencia(object sender, EventArgs e)
        {
            if (this.TxtEfectivo.Text != null)
            {
                TxtEfectivo.Text = 0.ToString("n2");
            }

            if (this.MontoCheque.Text != null)
            {
                MontoCheque.Text = 0.ToString("n2");
            }

            double saldo = double.Parse(total.Text);
            MontoTransferencia.Text = saldo.ToString("n2");
        }

        /// <summary>
        /// The field is replaced with the current remaining balance, not added to it. With cash 400
        /// of a 1,000 total and the check field empty, pressing faltanteCheque sets the check to
        /// 600.
        /// </summary>
        private void faltanteEfectivo(object sender, EventArgs e)
        {
            double monto = double.Parse(SalTotal.Text);
            TxtEfectivo.Text = monto.ToString("n2");
        }

        private void faltanteCheque(object sender, EventArgs e)
        {
            double monto = double.Parse(SalTotal.Text);
            MontoCheque.Text = monto.ToString("n2");
        }

        private void faltanteTransferencia(object sender, EventArgs e)
        {
            double monto = double.Parse(SalTotal.Text);
            MontoTransferencia.Text = monto.ToString("n2");
        }
        /// <summary>
        /// This uses no balance check and never re-enables the button. Data points to the same
        /// object that is filled in below, so the later assignments still show up in Data.
        /// </summary>
        private async void BtnPendiente(object sender, EventArgs e)
        {
            BotonPendiente.IsEnabled = false;
            Cls_FORMA_PAGO DataFormaPago = new Cls_FORMA_PAGO();
            Data = DataFormaPago;
            // The whole invoice total becomes the transfer amount, with the reference "Pendiente".
            decimal total = decimal.Parse(this.total.Text);
            DataFormaPago.TRANSFERENCIAMONTO = total;
            DataFormaPago.TRANSFERENCIAREFERENCIA = "Pendiente";
            DataFormaPago.TRANSFERENCIAFECHA = DateTime.Now;
            DataFormaPago.CHEQUEFECHA = DateTime.Now;
            await Navigation.PopModalAsync();
        }
    }
}
