/*
 * Lists one day's invoice headers for a chosen company code, totals them by payment form, and
 * prints closing reports. Each company button queries App.Database for the date in dateFecha,
 * keeps the rows in list and binds them to lsvDetalle. It also writes the code into compania and
 * recomputes the three total labels. Search and row selection work from that list. Both print
 * buttons share one gate: a printer must be set, DB_SQL uploads pending expenses and invoice
 * headers, a list must be loaded, and a bill and coin breakdown must exist for that date and
 * company before ClsImpresion.ImprimeCierre runs with the label texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using LordaTro.Clases;
using LordaTro.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;




namespace LordaTro.Views
{
    //Page Frm_Consulta_Factura
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Consulta_Factura : ContentPage
    {
        public List<Cls_ENCABEZADO_FACTURA> ItemsDetalles { get; set; }
        /// <summary>
        /// Rows from the last company load. Both the totals and the search filter read them.
        /// </summary>
        List<Cls_ENCABEZADO_FACTURA> list = new List<Cls_ENCABEZADO_FACTURA>();
        /// <summary>
        /// Printer setup modal that is currently shown, kept so HandleModalPoppingGuardaImpresora
        /// reacts only to its pop.
        /// </summary>
        private PruebaImprimir _myModalPageGuardaImpresora;

        public Frm_Consulta_Factura()
        {
            InitializeComponent();
        }



        protected override async void OnAppearing()
        {
            // Cleared on each appearance so that a message from an earlier print does not stay on
            // screen.
            mensajeError.Text = "";
            // This also runs when returning from a pushed page, so a date picked before navigating
            // is replaced by the adjusted current date.
            dateFecha.Date = App.Database.GetAdjustedDateTime();

            base.OnAppearing();
        }
         
        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event also fires with null when the selection is cleared, and that case is
            // skipped here.
            if (e.SelectedItem != null)
            {
                NavegarDetalle(e.SelectedItem as Cls_ENCABEZADO_FACTURA);
            }
        }

        void NavegarDetalle(Cls_ENCABEZADO_FACTURA detalle)
        {
            Frm_Consulta_Factura_Detalle  detalles = new Frm_Consulta_Factura_Detalle();
            // The header is set before the push so the detail page has it when it appears.
            detalles.EncabezadoFact = detalle;
            Navigation.PushAsync(detalles);
        }

        void SearchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {

            lsvDetalle.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                this.lsvDetalle.ItemsSource = list;
            }
            else
            {
                var texto = e.NewTextValue.ToLower();
                // Lowercases both sides for a case-insensitive substring match on client or trade
                // name. A blank or whitespace box rebinds the whole list instead.
                this.lsvDetalle.ItemsSource = list.Where(i =>i.CLIENTE.ToLower().Contains(texto) || i.NOMBRECOMERCIAL.ToLower().Contains(texto));
            }

            lsvDetalle.EndRefresh();

        }

        async void btntom(object sender, EventArgs e)
        {
            // The code string goes to the query and into compania, which the print buttons later
            // read as the active company.
            var VARCOMPANIA = "01";
            var VARFECHA = dateFecha.Date;
            list = await App.Database.DevuelveUltimoEncabezadoSinEliminar(VARFECHA, VARCOMPANIA);

            lsvDetalle.ItemsSource = list;
            txtTITULO.Text = "Lista de facturas TOMZA";
            compania.Text = VARCOMPANIA;

            //Total titulo
            CargaDetalleFactura();

            base.OnAppearing();
            //Foco por defecto
            BuscaCliente.Focus();
        }
        async void btncilza(object sender, EventArgs e)
        {
            var VARCOMPANIA = "02";
            var VARFECHA = dateFecha.Date;
            // Uses DevuelveUltimoEncabezado, not the SinEliminar query that the other two company
            // buttons use.
            list = await App.Database.DevuelveUltimoEncabezado(VARFECHA, VARCOMPANIA);

            lsvDetalle.ItemsSource = list;
            txtTITULO.Text = "Lista de facturas GARDATRA";
            compania.Text = VARCOMPANIA;

            //Total titulo
            CargaDetalleFactura();

            base.OnAppearing();
            //Foco por defecto
            BuscaCliente.Focus();
        }

        async void HandleModalPoppingGuardaImpresora(object sender, ModalPoppingEventArgs e)
        {
            if (e.Modal == _myModalPageGuardaImpresora)
            {
                string textGuardaImpre = _myModalPageGuardaImpresora.Data.IMPRESORA;

                _myModalPageGuardaImpresora = null;
                // Removing the handler here ties each subscription to a single modal instance.
                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;

            }
        }

        async void BtnImprimeCierre(object sender, EventArgs e)
        {
            mensajeError.Text = "";
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                // No printer is set yet, so the printer modal opens instead of printing. The user
                // has to press the button again afterward.
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);

            }
            else
            {
                // An upload failure only shows a toast, and printing still goes ahead.
                if (!await DB_SQL.Escribe_Gastos_SQL(this.mensaje))
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);

                }
                if (!await DB_SQL.Escribe_Encabezado_Factura_SQL(this.mensaje))
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);

                }

                if (compania.Text != null)
                {
                    // Printing is blocked until a breakdown exists. The user is sent to
                    // FrmBilletesMonedas, and this handler returns without printing.
                    if ((await App.Database.DevuelveUltimoBilletes(dateFecha.Date, compania.Text)).Count() == 0)
                    {
                        await DisplayAlert("Alert", "Debe ingresar el desglose de Billetes, monedas y cheques.", "OK");

                        await Navigation.PushAsync(new FrmBilletesMonedas());
                        return;
                    }


                    // Option 0 with detail fixed to "no" is the closing print. BtnReporteCierre
                    // passes 1 and lets the user choose detail.
                    var VAROption = 0;
                    LordaTro.Services.ClsImpresion.ImprimeCierre(dateFecha.Date, compania.Text, total.Text, totalCredito.Text, totalContado.Text, VAROption, mensajeError,"no");
                    // Log-out is offered right after the print call. The absolute route
                    // "//LoginPage" replaces the current Shell navigation stack.
                    if (await DisplayAlert("Pregunta?", "¿Desea cerrar la sesión del sistema?", "si", "No"))
                    {
                        await Shell.Current.GoToAsync("//LoginPage");
                    }





                }
                else
                {
                    await DisplayAlert("Error", "Cargar lista de facturas", "OK");

                }
            }
        }

        /// <summary>
        /// Sums TOTAL over list and splits it by exact FORMAPAGO text, so a value other than
        /// "Credito" or "Contado" counts only in the grand total. For rows of 100 "Credito", 50
        /// "Contado" and 20 "credito", the labels show 170.00, 100.00 and 50.00 in "n2" format. The
        /// print buttons pass on these label texts, prefixes included, and the returned value is
        /// not used by the shown callers.
        /// </summary>
        decimal CargaDetalleFactura()
        {

            decimal totalp = 0;
            decimal totalCR=0;
            decimal totalCon = 0;

            foreach (Cls_ENCABEZADO_FACTURA registro in list)
            {
                totalp += (decimal)registro.TOTAL;

                if (registro.FORMAPAGO=="Credito") {
                    totalCR += (decimal)registro.TOTAL;
                }
                if (registro.FORMAPAGO == "Contado")
                {
                    totalCon += (decimal)registro.TOTAL;
                }
            }

            total.Text = "Total: " + totalp.ToString("n2");
            totalCredito.Text = "Total Credito: " + totalCR.ToString("n2");
            totalContado.Text = "Total Contado: " + totalCon.ToString("n2");


            return totalp;
        }


        async void BtnReporteCierre(object sender, EventArgs e)
        {
            mensajeError.Text = "";
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);

            }
            else
            {
                if (!await DB_SQL.Escribe_Gastos_SQL(this.mensaje))
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);

                }
                if (!await DB_SQL.Escribe_Encabezado_Factura_SQL(this.mensaje))
                {
                    await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);

                }

                if (compania.Text != null)
                {
                    if ((await App.Database.DevuelveUltimoBilletes(dateFecha.Date, compania.Text)).Count() == 0)
                    {
                        await DisplayAlert("Alert", "Debe ingresar el desglose de Billetes, monedas y cheques.", "OK");

                        await Navigation.PushAsync(new FrmBilletesMonedas());
                        return;
                    }


                    String Detallado;
                    // The answer becomes the "si" or "no" string that ImprimeCierre takes as its
                    // last argument.
                    if (await DisplayAlert("Pregunta?", "¿Desea mostrar el detalle de cada factura?", "si", "No"))
                    {
                        Detallado = "si";
                    }
                    else
                    {
                        Detallado = "no";
                    }

                    var VAROption = 1;
                    LordaTro.Services.ClsImpresion.ImprimeCierre(dateFecha.Date, compania.Text, total.Text, totalCredito.Text, totalContado.Text, VAROption, mensajeError, Detallado);



                }
                else
                {
                    await DisplayAlert("Error", "Cargar lista de facturas", "OK");

                }
            }
        }

        async void ErrorImprimir(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Because of IsNullOrEmpty, the "" that OnAppearing and the print buttons write
                // does not raise the toast.
                if (!string.IsNullOrEmpty(mensajeError.Text))
                {
                    await this.DisplayToastAsync("Error al imprimir verificar si la impresora es válida.", 10000);
                }
            }
            catch (Exception)
            {
            }
        }

        async void btnSGAS(object sender, EventArgs e)
        {
            var VARCOMPANIA = "06";
            var VARFECHA = dateFecha.Date;
            list = await App.Database.DevuelveUltimoEncabezadoSinEliminar(VARFECHA, VARCOMPANIA);

            lsvDetalle.ItemsSource = list;
            txtTITULO.Text = "Lista de facturas FENNONOR";
            compania.Text = VARCOMPANIA;

            //Total titulo
            CargaDetalleFactura();

            base.OnAppearing();
            BuscaCliente.Focus();
        }

    }

}
