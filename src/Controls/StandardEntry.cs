/*
 * Adds border color, thickness, corner radius and padding to Entry as plain properties, which
 * raise no change notification.
 */
using Xamarin.Forms;

namespace LordaTro.Controls
{
    public class StandardEntry : Entry
    {
        public Color BorderColor { get; set; }
        public int BorderThickness { get; set; }
        public int CornerRadius { get; set; }
        public Thickness Padding { get; set; }
    }
}
