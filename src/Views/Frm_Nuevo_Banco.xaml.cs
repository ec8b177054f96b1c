/*
 * The constructor sets no BindingContext. Save casts whatever is bound to Cls_lista_Bancos, stores
 * it through SincronizaListaBancosAsync with no field checks, then pops the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Nuevo_Banco : ContentPage
    {
        public Frm_Nuevo_Banco()
        {
            InitializeComponent();
        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            var banco = (Cls_lista_Bancos)BindingContext;
            await App.Database.SincronizaListaBancosAsync(banco);
            await Navigation.PopAsync();
        }
    }
}
