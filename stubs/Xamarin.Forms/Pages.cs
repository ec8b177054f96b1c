// Stand-in for Xamarin.Forms (not available here): pages, the application, navigation and Shell.
// Alerts go to the host (Xamarin.Forms.StandIn.Host): the phone screen shows them, a test answers them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.StandIn;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void RemovePage(Page page);
        void InsertPageBefore(Page page, Page before);
    }

    public class Page : VisualElement
    {
        internal List<Page> ImplicitStack;

        public string Title { get => Get<string>(); set => Set(value); }
        public FileImageSource Icon { get; set; }
        public FileImageSource IconImageSource { get; set; }
        public Thickness Padding { get; set; }
        public bool IsBusy { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; }
        public INavigation Navigation { get; } = new NavigationProxy();

        public Page() { ToolbarItems = new ElementCollection<ToolbarItem>(this); }

        public override IEnumerable<Element> LogicalChildren => ToolbarItems;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        internal virtual void SendAppearing()
        {
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void SendDisappearing()
        {
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The back button: true when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel)
            => Host.ShowAlert(this, title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Host.ShowAlert(this, title, message, accept, cancel);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => Host.ShowActionSheet(this, title, cancel, destruction, buttons);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get => Get<View>();
            set { Set(value); Adopt(value); }
        }
        public override IEnumerable<Element> LogicalChildren
            => Content == null ? base.LogicalChildren : base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();
        public NavigationPage() { }
        public NavigationPage(Page root) { Stack.Add(root); Adopt(root); }
        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();
        internal override void SendAppearing() { base.SendAppearing(); CurrentPage?.SendAppearing(); }
        /// <summary>
        /// Sets nothing in this stub, unlike Xamarin.Forms, which stores the HasNavigationBar
        /// attached property on the page.
        /// </summary>
        public static void SetHasNavigationBar(BindableObject page, bool value) { }
        /// <summary>
        /// Sets nothing in this stub, unlike Xamarin.Forms, which stores the HasBackButton attached
        /// property on the page.
        /// </summary>
        public static void SetHasBackButton(BindableObject page, bool value) { }
        public override IEnumerable<Element> LogicalChildren => Stack;
    }

    public class ModalPoppingEventArgs : EventArgs
    {
        public ModalPoppingEventArgs(Page modal) { Modal = modal; }
        public Page Modal { get; }
        public bool Cancel { get; set; }
    }

    public class ModalPoppedEventArgs : EventArgs
    {
        public ModalPoppedEventArgs(Page modal) { Modal = modal; }
        public Page Modal { get; }
    }

    public class ModalPushedEventArgs : EventArgs
    {
        public ModalPushedEventArgs(Page modal) { Modal = modal; }
        public Page Modal { get; }
    }

    public class Application : Element
    {
        Page mainPage;
        internal readonly List<Page> Modals = new List<Page>();
        internal bool Started;

        public Application() { Current = this; }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public Page MainPage
        {
            get => mainPage;
            set
            {
                var old = Started ? VisiblePage : null;
                Modals.Clear();
                Host.Popups.Clear();
                mainPage = value;
                Adopt(value);
                if (old != null) old.SendDisappearing();
                if (value != null) Host.Post(() => { if (mainPage == value && Modals.Count == 0) value.SendAppearing(); });
            }
        }

        public event EventHandler<ModalPoppingEventArgs> ModalPopping;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;
        public event EventHandler<ModalPushedEventArgs> ModalPushed;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        /// <summary>What the platform does once the app is loaded.</summary>
        public void SendStart() { Started = true; OnStart(); }
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();

        internal List<Page> CurrentStack
        {
            get
            {
                var root = Modals.Count > 0 ? Modals[Modals.Count - 1] : mainPage;
                return StackOf(root);
            }
        }

        internal static List<Page> StackOf(Page root)
        {
            if (root == null) return new List<Page>();
            if (root is NavigationPage np) return np.Stack;
            if (root is Shell sh) return sh.CurrentStack;
            return root.ImplicitStack ?? (root.ImplicitStack = new List<Page> { root });
        }

        /// <summary>The page the user sees (popups aside).</summary>
        public Page VisiblePage => CurrentStack.LastOrDefault();

        internal async Task PushModal(Page page)
        {
            var old = VisiblePage;
            Modals.Add(page);
            Adopt(page);
            old?.SendDisappearing();
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
            page.SendAppearing();
            await Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = Modals[Modals.Count - 1];
            var args = new ModalPoppingEventArgs(page);
            ModalPopping?.Invoke(this, args);
            if (args.Cancel) return Task.FromResult<Page>(null);
            Modals.RemoveAt(Modals.Count - 1);
            page.SendDisappearing();
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            VisiblePage?.SendAppearing();
            return Task.FromResult(page);
        }
    }

    sealed class NavigationProxy : INavigation
    {
        static Application App => Application.Current;

        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                var root = App.Modals.Count > 0 ? App.Modals.Last() : App.MainPage;
                var stack = Application.StackOf(root).ToList();
                if (root is Shell && stack.Count > 0) stack[0] = null;
                return stack;
            }
        }

        public IReadOnlyList<Page> ModalStack => App.Modals.ToList();
        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The animated flag is ignored here, and page events fire at once; Xamarin.Forms animates
        /// the transition when it is true.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            var stack = App.CurrentStack;
            var old = stack.LastOrDefault();
            stack.Add(page);
            page.Parent = old?.Parent ?? App;
            old?.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            var stack = App.CurrentStack;
            if (stack.Count < 2) return Task.FromResult<Page>(null);
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            page.SendDisappearing();
            stack.Last().SendAppearing();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync()
        {
            var stack = App.CurrentStack;
            if (stack.Count < 2) return Task.CompletedTask;
            var top = stack.Last();
            stack.RemoveRange(1, stack.Count - 1);
            top.SendDisappearing();
            stack[0].SendAppearing();
            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page page) => App.PushModal(page);
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
        public Task<Page> PopModalAsync() => App.PopModal();
        public Task<Page> PopModalAsync(bool animated) => App.PopModal();

        public void RemovePage(Page page)
        {
            var stack = App.CurrentStack;
            if (stack.Count > 0 && stack[0] == page) throw new InvalidOperationException("Cannot remove root page.");
            stack.Remove(page);
        }

        public void InsertPageBefore(Page page, Page before)
        {
            var stack = App.CurrentStack;
            stack.Insert(stack.IndexOf(before), page);
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => registered[typeof(T)] = typeof(T);
        public static void Register<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface
            => registered[typeof(TInterface)] = typeof(TImpl);
        public static void RegisterSingleton<T>(T instance) where T : class => instances[typeof(T)] = instance;

        /// <summary>
        /// This stub finds only types given to Register or RegisterSingleton, whereas Xamarin.Forms
        /// also finds implementors named by assembly DependencyAttribute entries.
        /// </summary>
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            if (instances.TryGetValue(typeof(T), out var o)) return (T)o;
            var impl = registered.TryGetValue(typeof(T), out var t) ? t
                : registered.Values.FirstOrDefault(x => typeof(T).IsAssignableFrom(x));
            if (impl == null) return null;
            var created = (T)Activator.CreateInstance(impl);
            if (fetchTarget == DependencyFetchTarget.GlobalInstance) instances[typeof(T)] = created;
            return created;
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        /// <summary>
        /// Always "Android" in this stub, whereas Xamarin.Forms reports the platform the app
        /// actually runs on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static void BeginInvokeOnMainThread(Action action) => Host.Post(action);
    }

    // ---------------------------------------------------------------- Shell

    public class ShellNavigationState
    {
        public ShellNavigationState(string location) { Location = location; }
        public string Location { get; }
        public static implicit operator ShellNavigationState(string location) => new ShellNavigationState(location);
    }

    public class BaseShellItem : Element
    {
        public string Title { get => Get<string>(); set => Set(value); }
        public string Route { get; set; }
        public FileImageSource Icon { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool FlyoutItemIsVisible { get; set; } = true;
    }

    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        internal readonly List<Page> Stack = new List<Page>();
        public DataTemplate ContentTemplate { get; set; }
        public object Content { get; set; }

        internal Page Page
        {
            get
            {
                if (Stack.Count == 0)
                {
                    var page = Content as Page ?? (Page)ContentTemplate.CreateContent();
                    if (Title == null) Title = page.Title;
                    Stack.Add(page);
                    Adopt(page);
                }
                return Stack[0];
            }
        }
    }

    [ContentProperty("Items")]
    public class FlyoutItem : BaseShellItem
    {
        public FlyoutItem() { Items = new ElementCollection<ShellContent>(this); }
        public IList<ShellContent> Items { get; }
        public override IEnumerable<Element> LogicalChildren => Items;
    }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        ShellContent current;

        public Shell() { Items = new ElementCollection<Element>(this); }

        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<Element> Items { get; }
        public override IEnumerable<Element> LogicalChildren => Items;
        /// <summary>
        /// Sets nothing in this stub, unlike Xamarin.Forms, which stores the NavBarIsVisible
        /// attached property.
        /// </summary>
        public static void SetNavBarIsVisible(BindableObject obj, bool value) { }
        /// <summary>
        /// Sets nothing in this stub, unlike Xamarin.Forms, which stores the FlyoutBehavior
        /// attached property.
        /// </summary>
        public static void SetFlyoutBehavior(BindableObject obj, FlyoutBehavior value) { }
        public FlyoutBehavior FlyoutBehavior { get; set; }
        public bool FlyoutIsPresented { get; set; }

        /// <summary>Every ShellContent, in flyout order.</summary>
        public IEnumerable<ShellContent> Contents
            => Items.SelectMany(i => i is FlyoutItem f ? f.Items : i is ShellContent c ? new[] { c } : Enumerable.Empty<ShellContent>());

        /// <summary>The flyout: its visible entries, content or menu item.</summary>
        public IEnumerable<BaseShellItem> FlyoutEntries
            => Items.SelectMany(i => i is FlyoutItem f ? f.Items.Cast<BaseShellItem>()
                                   : i is BaseShellItem b ? new[] { b }
                                   : Enumerable.Empty<BaseShellItem>())
                    .Where(b => b.IsVisible && b.FlyoutItemIsVisible);

        public IEnumerable<MenuItem> MenuItems => Items.OfType<MenuItem>();

        public ShellContent CurrentItem
        {
            get => current ?? (current = Contents.FirstOrDefault());
            set => current = value;
        }

        internal List<Page> CurrentStack
        {
            get { var c = CurrentItem; return c == null ? new List<Page>() : EnsureStack(c); }
        }

        static List<Page> EnsureStack(ShellContent c) { _ = c.Page; return c.Stack; }

        internal override void SendAppearing() { base.SendAppearing(); CurrentStack.LastOrDefault()?.SendAppearing(); }

        /// <summary>Opens a flyout entry, as a tap on it does.</summary>
        public void Open(ShellContent content)
        {
            var old = Application.Current.VisiblePage;
            current = content;
            EnsureStack(content);
            if (content.Stack.Count > 1) content.Stack.RemoveRange(1, content.Stack.Count - 1);
            if (old != content.Page) old?.SendDisappearing();
            content.Page.SendAppearing();
        }

        /// <summary>
        /// This stub matches only a route set on a ShellContent, compared ignoring case, and treats
        /// any query string as part of the route, whereas Xamarin.Forms also handles query
        /// parameters and routes registered with Routing.RegisterRoute.
        /// </summary>
        public Task GoToAsync(ShellNavigationState state)
        {
            var route = state.Location.TrimStart('/');
            var target = Contents.FirstOrDefault(c => string.Equals(c.Route, route, StringComparison.OrdinalIgnoreCase));
            if (target == null) throw new ArgumentException("unable to figure out route for: " + state.Location);
            Open(target);
            return Task.CompletedTask;
        }

        public Task GoToAsync(ShellNavigationState state, bool animate) => GoToAsync(state);
    }

    public enum FlyoutBehavior { Disabled, Flyout, Locked }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Xamarin.Forms.Internals
{
    public static class Profile
    {
        public static void FrameBegin(string name = "") { }
        public static void FrameEnd(string name = "") { }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}
