/*
 * Shows one day's direct unloads for a single company code and prints a report for them. The load
 * button queries App.Database for the date in dateFecha, keeps the rows in list and binds them to
 * lsvDetalle. The search bar filters that same list, and a selected row opens
 * Frm_Consulta_Descarga_Detalle. Printing needs a configured printer and a loaded list.
 * compania.Text is set only by the load button, so it works as the sign that a load has happened.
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
    //Page Frm_Consulta_Descarga_Directa
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Consulta_Descarga_Directa : ContentPage
    {
        public List<Cls_Descarga_Directa> ItemsDetalles { get; set; }
        /// <summary>
        /// Rows from the last load. Each load replaces them, and the search bar uses them as its
        /// unfiltered source.
        /// </summary>
        List<Cls_Descarga_Directa> list = new List<Cls_Descarga_Directa>();
        /// <summary>
        /// Printer setup modal that is currently shown. It is kept so the app-wide ModalPopping
        /// handler can tell this modal apart from others.
        /// </summary>
        private PruebaImprimir _myModalPageGuardaImpresora;

        public Frm_Consulta_Descarga_Directa()
        {
            InitializeComponent();
        }



        protected override async void OnAppearing()
        {
            // Runs on every appearance, including the return from the detail page, so the picker
            // goes back to the adjusted current date each time.
            dateFecha.Date = App.Database.GetAdjustedDateTime();

            base.OnAppearing();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                NavegarDetalle(e.SelectedItem as Cls_Descarga_Directa);
            }
        }

        void NavegarDetalle(Cls_Descarga_Directa detalle)
        {
            Frm_Consulta_Descarga_Detalle  detalles = new Frm_Consulta_Descarga_Detalle();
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
                // Both sides are lowercased for a case-insensitive substring match on client or
                // trade name. For example, typing "ana" keeps a row whose CLIENTE is "ANA LOPEZ".
                // The Where is lazy, so the match runs when the list view enumerates it.
                this.lsvDetalle.ItemsSource = list.Where(i =>i.CLIENTE.ToLower().Contains(texto) || i.NOMBRECOMERCIAL.ToLower().Contains(texto));
            }

            lsvDetalle.EndRefresh();

        }

        async void btntom(object sender, EventArgs e)
        {
            var VARCOMPANIA = "08";
            var VARFECHA = dateFecha.Date;
            list = await App.Database.DevuelveUltimoDescargaSinEliminar(VARFECHA, VARCOMPANIA);

            lsvDetalle.ItemsSource = list;
            txtTITULO.Text = "Lista Descargas del Día";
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
                _myModalPageGuardaImpresora = null;
                // Unsubscribing here stops the handler from staying attached to
                // Application.Current after its modal is gone.
                Application.Current.ModalPopping -= HandleModalPoppingGuardaImpresora;

            }
        }



        decimal CargaDetalleFactura()
        {

            decimal totalp = 0;
            total.Text = "Total: " + totalp.ToString("n2");
            return totalp;
        }


        async void BtnReporteCierre(object sender, EventArgs e)
        {
            if (App.UsuarioActualApp.IMPRESORA == null)
            {
                // The handler is subscribed before the push so that this modal's pop is seen.
                // Nothing is printed on this path.
                Application.Current.ModalPopping += HandleModalPoppingGuardaImpresora;
                _myModalPageGuardaImpresora = new PruebaImprimir();
                await Navigation.PushModalAsync(_myModalPageGuardaImpresora);

            }
            else
            {
                // Each upload failure only shows a toast, and the steps after it still run.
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
                    // mensajeError is handed to the print call, and ErrorImprimir checks its text.
                    LordaTro.Services.ClsImpresion.ImprimeDescargaDirecta(dateFecha.Date, compania.Text, mensajeError);
                }
                else
                {
                    await DisplayAlert("Error", "Cargar lista", "OK");

                }
            }
        }

        async void ErrorImprimir(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only null is excluded here, so any non-null text, including an empty string,
                // raises the toast.
                if (mensajeError.Text != null)
                {
                    await this.DisplayToastAsync("Error al imprimir verificar si la impresora es válida.", 10000);
                }
            }
            catch (Exception)
            {
            }
        }



    }

}
