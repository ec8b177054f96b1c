/*
 * Assigns a fleet, found by the plate typed in TxtBuscarFlota, to the current user's cédula, then
 * refreshes the fleet data and returns to the previous page. Saving needs internet access. It
 * stops with a message when there is no connection or when the plate lookup returns nothing. The
 * bound detallePlaca is not read by save, which takes the text box value directly.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;
using System.Linq;
using Plugin.DeviceInfo;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_AGREGA_PLACA : ContentPage
    {
        


        public Cls_placa detallePlaca;

        public Frm_AGREGA_PLACA()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = detallePlaca;

        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {

            string varCedula = App.UsuarioActualApp.CEDULA;
            string varflota = TxtBuscarFlota.Text;
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // The duration is in milliseconds: 1000 * 10 keeps the toast on screen for ten
                // seconds.
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 1000 * 10);
                return;
            }
            else
            {
                var varplacaexiste = LordaTro.Clases.DB_SQL.ObtenerFlotas(varflota);
                // An empty lookup result means the plate is unknown, so nothing is assigned.
                if (varplacaexiste.Count() == 0)
                {

                    await DisplayAlert("Alert", "Número de placa invalida", "OK");
                    return;
                }

                LordaTro.Clases.DB_SQL.AsignaFlota(varCedula, varflota);

                await DisplayAlert("Alert", "La flota fue asignada correctamente.", "OK");
                TxtBuscarFlota.Text = "";
                // This call is awaited before the page is popped, so navigation waits until this
                // write finishes.
                await LordaTro.Clases.DB_SQL.EscribeFlotasLite(mensaje, varCedula);
                
                await Navigation.PopAsync();
            }




        }

        /// <summary>
        /// This handler only pops the page and deletes nothing.
        /// </summary>
        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }


    }
    
}
