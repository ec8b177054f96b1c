// Stand-in for Rg.Plugins.Popup (not available here): PopupPage as a plain page with content, shown
// through the app's modal navigation.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public sealed class PopupNavigation
    {
        PopupNavigation() { }
        public static PopupNavigation Instance { get; } = new PopupNavigation();
        /// <summary>
        /// This stub pushes onto the modal stack; Rg.Plugins.Popup shows popups in its own layer,
        /// outside that stack.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
            => Application.Current.MainPage.Navigation.PushModalAsync(page, animate);
        public Task PopAsync(bool animate = true)
            => Application.Current.MainPage.Navigation.PopModalAsync(animate);
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);
        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);
    }
}
