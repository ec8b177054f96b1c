/*
 * Popup that asks for one text value in the MIGO entry and returns it through Dismiss, or shows
 * lblError while the entry is empty.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class frmSolicitaMIGO : 
        Popup
    {
        public frmSolicitaMIGO()
        {
           
            this.InitializeComponent();
        }

        void BtnDefinirMIGO(System.Object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(MIGO.Text))
            {
                Dismiss(MIGO.Text);
            }
            else
            {
                lblError.IsVisible = true;
            }
        }

        /// <summary>
        /// Tapping outside yields an empty string, which a confirmed dismissal never returns, so
        /// callers can tell the two apart.
        /// </summary>
        protected override object GetLightDismissResult()
        {
            return "";
        }
    }
}
