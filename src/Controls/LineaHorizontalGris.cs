/*
 * Draws a horizontal line: a light gray BoxView one unit high that fills the available width.
 */
using Xamarin.Forms;

namespace LordaTro.Lineas
{
    public class LineaHorizontalGris : BoxView
    {
        public LineaHorizontalGris()
        {
            HeightRequest = 1;
            Color = Color.LightGray;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
