/*
 * Shows a device name and brand given by the caller, then closes with the text typed into
 * txtCedula as its result.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_Validar_Dispositivo : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        private string varDispositivo;
        private string cedula;
        private string varMarca;
        
        public Popup_Validar_Dispositivo()
        {
            InitializeComponent();
        }

        public Popup_Validar_Dispositivo(string varDispositivo, string varMarca)
        {
            InitializeComponent();
            // Only this constructor fills the display labels.
            TxtDispositivo.Text = varDispositivo;
            TxtMarca.Text = varMarca;
        }

        void BtnGuardar(System.Object sender, System.EventArgs e)
        {
            // Null text keeps the popup open with no result.
            if (txtCedula.Text == null)
            {
                return;
            }
            else if(txtCedula.Text!=null)
            {
                // Dismiss closes the popup and hands this string back to the code that showed it.
                Dismiss(txtCedula.Text);
            }
        }
    }
}
