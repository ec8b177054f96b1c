/*
 * Loads a customer's pending documents for one company, sums their current balance and can print
 * them as an account statement on a Bluetooth printer. Each time the page appears, OnAppearing
 * fills the list, shows the summed balance and reads the customer's Comodato value from the local
 * database. The print button opens a PruebaImprimir modal when the user has no printer stored;
 * otherwise it builds the statement text and sends it line by line. The modal page is kept in a
 * field, and a ModalPopping handler is attached before the page is pushed and detached when that
 * page closes.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using ZXing.Net.Mobile.Forms;
using ZXing;
using LordaTro.DependencyServices;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FrmFacturasPendientesClientes : ContentPage
	{
        String Url;
        String ClienteActual;
        String varCompania;
        /// <summary>
        /// The open printer-setup modal, kept so the ModalPopping handler can tell it apart from
        /// other modal pages that close.
        /// </summary>
        private PruebaImprimir _myModalPageGuardaImpresora;
        /// <summary>
        /// CodCompania stays a string: it is compared with "01" when printing and parsed to an int
        /// for each query, so it must hold digits.
        /// </summary>
        public FrmFacturasPendientesClientes(String CodCliente, String NombreCliente, String CodCompania)
        {
            InitializeComponent();
            ClienteActual = CodCliente;
            varCompania = CodCompania;
            ClienteConsultar.Text = CodCliente + " " + NombreCliente;
        
        }

        private void Consultar(object sender, EventArgs e)
        {

        }

        
        /// <summary>
        /// The spinner stays visible until the customer lookup at the end finishes, including when
        /// the document query fails.
        /// </summary>
        protected override async void OnAppearing()
        {
            cargando.IsVisible = true;
            cargando.IsRunning = true;

            double TotalGeneral = 0;

            try
            {
                MyListView.ItemsSource = null;
                MyListView.ItemsSource = LordaTro.Clases.DB_SQL.ObtenerDocumentosPendientes(Int32.Parse(varCompania), ClienteActual);

                // The query runs again here to sum SALDO_ACTUAL over the returned documents.
                foreach (var item in LordaTro.Clases.DB_SQL.ObtenerDocumentosPendientes(Int32.Parse(varCompania), ClienteActual))
                {
                    TotalGeneral = TotalGeneral + item.SALDO_ACTUAL;

                }

            }
            catch(Exception ex)
            {
                // Any exception, including a failed Int32.Parse, lands here and shows a toast for
                // 10000 ms. TotalGeneral then keeps whatever was added before the failure, which
                // is 0 if the query itself threw.
                await this.DisplayToastAsync("No hay Internet Verifique Conexión " + ex.ToString(), 10000); 
            }
            // "n2" gives two decimals with group separators, e.g. 1234.5 shows as 1,234.50 in a
            // culture that uses those separators.
            SaldoTotal.Text = "Saldo Total: "+ TotalGeneral.ToString("n2"); ;


            // This lookup sits outside the try block and reads only the first customer returned.
            var ListaClientes = await App.Database.DevuelveCliente(ClienteActual);
            txtComoDatos.Text = ListaClientes[0].Comodato;




            cargando.IsVisible = false;
            cargando.IsRunning = false;
            base.OnAppearing();
        }
          



        /// <summary>
        /// Runs on every modal pop while subscribed and acts only when the closing page is the
        /// printer-setup page. It then clears the field and unsubscribes, so it runs once per
        /// opened setup page.
        /// </summary>
        private async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                _ = _myModalPageGuardaImpresora.Data.IMPRESORA;
                _myModalPageGuardaImpresora = null;

                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;

            }
        }

        private async void btnImprimirEstado(object sender, EventArgs e)
        {

            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                // The handler is attached before the push so that closing this modal is caught.
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;

                _myModalPageGuardaImpresora = new PruebaImprimir();

                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);
            }
            else
            {
                IBlueToothService _blueToothService = DependencyService.Get<IBlueToothService>();
                string SelectedDevice = App.UsuarioActualApp.IMPRESORA;

                var ListaEstadoCuenta = new List<string>();
                ListaEstadoCuenta.Add("**Estado de Cuenta**");
                ListaEstadoCuenta.Add(" ");
                // Exact string match: only "01" gets the first header, and any other code, even
                // "1", gets the second.
                if (varCompania == "01")
                {
                    ListaEstadoCuenta.Add("DISTRIBUIDORA EJEMPLO S,A.");
                    ListaEstadoCuenta.Add(" ");
                    ListaEstadoCuenta.Add("********************************");
                    ListaEstadoCuenta.Add("Cedula Jur. 3-000-000001");
                    ListaEstadoCuenta.Add("Ciudad Ejemplo, Costa Rica");
                    ListaEstadoCuenta.Add("Telefono: (506)0000-0001");
                    ListaEstadoCuenta.Add("servicio@empresa-uno.example");
                }
                else
                {
                    ListaEstadoCuenta.Add("COMERCIAL MODELO S,A.");
                    ListaEstadoCuenta.Add(" ");
                    ListaEstadoCuenta.Add("********************************");
                    ListaEstadoCuenta.Add("Cedula Jur. 3-000-000002");
                    ListaEstadoCuenta.Add("Ciudad Ejemplo, Costa Rica");
                    ListaEstadoCuenta.Add("Telefono: (506)0000-0002");
                    ListaEstadoCuenta.Add("contacto@empresa-dos.example");

                }


                ListaEstadoCuenta.Add("********************************");
                // These two heading lines match the two lines printed for each document below.
                ListaEstadoCuenta.Add("DOCUMENTO          SALDO ACTUAL");
                ListaEstadoCuenta.Add("FECHA          VENCIMIENTO");
                ListaEstadoCuenta.Add("********************************");

                double TotalGeneral = 0;
                // The documents are queried again at print time, so the statement reflects current
                // data rather than the list on screen.
                foreach (var item in LordaTro.Clases.DB_SQL.ObtenerDocumentosPendientes(Int32.Parse(varCompania), ClienteActual))
                {
                    ListaEstadoCuenta.Add("-" + item.NO_DOCUMENTO + "    " + item.SALDO_ACTUAL.ToString("n2"));
                    // Both dates are printed as day/month/four-digit year.
                    ListaEstadoCuenta.Add(item.FECHA_DOCUMENTO.ToString("dd/MM/yyyy") + "    " + item.FECHA_VENCIMIENTO.ToString("dd/MM/yyyy"));

                    TotalGeneral = TotalGeneral + item.SALDO_ACTUAL;

                }

                ListaEstadoCuenta.Add("********************************");
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add("Total: " + TotalGeneral.ToString("n2") );
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add("Usuario: " + App.UsuarioActualApp.CEDULA);
                ListaEstadoCuenta.Add("Impreso: " + DateTime.Now.ToString());
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add(" ");
                ListaEstadoCuenta.Add(" ");

                // Lines are sent one at a time, each ending in "\n", and each Print call is
                // awaited so the printer receives them in order.
                foreach (var itemEstadoCuenta in ListaEstadoCuenta)
                {
                    await _blueToothService.Print(SelectedDevice, itemEstadoCuenta + "\n");
                }

            }
        }

        /// <summary>
        /// Shape of one pending-document row returned by ObtenerDocumentosPendientes. The list
        /// binds to it, and the totals and statement read SALDO_ACTUAL, NO_DOCUMENTO and the dates.
        /// </summary>
        public class DocumentosPendientes
        {
            public String CODIGO { get; set; }
            public String CLAVENUMERICA { get; set; }
            public String DETALLE { get; set; }
            public decimal DIAS { get; set; }
            public DateTime FECHA_DOCUMENTO { get; set; }
            public DateTime FECHA_SISTEMA { get; set; }
            public DateTime FECHA_VENCIMIENTO { get; set; }
            public String FORMA_PAGO { get; set; }
            public String ID_COMPANIA { get; set; }
            public String ID_CONTACTO { get; set; }
            public String ID_VENDEDOR { get; set; }
            public String IMPUESTO_VENTAS { get; set; }
            public String NOMBRE { get; set; }
            public String NO_DOCUMENTO { get; set; }

            public Double SALDO_ACTUAL { get; set; }

            public String TIPO_DOCUMENTO { get; set; }
            public String TOTAL { get; set; }

            public int DIFERENCIA
            {
                // Whole days from the due date to now, positive once overdue. TimeSpan.Days
                // truncates toward zero, so 1.5 days past due gives 1, and half a day before the
                // due date gives 0.
                get { return (DateTime.Now-FECHA_VENCIMIENTO).Days; }
            }


        }
    }
}
