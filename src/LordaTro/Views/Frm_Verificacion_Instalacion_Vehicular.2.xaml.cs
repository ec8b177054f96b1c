using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LordaTro.Views
{
    public partial class Frm_Verificacion_Instalacion_Vehicular : ContentPage
    {
    }
}
