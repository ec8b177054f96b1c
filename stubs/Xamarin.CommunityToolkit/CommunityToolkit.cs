// Stand-in for Xamarin.CommunityToolkit (not available here): popups, ShowPopupAsync and toasts.
// A popup shows on the phone's screen until it calls Dismiss; a toast is recorded and does not wait.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty("Content")]
    public class Popup : Element
    {
        internal TaskCompletionSource<object> Result;

        public View Content
        {
            get => Get<View>();
            set { Set(value); Adopt(value); }
        }
        public Size Size { get; set; }
        public bool IsLightDismissEnabled { get; set; } = true;
        public Color Color { get; set; }
        public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : new Element[] { Content };

        public void Dismiss(object result)
        {
            Host.Popups.Remove(this);
            Result?.TrySetResult(result);
        }

        protected virtual object GetLightDismissResult() => null;

        /// <summary>A tap outside the popup (or back): closes it when light dismiss is enabled.</summary>
        public void LightDismiss()
        {
            if (IsLightDismissEnabled) Dismiss(GetLightDismissResult());
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    using Xamarin.CommunityToolkit.UI.Views;

    public static class NavigationExtensions
    {
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            popup.Result = new TaskCompletionSource<object>();
            popup.Parent = Application.Current;
            Host.Popups.Add(popup);
            return popup.Result.Task;
        }
    }

    public static class PageExtension
    {
        /// <summary>
        /// durationMilliseconds is ignored here; in the toolkit it sets how long the toast stays on
        /// screen.
        /// </summary>
        public static Task DisplayToastAsync(this Page page, string message, int durationMilliseconds = 3000)
        {
            Host.Toasts.Add(message);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class ObservableObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}

namespace Xamarin.CommunityToolkit
{
    public static class Toolkit { }
}
