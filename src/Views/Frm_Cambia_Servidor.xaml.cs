/*
 * A settings page that saves a server address or an hour count to the local database through
 * App.Database, then shows an alert and kills the current process. Each save first deletes all
 * stored rows of that kind and then inserts one new row. The main-server button only deletes and
 * saves nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LordaTro.Clases;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Cambia_Servidor : ContentPage
    {
        public Frm_Cambia_Servidor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty or whitespace-only input stops here, before any database call, so the stored
        /// server stays unchanged.
        /// </summary>
        async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtServidor.Text))
            {
                await DisplayAlert("Alert", "Debe ingresar la IP del servidor secundario.", "OK");
                return;
            }

            Cls_Conexion Detalle = new Cls_Conexion();
            Detalle.SERVIDOR = txtServidor.Text;

            // The delete runs before the save so the new row is the only one left. Because
            // DisplayAlert is awaited, the process is killed only after the user dismisses it.
            await App.Database.DeleteTodasServidoresAsync();
            await App.Database.SaveServidoresAsync(Detalle);
            await DisplayAlert("Alert", "Favor cerrar la aplicación para terminar con la configuración del nuevo servidor.", "OK");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        async void BtnServerPrincipal(object sender, EventArgs e)
        {
            // Clears the stored server rows without adding one, so the server table is left empty.
            await App.Database.DeleteTodasServidoresAsync();
            await DisplayAlert("Alert", "Favor cerrar la aplicación para terminar con la configuración del servidor principal.", "OK");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        async void BtnServerICE(object sender, EventArgs e)
        {
            Cls_Conexion Detalle = new Cls_Conexion();
            // Uses a fixed address instead of user input. The delete, save and kill steps match
            // the save button.
            Detalle.SERVIDOR = "203.0.113.107";

            await App.Database.DeleteTodasServidoresAsync();
            await App.Database.SaveServidoresAsync(Detalle);
            await DisplayAlert("Alert", "Favor cerrar la aplicación para terminar con la configuración del nuevo servidor.", "OK");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        void MuestaCambioHora(object sender, CheckedChangedEventArgs e)
        {
            // The hour menu shows only while the checkbox is checked and hides when it is
            // unchecked.
            if (CheHoras.IsChecked == true)
            {
                MuestraMenuHoras.IsVisible = true;
                return;
            }

            MuestraMenuHoras.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
            // Refills the field from App.CantidadHoras each time the page appears.
            txtCantidadHoras.Text = App.CantidadHoras.ToString();
        }

        async void BtnGuadarCambioHoras(object sender, EventArgs e)
        {
            Cls_Actualiza_Hora Detalle = new Cls_Actualiza_Hora();

            try
            {
                // int.Parse throws on empty, non-numeric or out-of-range text. For example "abc"
                // or "99999999999" shows the alert and returns before the stored hours are
                // deleted. Negative text such as "-3" parses and is saved.
                Detalle.CantidadHoras = int.Parse(txtCantidadHoras.Text);
            }
            catch
            {
                await DisplayAlert("Alert", "Valor invalido.", "OK");
                return;
            }

            await App.Database.DeleteTodasHorasAsync();
            await App.Database.SaveCantidadHorasAsync(Detalle);
            await DisplayAlert("Alert", "El registro se actualizo correctamente, La aplicación se cerrará para terminar con la configuración.", "OK");
            // The process ends here, so the return below it is never reached.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            return;
        }
    }
}
