/*
 * Code-behind for a page that records expenses and deposits for a chosen company, stores them in
 * the phone's local database and attempts to send them to SQL Server. Two mode buttons set which
 * pickers are visible, and BtnGuardar uses that visibility to decide whether the row is an expense
 * (a code from comboGastos) or a deposit (Codigo 0 with a bank). Each handler that needs a company
 * first maps the ComboCompania name to its code. The field list holds the rows last loaded for
 * that company and date. CargaDetalleGastos totals that list into the two labels.
 */
using System;
using System.Collections.Generic;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Internals.Profile;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_GASTOS : ContentPage
    {
        /// <summary>
        /// Rows last loaded by DevuelveUltimoGasto for the selected company. CargaDetalleGastos
        /// reads only this field, so the totals stay stale until a handler reassigns it.
        /// </summary>
        List<Cls_GASTOS> list = new List<Cls_GASTOS>();
        public List<Cls_GASTOS> ItemsDetalles { get; set; }
        public Frm_GASTOS()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Fills both pickers from the local database and hides the gastos section until a mode
        /// button is pressed. It then redraws the totals from the current list, which shows 0.00 on
        /// the first appearance.
        /// </summary>
        protected override async void OnAppearing()
        {
            //ComboGastos, empotramos la lista ojo depende el nombre que le pusimos en la clase Cls_Lista_Gasto
            List<Cls_Lista_Gastos> listaGas = await App.Database.GetListaGASTOSAsync();
            comboGastos.ItemsSource = listaGas;
            List<Cls_lista_Bancos> Bancos = await App.Database.GetListaBancosSAsync();
            ComboBANCO.ItemsSource = Bancos;
            gastos.IsVisible = false;
            CargaDetalleGastos();
            base.OnAppearing();
        }
        private async void BtnGuardar(object sender, EventArgs e)
        {
            // A company name not in the three mapped names leaves Compania as an empty string.
            // With no selection, SelectedIndex is -1, so Items[-1] throws and the catch shows the
            // alert.
            string Compania = "";
            try
            {
                var NombreCompania = ComboCompania.Items[ComboCompania.SelectedIndex];
                if (NombreCompania == "PRIVETIX") { Compania = "01"; }
                if (NombreCompania == "GARDATRA") { Compania = "02"; }
                if (NombreCompania == "SUPER GAS") { Compania = "06"; }

            }
            catch (Exception a)
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }
            // traer datos del usuario
            var ListaInicio = await App.Database.Get_USUARIO_SQLITE_Async();
            string ruta = ListaInicio[0].RUTA;
            string IDINTEGRAD = ListaInicio[0].IDUSUARIOINTEGRADO;
            // comienzo a guardar el encabezado del gasto
            Cls_GASTOS objGasto = new Cls_GASTOS();//lleno un nuevo objeto de la clase gasto

            // Bank visibility marks deposit mode, which btndeposito turns on. In expense mode the
            // bank is stored as null.
            if (ComboBANCO.IsVisible == false)
            {
                objGasto.BANCO = null;
            }
            else
            {
                try
                {
                    // A bank picker with no selection throws here on index -1 and stops the save
                    // with an alert.
                    objGasto.BANCO = ComboBANCO.Items[ComboBANCO.SelectedIndex];
                }
                catch (Exception b)
                {
                    await DisplayAlert("Alert", "Seleccionar Banco", "OK");
                    return;
                }

            }
            // A hidden expense picker means deposit mode, and Codigo 0 is what CargaDetalleGastos
            // later counts as a deposit.
            if (comboGastos.IsVisible == false)
            {
                objGasto.TipoGasto = "Depósito";
                objGasto.Codigo = 0;
            }
            else
            {
                try
                {
                    objGasto.TipoGasto = comboGastos.Items[comboGastos.SelectedIndex];
                    Cls_Lista_Gastos gastoSeleccionado = new Cls_Lista_Gastos();
                    // The picker's bound objects are Cls_Lista_Gastos from OnAppearing, so the
                    // cast yields the expense code alongside the display text.
                    gastoSeleccionado = (Cls_Lista_Gastos)comboGastos.SelectedItem;
                    objGasto.Codigo = gastoSeleccionado.Codigo;

                }
                catch (Exception a)
                {
                    await DisplayAlert("Alert", "Seleccionar gasto", "OK");
                    return;
                }

            }
            // An empty reference stops the save before anything is written.
            if (TxtReferencia.Text != "")
            {
                objGasto.NumeroReferencia = TxtReferencia.Text;
            }
            else
            {
                await DisplayAlert("Alert", "Ingresar # Referencia", "OK");
                return;
            }
            try
            {
                // Decimal.Parse uses the current culture. Empty or non-numeric text throws and
                // shows the amount alert, so no row is saved.
                objGasto.monto = Decimal.Parse(txtMonto.Text);
            }
            catch (Exception a)
            {
                await DisplayAlert("Alert", "Ingresar Monto", "OK");
                return;

            }
            objGasto.fecha = App.Database.GetAdjustedDateTime();
            objGasto.Compania = Compania;
            objGasto.IDintGrado = IDINTEGRAD;
            objGasto.Ruta = ruta;
            // Each new row starts with Procesado set to false.
            objGasto.Procesado = false;
            objGasto.Detalle = TxtDetalle.Text;
            await App.Database.SaveGASTOSAsync(objGasto);//guardo los datos en sqlite del telefono
            // Reloads the rows for the adjusted date and this company, so the totals redrawn on
            // the next lines include the row just saved.
            list = await App.Database.DevuelveUltimoGasto(App.Database.GetAdjustedDateTime(),Compania);
            lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoGasto(App.Database.GetAdjustedDateTime(), Compania);
            await DisplayAlert("Alert", "El registro se guardo correctamente", "OK");
            CargaDetalleGastos();
            // guardando gastos en sql server si hay Internet
            var GuardaOnline = await DB_SQL.Escribe_Gastos_SQL(mensaje);// la funcion me devuelve un VERDADERO O FALSO
            if (GuardaOnline == false)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
            }
            //fin del sql server
            txtMonto.Text = "";
            TxtDetalle.Text = "";
            TxtReferencia.Text = "";
            comboGastos.SelectedIndex = -1;
            ComboBANCO.SelectedIndex = -1;
            return;
        }
        /// <summary>
        /// Switches to expense mode: the expense picker is shown and the bank picker hidden, so
        /// BtnGuardar records a null bank and the chosen expense code.
        /// </summary>
        private void btngasto(object sender, EventArgs e)
        {
            comboGastos.IsVisible = true;
            gastos.IsVisible = true;
            txtMonto.Text = "";
            TxtDetalle.Text = "";
            TxtReferencia.Text = "";
            ComboBANCO.IsVisible = false;
            CargaDetalleGastos();
        }

        /// <summary>
        /// Switches to deposit mode: the expense picker is hidden and the bank picker shown, so
        /// BtnGuardar records "Depósito" with Codigo 0 and requires a bank.
        /// </summary>
        private void btndeposito(object sender, EventArgs e)
        {
            comboGastos.IsVisible = false;
            gastos.IsVisible = true;
            gastos.IsVisible = true;
            txtMonto.Text = "";
            TxtDetalle.Text = "";
            TxtReferencia.Text = "";
            ComboBANCO.IsVisible = true;
            CargaDetalleGastos();

        }
        /// <summary>
        /// Splits list by Codigo: 0 counts as a deposit and any other value as an expense. For
        /// example, an expense of 50 with Codigo 3 and a deposit of 120.5 show "Depositos: 120.50"
        /// and "Gastos: 50.00", and the method returns 170.50.
        /// </summary>
        private decimal CargaDetalleGastos()
        {
            decimal totaGasto = 0 , totalDepo = 0, total=0, monto;
            foreach (Cls_GASTOS z in list)
            {
                monto = Decimal.Parse(z.monto.ToString());
                total = total + monto;
                if (z.Codigo != 0)
                {
                    decimal monto2 = Decimal.Parse(z.monto.ToString());
                    totaGasto = totaGasto + monto2;
                }
                else
                {
                    decimal monto3 = Decimal.Parse(z.monto.ToString());
                    totalDepo = totalDepo + monto3;
                }               
            }                      
            totalDeposito.Text = "Depositos: " + totalDepo.ToString("n2");
            totalGastos.Text = "Gastos: " + totaGasto.ToString("n2");
            return totaGasto+totalDepo;
        }
        private void cargar(object sender, EventArgs e)
        {
            CargaDetalleGastos();
        }
        /// <summary>
        /// Deleting requires a selected company and Internet access. Without Internet it shows a
        /// toast and returns before any write or delete is made.
        /// </summary>
        private async void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            string Compania = "";
            try
            {
                var NombreCompania = ComboCompania.Items[ComboCompania.SelectedIndex];
                if (NombreCompania == "PRIVETIX") { Compania = "01"; }
                if (NombreCompania == "GARDATRA") { Compania = "02"; }
                if (NombreCompania == "SUPER GAS") { Compania = "06"; }

            }
            catch (Exception a)
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }
            //PRIMERO VERIFICAR CONECCION A INTERNET.
            // SINO HAY INTERNET NO BORRA SOLO REGRESA Y MUESTRA MENSAJE
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
               await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                return;
            }
            
            await DB_SQL.Escribe_Gastos_SQL(mensaje);
             Cls_GASTOS obj = new Cls_GASTOS();
            // SelectedItem is null when the selection is cleared, and then nothing is deleted.
            if (e.SelectedItem != null)
            {
                obj = e.SelectedItem as Cls_GASTOS;
                // The local row supplies IdNubeFinal, which is the id passed to the online delete.
                int VarIDNUBE = (await App.Database.GetGASTOSAsync(obj.ID)).IdNubeFinal;
                if (await DisplayAlert("Pregunta?", "¿Deseas eliminar el registro seleccionado?", "si", "No"))
                {
                    DB_SQL.EliminaGastoSQL(VarIDNUBE);
                    // After a confirmed delete, the list, the list view and the totals are
                    // reloaded for the adjusted date and the company.
                    list = await App.Database.DevuelveUltimoGasto(App.Database.GetAdjustedDateTime(), Compania);
                    lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoGasto(App.Database.GetAdjustedDateTime(), Compania);
                    CargaDetalleGastos();
                }                
            }
        }
        /// <summary>
        /// Opens the detail page with the given row set as its header before the page is pushed.
        /// </summary>
        private void NavegarDetalle(Cls_GASTOS detalle)
        {
            Frm_Gasto_Seleccionado DG = new Frm_Gasto_Seleccionado();
            DG.EncabezadoGasto = detalle;
            Navigation.PushAsync(DG);
        }

        /// <summary>
        /// Loads the company's rows using DateTime.Now rather than GetAdjustedDateTime. It does not
        /// call CargaDetalleGastos, so the total labels keep their previous values.
        /// </summary>
        private async void cargarGastosDepositos(object sender, EventArgs e)
        {
            string Compania = "";
            try
            {
                var NombreCompania = ComboCompania.Items[ComboCompania.SelectedIndex];
                if (NombreCompania == "PRIVETIX") { Compania = "01"; }
                if (NombreCompania == "GARDATRA") { Compania = "02"; }
                if (NombreCompania == "SUPER GAS") { Compania = "06"; }

            }
            catch (Exception a)
            {
                await DisplayAlert("Alert", "Seleccionar Compañia", "OK");
                return;
            }
            list = await App.Database.DevuelveUltimoGasto(DateTime.Now, Compania);
            lsvDetalle.ItemsSource = list;
        }

    }
}
