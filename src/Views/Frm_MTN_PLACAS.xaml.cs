/*
 * Maintains Cls_placa records. The page's BindingContext is the record being edited, either a new
 * one or the one picked in lsvDetalle. Saving needs a non-blank PLACA and refuses it when a stored
 * record with a different ID already has it. It then saves, starts a new record and reloads the
 * list. Deleting removes only records already stored. The list is queried again whenever the page
 * appears.
 */
using System;
using System.Linq;
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_MTN_PLACAS : ContentPage
    {

        public Frm_MTN_PLACAS()
        {
            InitializeComponent();
            BindingContext = new Cls_placa();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            lsvDetalle.ItemsSource = await App.Database.GetPlacasAsync();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises a null item; ignoring it keeps the form as it is.
            if (e.SelectedItem != null)
            {
                BindingContext = e.SelectedItem as Cls_placa;
            }
        }

        private void OnNoteAddedClicked(object sender, EventArgs e)
        {
            BindingContext = new Cls_placa();
        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            var datosplaca = (Cls_placa)BindingContext;
            if (string.IsNullOrWhiteSpace(datosplaca.PLACA))
            {
                await DisplayAlert("Alert", "Debe ingresar # de placa.", "OK");
                return;
            }

            // Skipping the record's own ID lets an existing plate be saved again without tripping
            // the duplicate check.
            if ((await App.Database.DevuelvePlacaIngresada(datosplaca.PLACA)).Any(p => p.ID != datosplaca.ID))
            {
                await DisplayAlert("Alert", "Placa se encuentra ingresada actualmente.", "OK");
                return;
            }

            await App.Database.SavePlacasAsync(datosplaca);
            BindingContext = new Cls_placa();
            lsvDetalle.ItemsSource = await App.Database.GetPlacasAsync();
        }

        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var datosplaca = (Cls_placa)BindingContext;
            // ID 0 is a record never stored, so delete just clears the form.
            if (datosplaca.ID != 0)
            {
                await App.Database.DeletePlacasAsync(datosplaca);
            }
            BindingContext = new Cls_placa();
            lsvDetalle.ItemsSource = await App.Database.GetPlacasAsync();
        }
    }
}
