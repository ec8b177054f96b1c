/*
 * Code-behind for a Xamarin.Forms page whose content comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Frm_CambioContadores : ContentPage
    {
        public Frm_CambioContadores()
        {
            // Builds the XAML-declared controls; named elements are unset before this runs.
            InitializeComponent();
        }
    }
}
