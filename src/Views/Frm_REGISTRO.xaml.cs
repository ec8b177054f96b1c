/*
 * Edits one Cls_USUARIOS record held as the page's BindingContext, then saves or deletes it
 * through App.Database and returns to the previous page.
 */
using System;

using LordaTro.Clases;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_REGISTRO : ContentPage
    {
        public Frm_REGISTRO()
        {
            InitializeComponent();
            // Starts with a new, empty record, which the page's bindings fill in before a button
            // reads it back.
            BindingContext = new Cls_USUARIOS();
        }

        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            var cls_usuario = (Cls_USUARIOS)BindingContext;
            await App.Database.SaveUSUARIOSAsync(cls_usuario);
            // Returns to the previous page only after the save has finished.
            await Navigation.PopAsync();
        }

        async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var cls_usuario = (Cls_USUARIOS)BindingContext;
            await App.Database.DeleteUSUARIOSAsync(cls_usuario);
            await Navigation.PopAsync();
        }
    }
}
