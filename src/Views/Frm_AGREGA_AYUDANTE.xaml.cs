/*
 * Edits one helper record: the caller assigns detalleAyudante before showing the page, OnAppearing
 * binds it, and the XAML fields write their values into that object. Save first checks the local
 * database for the typed cédula and runs basic field checks, then stores the bound object and pops
 * back. Delete removes the bound object and pops back.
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
    public partial class Frm_AGREGA_AYUDANTE : ContentPage
    {
        


        /// <summary>
        /// Must be set before the page appears, because OnAppearing copies it into BindingContext
        /// and both handlers cast BindingContext back to Cls_AYUDANTES.
        /// </summary>
        public Cls_AYUDANTES detalleAyudante;

        public Frm_AGREGA_AYUDANTE()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = detalleAyudante;

        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            int varIngresado;
            // Any stored match on the typed cédula blocks the save, even when the page is editing
            // that same helper.
            var varSQLiteayudanteingresada = await App.Database.DevuelveAyudanteIngresada(txtCedula.Text);
            varIngresado = varSQLiteayudanteingresada.Count();
            if (varIngresado != 0 )
            {

                await DisplayAlert("Alert", "Ayudante se encuentra ingresado actualmente.", "OK");
                return;
            }
            else
            {
                // Only a null name is rejected, so an empty string passes this check.
                if (txtNombre.Text == null)
                {
                    await DisplayAlert("Alert", "Debe ingresar nombre del ayudante.", "OK");
                    return;
                }

                // Only the exact text "0" counts as a missing cédula here.
                if (txtCedula.Text == "0")
                {
                    await DisplayAlert("Alert", "Debe ingresar # de cédula.", "OK");
                    return;
                }

                // The bound object already holds the edited field values, so it is saved as it is.
                var datosayudante = (Cls_AYUDANTES)BindingContext;
                await App.Database.SaveayudanteAsync(datosayudante);
                await Navigation.PopAsync();
            }




        }

        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var datosayudante = (Cls_AYUDANTES)BindingContext;
            await App.Database.DeleteayudanteAsync(datosayudante);
            await Navigation.PopAsync();
        }



    }
    public class People
    {
        public string Name { get; set; }
    }
}
