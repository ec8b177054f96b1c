using System;
using LordaTro.Clases;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_Popup_Impresiones : Popup
    {
        public ClsCantidadImpresiones Data { get; set; }
        public Frm_Popup_Impresiones(string varTramiteResultado)
        {
            InitializeComponent();
            // Only the exact, case-sensitive "SI" pre-toggles TRAMITE; any other value leaves the
            // switch as the XAML sets it.
            if (varTramiteResultado=="SI")
            {
                TRAMITE.IsToggled = true;
            }
        }
        private async void BtnImprimir(object sender, EventArgs e)
        {
            //Comment:Here the Original value should be true all times due to is required 
            Data = new ClsCantidadImpresiones();
            Data.Original = Original.IsToggled;
            Data.Copia = COPIA.IsToggled;
            Data.CopiaDos = COPIA_DOS.IsToggled;
            Data.Tramite = TRAMITE.IsToggled;
            //Comment:Here dismiss the popup and return its data in the event button clicked
            Dismiss(Data);
        }
        /// <summary>
        /// Tapping outside closes the popup with an empty string instead of a
        /// ClsCantidadImpresiones, so callers must check the result type.
        /// </summary>
        protected override object GetLightDismissResult()
        {
            return "";
        }
    }
}
