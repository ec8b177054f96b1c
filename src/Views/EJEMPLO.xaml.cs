/*
 * Maintenance page over the local SQLite data: each time it appears it clears the password box,
 * hides the menu and lists the stored users. Typing the support password reveals the menu, whose
 * handlers delete the user record, empty the data tables, drop the structure, open the catalog
 * viewer or go to the password change page, the last only with internet access.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EJEMPLO : ContentPage
    {
        public EJEMPLO()
        {
            InitializeComponent();

        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Resetting here means returning to the page hides the menu again and asks for the
            // password anew.
            txtContrasena.Text = "";
            menu.IsVisible = false;
            lsvDetalle.ItemsSource = await App.Database.Get_USUARIO_SQLITE_Async();

        }

        async void borrarUsuario(object sender, EventArgs e)
        {
            if (await DisplayAlert("Pregunta?", $"Desea borrar  ", "si", "No"))
            {
                // The cast throws if the page's BindingContext holds another type.
                Cls_USUARIO_SQLITE misdatos = (Cls_USUARIO_SQLITE)BindingContext;
                await App.Database.DeleteTodas_USUARIO_SQLITE_Async(misdatos);

                lsvDetalle.ItemsSource = await App.Database.Get_USUARIO_SQLITE_Async();
            }
        }

        async void borrar(object sender, EventArgs e)
        {
            if (await DisplayAlert("Pregunta?", $"Desea borrar  ", "si", "No"))
            {
                Cls_USUARIO_SQLITE misdatos = (Cls_USUARIO_SQLITE)BindingContext;
                await App.Database.DeleteTodas_USUARIO_SQLITE_Async(misdatos);

                // Each delete is awaited, so the tables are emptied one after another and a
                // failure stops the rest.
                await App.Database.DeleteTodasRUTASAsync();
                await App.Database.DeleteTodasUSUARIOSAsync();
                await App.Database.DeleteTodasCLIENTESAsync();
                await App.Database.DeleteTodasPRECIOAsync();
                await App.Database.DeleteTodasENCABEZADOAsync();
                await App.Database.DeleteTodasDetalleFacturaAsync();
                await App.Database.DeleteTodasFORMA_PAGOAsync();

                // Reloading the list shows the user table as it is after all the deletes.
                lsvDetalle.ItemsSource = await App.Database.Get_USUARIO_SQLITE_Async();





            }
        }
        async void borrartablas(object sender, EventArgs e)
        {
            await App.Database.BorrarEstructura();

           
        }


        async void BtnMostrar(object sender, EventArgs e)
        {
            // Se compara el SHA-256 de lo escrito con el de la contraseña de soporte
            using (var sha = SHA256.Create())
            if (BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(txtContrasena.Text ?? ""))).Replace("-", "") == "734CAF802B2C7F03DF9740DEBCCA2BE9ECAAF823FE306BB6A1748F0CA8FAD919")
            {
                // The menu stays visible until the next OnAppearing hides it.
                menu.IsVisible = true;
            }
            else
            {
                await DisplayAlert("Error", "Contraseña incorrecta", "OK");
            }
        }

        void VerCatalogos(object sender, EventArgs e)
        {
            frmVerCatalogos frmConsultas = new frmVerCatalogos();
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(frmConsultas);
        }

        async void BtnActualizarContrasena(object sender, EventArgs e)
        {
            var current = Connectivity.NetworkAccess;
            //si no hay internet no va a ningun sitio
            if (current != NetworkAccess.Internet)
            {
                // The toast lasts 10000 ms, and the return keeps the page from navigating offline.
                await this.DisplayToastAsync("No hay Internet Verifique Conexión", 10000); return;
            }
            await Navigation.PushAsync(new FrmCambiaPass());
        }

    }
}
