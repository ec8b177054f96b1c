/*
 * Popup that lists the routes stored in the local database, reloading them each time it appears. A
 * selected item is passed on to NavegarDetalle as a Cls_RUTAS.
 */
using Rg.Plugins.Popup.Pages;
using System;
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUp : PopupPage
    {
        public PopUp()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            lsvDetalle.ItemsSource = await App.Database.GetRUTASAsync();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The null check ignores the selection event raised when the selection is cleared.
            if (e.SelectedItem != null)
            {
                NavegarDetalle(e.SelectedItem as Cls_RUTAS);
            }
        }

        private void NavegarDetalle(Cls_RUTAS detalle)
        {
            
        }
    }
}
