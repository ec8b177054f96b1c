/*
 * Shows the latest bill and coin records for a chosen company code in a list view. Each company
 * button sets a fixed code, takes the adjusted date from App.Database, awaits
 * DevuelveUltimoBilletes for that date and code, then binds the result to lsvDetalle and shows the
 * code in the compania label. A separate button opens FrmBilletesMonedas.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Lista_Billetes_Monedas : ContentPage
    {
        public List<ClsBilletesMonedas> ItemsDetalles { get; set; }
        /// <summary>
        /// Holds the latest query result; each company button replaces it and binds it again.
        /// </summary>
        List<ClsBilletesMonedas> list = new List<ClsBilletesMonedas>();
        public Frm_Lista_Billetes_Monedas()
        {
            
            InitializeComponent();
        }
        private async void btntom(object sender, EventArgs e)
        {
            // The other company handlers differ only in this code.
            string VARCOMPANIA = "01";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            list= await App.Database.DevuelveUltimoBilletes(fecha, VARCOMPANIA);
            // ItemsSource gets the new list object, so the list view shows the new rows.
            lsvDetalle.ItemsSource = list;
            compania.Text = VARCOMPANIA;
            base.OnAppearing();
        }

        private async void btncilza(object sender, EventArgs e)
        {
            string VARCOMPANIA = "02";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            list = await App.Database.DevuelveUltimoBilletes(fecha, VARCOMPANIA);
            lsvDetalle.ItemsSource = list;
            compania.Text = VARCOMPANIA;
            base.OnAppearing();
        }

        private void lsvDetalle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            
        }
       
        private async void btnGO(object sender, EventArgs e)
        {
            // Pushes onto the navigation stack, so going back returns to this page.
            await Navigation.PushAsync(new FrmBilletesMonedas());
        }

        private async void btnSGas(object sender, EventArgs e)
        {
            string VARCOMPANIA = "06";
            DateTime fecha = App.Database.GetAdjustedDateTime();
            list = await App.Database.DevuelveUltimoBilletes(fecha, VARCOMPANIA);
            lsvDetalle.ItemsSource = list;
            compania.Text = VARCOMPANIA;
            base.OnAppearing();
        }
    }
}
