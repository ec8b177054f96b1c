/*
 * Each handler pushes a new instance of another page onto the Navigation stack, where it stays
 * above this page until popped.
 */
using DevExpress.XamarinForms.Editors;
using System;
using LordaTro.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_MANTENIMIENTOS : ContentPage
    {
    public Frm_MANTENIMIENTOS()
        {
            // Builds the controls declared in the XAML, so it must run before any code here
            // touches them.
            InitializeComponent();

        }

        protected async void btnAyu(object sender, EventArgs e)
        {

            // Creating a new page on every call means nothing entered there carries over between
            // visits.
            await Navigation.PushAsync(new Frm_MTN_AYUDANTES());       
        }

        protected async void btnPlaca(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new Frm_MTN_PLACAS());
        }

        protected async void btnBanco(object sender, EventArgs e)
        {

        }
        private async void btnCliente(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new Frm_New_Cliente());
        }
    }
}
