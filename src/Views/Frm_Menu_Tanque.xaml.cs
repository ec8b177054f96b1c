/*
 * Shows tank records loaded from the app database in a list and reloads them each time the page
 * appears. Selecting a row opens a registration page for that record. The load handler writes the
 * entered tank serial through DB_SQL and then refreshes the list.
 */
using System;
using LordaTro.Clases;
using LordaTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Menu_Tanque : ContentPage
    {
        Frm_BUSCA_CLIENTES _myModalPage;
        Cls_CLIENTES ClienteActual = new Cls_CLIENTES();

        public Frm_Menu_Tanque()
        {
            InitializeComponent();

        }

        protected override async void OnAppearing()
        {
            // Reloading here picks up changes made on the registration page once navigation
            // returns.
            lsvDetalle.ItemsSource = await App.Database.GetTanques();
            base.OnAppearing();

        }

        void lsvDetalle_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {

            if (e.SelectedItem!= null) 
            {
                NavegarDetalle(e.SelectedItem as Cls_Registra_Tanque);
            }
        }

        private void NavegarDetalle(Cls_Registra_Tanque detalle)
        {
            var paginaDetalle = new Frm_Registro_Tanque();
            // The record is assigned before the push, so the detail page has it when shown.
            paginaDetalle.RegistroTanque = detalle;

            Navigation.PushAsync(paginaDetalle);
        }

        private async void cargaTanque (object sender, EventArgs e)
        {
            await DB_SQL.EscribetanqueSerie(mensaje, serieTanque.Text);
            // Requerying after the write makes the new serial appear.
            lsvDetalle.ItemsSource = await App.Database.GetTanques();
        }
    }
}
