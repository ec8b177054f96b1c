/*
 * Lists the change records for the day chosen in FechaIngreso, opens one in a detail page, deletes
 * one after confirmation, sends changes through DB_SQL and prints the day's report. Each list load
 * reads the picker's date and asks App.Database for that day's report, so the picker decides what
 * is shown. Sending and deleting both end by reloading the list for that same date.
 */
using System;
using LordaTro.Clases;
using LordaTro.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Frm_Consulta_Registro_Cambios : ContentPage
    {
    

        public Frm_Consulta_Registro_Cambios()
        {
            InitializeComponent();

        }

       

        protected override async void OnAppearing()
        {

            // Runs every time the page appears, including on return from the detail page, so the
            // picker is reset to the database's adjusted current date each time.
            FechaIngreso.Date = App.Database.GetAdjustedDateTime();

            base.OnAppearing();
        }


        async void BtnConsultar(System.Object sender, System.EventArgs e)
        {

            var fecha = FechaIngreso.Date.Value;

            lsvDetalle.ItemsSource = await App.Database.DevuelveReporteRegistroCambios(fecha);

        }


        async void btnEnviar (System.Object sender, System.EventArgs e)
        {

            cargando.IsVisible = true;

            // Disabling the page blocks repeated taps while the send runs; both branches below
            // turn it back on.
            this.IsEnabled = false;

            // A false result is reported to the user as a connection problem, shown for 10000 ms
            // (ten seconds).
            if (!await DB_SQL.Escribe_Cambios(mensaje))
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                cargando.IsVisible = false;
                this.IsEnabled = true;
            }
            else
            {
                cargando.IsVisible = false;

                lsvDetalle.ItemsSource = await App.Database.DevuelveReporteRegistroCambios(FechaIngreso.Date.Value);

                this.IsEnabled = true;
            }
            

        }

        private void NavegarDetalle(Cls_Registro_cambios detalle)
        {
            var pagina = new Frm_Consulta_Registro_Cambios_Detalles()
            {
                Encabezado = detalle
            };
            Navigation.PushAsync(pagina);
        }

        void lsvDetalle_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null; this return keeps
            // that second call from navigating.
            if (e.SelectedItem == null) return;
            NavegarDetalle(e.SelectedItem as Cls_Registro_cambios);
            lsvDetalle.SelectedItem = null;
        }

        async void ClickBorrarCambio(System.Object sender, System.EventArgs e)
        {

            // The swipe item's BindingContext is the row it was swiped on.
            var viewModel = (Cls_Registro_cambios)((SwipeItem)sender).BindingContext;

            int Id_Cambio = viewModel.ID;
            

            var answer = await DisplayAlert("Pregunta?", "¿Está de acuerdo en eliminar este documento?", "si", "No");

            if (answer)
            {
                await App.Database.ActualizaEliminarCambio(Id_Cambio);
            }

            // This reload runs whether or not the user confirmed the deletion.
            lsvDetalle.ItemsSource = null;

            var fecha = FechaIngreso.Date.Value;
            lsvDetalle.ItemsSource = await App.Database.DevuelveReporteRegistroCambios(fecha);




        }

        async void BtnImprimir(System.Object sender, System.EventArgs e)
        {
            var fecha = FechaIngreso.Date.Value;

           ClsImpresion.ImprimeCambiosRecargasRevisionesXDia(mensajeError, fecha);

        }

    }
}
