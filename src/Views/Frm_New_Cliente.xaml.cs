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
            if (string.IsNullOrWhiteSpace(datoscliente.NOMBRE))
            {
                await DisplayAlert("Alert", "Debe ingresar nombre del cliente.", "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(datoscliente.IDENTIFICACION))
            {
                await DisplayAlert("Alert", "Debe ingresar # de identificación.", "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(datoscliente.TELEFONO))
            {
                await DisplayAlert("Alert", "Debe ingresar # de teléfono.", "OK");
                return;
            }

            datoscliente.RUTA = App.UsuarioActualApp.RUTA;
            await App.Database.SaveClienteLordaTroAsync(datoscliente);
            await Navigation.PopAsync();
        }
    }
}
