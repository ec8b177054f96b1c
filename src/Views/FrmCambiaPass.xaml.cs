/*
 * Lets a user change their password: the save handler checks the current credentials, checks that
 * the new password was typed the same twice, stores it, syncs users and returns to the login
 * route.
 */
using System;
using System.Linq;
using LordaTro.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmCambiaPass : ContentPage
    {
        public FrmCambiaPass()
        {
            InitializeComponent();
        }
        private async void btnGuardar(object sender, EventArgs e)
        {
            string varCedula = this.TxtCedula.Text;
            string varPass = this.TxtPassViejo.Text;
            string VarNewPass = this.TxtPassNuevo.Text;

            // An empty result means no user matches this cédula and current password, so nothing
            // is changed.
            var Lista = await App.Database.DevuelveUsuarioValido(varCedula, varPass);
            if (Lista.Count() == 0)
            {
                await DisplayAlert("Alert", "Usuario o contraseña actual inválidos", "OK");
                return;
            }
            // This runs only after the credentials pass, so a wrong current password is reported
            // first.
            if (this.TxtPassNuevo.Text != this.TxtPassConfirmar.Text)
            {
                await DisplayAlert("Alert", "Las contraseñas no coinciden, favor verificar.", "OK");
                return;
            }
            DB_SQL.ActualizaPass(varCedula, varPass, VarNewPass);
            await DisplayAlert("Alert", "La nueva contraseña se guardó correctamente.", "OK");
            await DB_SQL.SINCRONIZAUSUARIOSAsync(mensaje);
            // The route starts with // and so is absolute, not pushed onto the current page stack.
            await Shell.Current.GoToAsync("//LoginPage");
        }
    }
}
