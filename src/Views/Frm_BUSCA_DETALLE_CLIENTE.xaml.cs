/*
 * Edits one client handed in through detalleCLIENTE. OnAppearing binds the page to that object, so
 * bound fields change it directly; the save handlers persist it with SaveCLIENTESAsync and the
 * delete handlers remove it with DeleteCLIENTESAsync, each then going back one page. Both pairs of
 * handlers do the same thing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LordaTro.Clases;

namespace LordaTro.Views
{
    public partial class Frm_BUSCA_DETALLE_CLIENTE : ContentPage
    {
        public LordaTro.Clases.Cls_CLIENTES detalleCLIENTE;
        public Frm_BUSCA_DETALLE_CLIENTE()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Binding here rather than in the constructor lets the caller set detalleCLIENTE after
            // construction, as an object initializer does.
            BindingContext = detalleCLIENTE;
        }

        async void btnGuardar_Click(object sender, EventArgs a)
        {
            Cls_CLIENTES cliente = (Cls_CLIENTES)this.BindingContext;
            await App.Database.SaveCLIENTESAsync(cliente);
            await Navigation.PopAsync();
        }

        async void btnEliminar_Click(object sender, EventArgs a)
        {
            Cls_CLIENTES cliente = (Cls_CLIENTES)this.BindingContext;
            await App.Database.DeleteCLIENTESAsync(cliente);
            await Navigation.PopAsync();
        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            var cliente = (Cls_CLIENTES)BindingContext;
            await App.Database.SaveCLIENTESAsync(cliente);
            await Navigation.PopAsync();
        }

        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var cliente = (Cls_CLIENTES)BindingContext;
            await App.Database.DeleteCLIENTESAsync(cliente);
            await Navigation.PopAsync();
        }
    }
}
