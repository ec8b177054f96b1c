/*
 * Code-behind for a page listing visits by date: it loads visits for the adjusted current date
 * when shown, reloads them after a successful send, and loads them for the picked date on query.
 * During a send the page is disabled and a loading indicator is shown.
 */
using System;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Consulta_Visitas : ContentPage
    {
        public Frm_Consulta_Visitas()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {

            lsvDetalle.ItemsSource = await App.Database.DevuelveVisitas(App.Database.GetAdjustedDateTime());
            FechaIngreso.Date = App.Database.GetAdjustedDateTime();
            base.OnAppearing();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private async void btnEnviar(object sender, EventArgs e)
        {

            cargando.IsVisible = true;

            // Disabling the whole page blocks repeat taps while the send is awaited.
            IsEnabled = false;

            // A false result shows a ten-second toast, restores the page and leaves the list
            // unchanged.
            if (await DB_SQL.Escribe_VisitasClientes_SQL(mensaje) == false)
            {
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                cargando.IsVisible = false;
                IsEnabled = true;
                return;
            }
            cargando.IsVisible = false;
            lsvDetalle.ItemsSource = await App.Database.DevuelveVisitas(App.Database.GetAdjustedDateTime());
            IsEnabled = true;

        }

        private async void BtnConsultar(object sender, EventArgs e)
        {
            // The query uses the date in FechaIngreso rather than the adjusted current date.
            DateTime fecha = FechaIngreso.Date.Value;
            lsvDetalle.ItemsSource = await App.Database.DevuelveVisitas(fecha);

        }
    }
}
