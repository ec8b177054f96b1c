/*
 * Shows helper records loaded from App.Database in a list, reloading them each time the page
 * appears. Picking a list item or the add handler both go through NavegarDetalle, which pushes a
 * Frm_AGREGA_AYUDANTE carrying that record.
 */
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_MTN_AYUDANTES : ContentPage
    {

        public Frm_MTN_AYUDANTES()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading here means changes made on the pushed page show up on navigating back.
            lsvDetalle.ItemsSource = await App.Database.GetayudanteAsync();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so no navigation happens then.
            if (e.SelectedItem != null)
            {
                NavegarDetalle(e.SelectedItem as Cls_AYUDANTES);
            }
        }

        private void NavegarDetalle(Cls_AYUDANTES detalle)
        {
            Frm_AGREGA_AYUDANTE vws_ayudante = new Frm_AGREGA_AYUDANTE
            {
                detalleAyudante = detalle
            };

            Navigation.PushAsync(vws_ayudante);
        }

        private async void OnNoteAddedClicked(object sender, System.EventArgs e)
        {
            Cls_AYUDANTES detalle = new Cls_AYUDANTES();
            // Adding uses a new empty record through the same path as selection.
            NavegarDetalle(detalle);
        }
    }
}
