/*
 * Clears the stored session user and routes whenever it appears, which logs the user out locally.
 * Its two exits both empty the navigation stack and then set a new root page: LOGIN or AppShell.
 * Its binding context is a new LoginViewModel.
 */
using System;
using System.Linq;
using LordaTro.Clases;
using LordaTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginViewModel();
        }

        protected async void GoToLogin(object sender, EventArgs e)
        {
            // ToList copies the stack first, because removing pages while enumerating the live
            // NavigationStack would alter the collection being iterated.
            foreach (var page in Navigation.NavigationStack.ToList())
            {
                if (page != null)
                {
                    Navigation.RemovePage(page);
                }
            }

            Application.Current.MainPage = new LOGIN();
        }

        public async void GoToRoot()
        {

            foreach (var page in Navigation.NavigationStack.ToList())
            {
                if (page != null)
                {
                    Navigation.RemovePage(page);
                }
            }

            Application.Current.MainPage = new AppShell();
        }

        protected override async void OnAppearing()
        {
            var DetalleUsuario = new Cls_USUARIO_SQLITE();
            var DetalleRutas = new Cls_RUTAS();
            await App.Database.DeleteTodas_USUARIO_SQLITE_Async(DetalleUsuario);
            await App.Database.DeleteTodas_Rutas_Async(DetalleRutas);
        }
    }
}
