/*
 * Binds the form to a new Cls_Clientes_LordaTro; saving stamps the current user's RUTA on it,
 * stores it through App.Database and pops back to the previous page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_New_Cliente : ContentPage
    {
        public Frm_New_Cliente()
        {
            InitializeComponent();
            BindingContext = new Cls_Clientes_LordaTro();
        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            var datoscliente = (Cls_Clientes_LordaTro)BindingContext;
            datoscliente.RUTA = App.UsuarioActualApp.RUTA;
            await App.Database.SaveClienteLordaTroAsync(datoscliente);
            await Navigation.PopAsync();
        }
    }
}
