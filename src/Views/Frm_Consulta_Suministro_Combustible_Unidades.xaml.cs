/*
 * A page that shows what the local database returns for a chosen date in a list. When the page
 * appears, the list and the date picker both take the adjusted current date from App.Database. The
 * query button reloads the list for the picked date. The send button passes mensaje to DB_SQL and,
 * if that succeeds, reloads the list.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Consulta_Suministro_Combustible_Unidades : ContentPage
    {
        public Frm_Consulta_Suministro_Combustible_Unidades()
        {
            InitializeComponent();
        }
        async void BtnConsultar(object sender, EventArgs e)
        {
            lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoSuministroCombustible(FechaIngreso.Date.Value);
        }

        async void btnEnviar(object sender, EventArgs e)
        {
            //##### PARA PROCESAR ########
            cargando.IsVisible = true;
            // The page stays disabled for the whole await, so the user cannot start a second send
            // until this one ends.
            this.IsEnabled = false;

            if (await(DB_SQL.Escribe_Suministro_Combustible_SQL(mensaje)) == false)
            {
                cargando.IsVisible = false;
                // The toast stays up for 10000 milliseconds, which is 10 seconds.
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000);
                this.IsEnabled = true;
            }
            else
            {
                cargando.IsVisible = false;
                lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoSuministroCombustible(FechaIngreso.Date.Value);
                this.IsEnabled = true;
            }
        }
        protected override async void OnAppearing()
        {

            // The list loads from a fresh adjusted date before the picker is set, so it does not
            // rely on the picker's earlier value.
            lsvDetalle.ItemsSource = await App.Database.DevuelveUltimoSuministroCombustible(App.Database.GetAdjustedDateTime());
            FechaIngreso.Date = App.Database.GetAdjustedDateTime();
            base.OnAppearing();
        }

        void lsvDetalle_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {

        }
    }
}
