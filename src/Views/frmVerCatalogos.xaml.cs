/*
 * Page that lets the user pick a catalog by its class name and shows all of its rows from the
 * local database in a grid. Changing the Picker selection runs CargaTabla, which maps the chosen
 * name to one App.Database query, stores the result in the matching list property and binds it to
 * the grid. Afterwards every column is widened to 300, and the ID_COMPANIA column is hidden.
 */
using System;
using System.Collections.Generic;
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmVerCatalogos : ContentPage
    {
        /// <summary>
        /// Each list holds the last result loaded for its catalog. Only the list that matches the
        /// current selection is reassigned, and the others keep earlier data.
        /// </summary>
        public List<Cls_CLIENTES> ItemsClientes { get; set; }
        public List<Cls_FORMA_PAGO> ItemsFPago { get; set; }
        public List<Cls_lista_Bancos> ItemsBancos { get; set; }
        public List<Cls_VisitasClientes> ItemsVisitasClientes { get; set; }
        public List<Cls_Clientes_LordaTro> ItemsClientesLordaTro { get; set; }
        public List<Cls_ENCABEZADO_FACTURA> ItemsENCABEZADO_FACTURA { get; set; }
        public List<Cls_Info_Inicial_Cilindros_Granel> ItemsInicial { get; set; }
        public List<Cls_Registra_Tanque> ItemsRegistraTanque { get; set; }
        public List<Cls_Descarga_Directa> ItemsDescargaDirecta { get; set; }
        public List<Cls_DETALLE_FACTURA> ItemsDetalleFactura { get; set; }
        public List<ClsBilletesMonedas> ItemsBilletes { get; set; }
        public List<Cls_Conexion> ItemsConexion { get; set; }
        public frmVerCatalogos()
        {
            
            InitializeComponent();
            
        }
        /// <summary>
        /// Has the event-handler signature, hence async void. Each await returns control to the UI
        /// while the query runs, and the grid is updated afterwards.
        /// </summary>
        private async void CargaTabla(object sender, EventArgs e)
        {
            // The selected item's string form must match a case label exactly; for example,
            // choosing "Cls_FORMA_PAGO" loads GetFORMA_PAGOAsync. The cast expects the sender to
            // be a Picker with a selected item.
            String Catalogo = ((sender as Picker).SelectedItem).ToString();
            // Each case awaits one query, keeps the list in its property, then binds that same
            // list to the grid.
            switch (Catalogo)
            {
                case "Cls_CLIENTES":
                    ItemsClientes = await App.Database.GetCLIENTESAsync();
                    grid.ItemsSource = ItemsClientes;
                    break;
                case "Cls_FORMA_PAGO":
                    ItemsFPago = await App.Database.GetFORMA_PAGOAsync();
                    grid.ItemsSource = ItemsFPago;
                    break;
                case "Cls_lista_Bancos":
                    ItemsBancos = await App.Database.GetListaBancosSAsync();
                    grid.ItemsSource = ItemsBancos;
                    break;
                case "Cls_VisitasClientes":
                    ItemsVisitasClientes = await App.Database.GetVisitasClientesSAsync();
                    grid.ItemsSource = ItemsVisitasClientes;
                    break;
                case "Cls_Clientes_LordaTro":
                    ItemsClientesLordaTro = await App.Database.GetClientesLordaTroSAsync();
                    grid.ItemsSource = ItemsClientesLordaTro;
                    break;
                case "Cls_ENCABEZADO_FACTURA":
                    ItemsENCABEZADO_FACTURA = await App.Database.GetENCABEZADOAsync();
                    grid.ItemsSource = ItemsENCABEZADO_FACTURA;
                    break;
                case "Cls_Info_Inicial_Cilindros_Granel":
                    ItemsInicial = await App.Database.GetInfoInicialProcesarAsync();
                    grid.ItemsSource = ItemsInicial;
                    break;
                case "Cls_Registra_Tanque":
                    ItemsRegistraTanque = await App.Database.GetRegistraTanqueAsync();
                    grid.ItemsSource = ItemsRegistraTanque;
                    break;
                case "Cls_Descarga_Directa":
                    ItemsDescargaDirecta = await App.Database.GetDescargaDirectaAsync();
                    grid.ItemsSource = ItemsDescargaDirecta;
                    break;
                case "Cls_DETALLE_FACTURA":
                    ItemsDetalleFactura = await App.Database.GetDetallesAsync();
                    grid.ItemsSource = ItemsDetalleFactura;
                    break;
                case "ClsBilletesMonedas":
                    ItemsBilletes = await App.Database.GetBilletesAsync();
                    grid.ItemsSource = ItemsBilletes;
                    break;
                case "Cls_Conexion":
                    ItemsConexion = await App.Database.GetListaServidorAsync();
                    grid.ItemsSource = ItemsConexion;
                    break;
                // An unmatched name leaves the grid bound to whatever it showed before, yet the
                // refresh and the column pass below still run.
                default:
                    break;
            }

            // Runs after the switch, so the column settings below are applied again each time a
            // catalog is chosen.
            grid.RefreshData();
            foreach (var item in grid.Columns)
            {
                item.Width = 300;
                // The caption is upper-cased first, so "Id_Compania" or "id_compania" is hidden as
                // well. Every column, hidden or not, gets width 300.
                if (item.Caption.ToUpper() == "ID_COMPANIA")
                {
                    item.IsVisible = false;
                }
            }


        }
    }
}
