// Stand-in for Xamarin.Forms (not available here): controls and layouts. They store what the app writes,
// raise the events the app relies on (TextChanged, SelectedIndexChanged, Toggled, CheckedChanged,
// ItemSelected, Clicked) and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A list whose items become logical children of an owner element.</summary>
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element e) owner.Adopt(e);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class Label : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public FormattedString FormattedText
        {
            get => Get<FormattedString>();
            set { Set(value); Adopt(value); }
        }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Color TextColor { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
        public override IEnumerable<Element> LogicalChildren => FormattedText == null ? base.LogicalChildren : new[] { FormattedText };
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        public FormattedString() { Spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans { get; }
        public override IEnumerable<Element> LogicalChildren => Spans;
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    public class Span : Element
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public double FontSize { get; set; }
    }

    public class InputView : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "Text";
        public string Text
        {
            get => Get<string>();
            set
            {
                var old = Text;
                if (!Set(value) || old == value) return;
                TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public Color TextColor { get; set; }
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public bool IsReadOnly { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextTransform TextTransform { get; set; }
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
        public ReturnType ReturnType { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Editor : InputView { }

    public class SearchBar : InputView
    {
        public event EventHandler SearchButtonPressed;
        public void OnSearchButtonPressed() => SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }

    public class Button : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public int CornerRadius { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public ImageSource ImageSource { get; set; }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ImageButton : View
    {
        public ImageSource Source { get; set; }
        public ICommand Command { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public int CornerRadius { get; set; }
        public Thickness Padding { get; set; }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            // The command always receives null in this stub, whereas Xamarin.Forms' ImageButton
            // passes its CommandParameter.
            Command?.Execute(null);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get => Get(false); set => Set(value); }
        public Color Color { get; set; }
    }

    public class Switch : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "IsToggled";
        public bool IsToggled
        {
            get => Get(false);
            set { if (Set(value)) Toggled?.Invoke(this, new ToggledEventArgs(value)); }
        }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckBox : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "IsChecked";
        public bool IsChecked
        {
            get => Get(false);
            set { if (Set(value)) CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value)); }
        }
        public Color Color { get; set; }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class DatePicker : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "Date";
        public DateTime Date
        {
            get => Get(DateTime.Today);
            set
            {
                var old = Date;
                // The date is not clamped to MinimumDate and MaximumDate in this stub, whereas
                // Xamarin.Forms coerces it into that range.
                if (Set(value.Date) && old != value.Date) DateSelected?.Invoke(this, new DateChangedEventArgs(old, value.Date));
            }
        }
        public DateTime MinimumDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime MaximumDate { get; set; } = new DateTime(2100, 12, 31);
        public string Format { get; set; } = "d";
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class TimePicker : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "Time";
        public TimeSpan Time { get => Get<TimeSpan>(); set => Set(value); }
    }

    public class Picker : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "SelectedIndex" || property == "SelectedItem";
        readonly ObservableCollection<string> items = new ObservableCollection<string>();
        IList itemsSource;

        public string Title { get; set; }
        public Color TitleColor { get; set; }
        public Color TextColor { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public IList<string> Items => items;
        public BindingBase ItemDisplayBinding { get; set; }

        public IList ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged o) o.CollectionChanged -= SourceChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged n) n.CollectionChanged += SourceChanged;
                ResetItems();
            }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => ResetItems();

        void ResetItems()
        {
            items.Clear();
            if (itemsSource != null)
                foreach (var i in itemsSource) items.Add(DisplayOf(i));
            if (SelectedIndex >= items.Count) SelectedIndex = items.Count - 1;
            else UpdateSelectedItem();
        }

        string DisplayOf(object item)
        {
            if (ItemDisplayBinding is Binding b && b.TryRead(item, out var v)) return v?.ToString();
            return item?.ToString();
        }

        public int SelectedIndex
        {
            get => Get(-1);
            set
            {
                value = Math.Max(-1, Math.Min(value, items.Count - 1));
                if (!Set(value)) return;
                UpdateSelectedItem();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void UpdateSelectedItem()
        {
            int i = SelectedIndex;
            Set(i < 0 ? null : itemsSource != null ? itemsSource[i] : items[i], nameof(SelectedItem));
        }

        public object SelectedItem
        {
            get => Get<object>();
            set
            {
                if (!Set(value)) return;
                SelectedIndex = itemsSource != null ? itemsSource.IndexOf(value) : items.IndexOf(value?.ToString());
            }
        }

        public event EventHandler SelectedIndexChanged;
    }

    public class Layout : View
    {
        public Thickness Padding { get; set; }
        public bool IsClippedToBounds { get; set; }
    }

    [ContentProperty("Children")]
    public class Layout<T> : Layout where T : View
    {
        public Layout() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; }
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        static readonly Dictionary<BindableObject, int> rows = new Dictionary<BindableObject, int>();
        public static void SetRow(BindableObject bindable, int value) => rows[bindable] = value;
        public static int GetRow(BindableObject bindable) => rows.TryGetValue(bindable, out var r) ? r : 0;
    }

    public sealed class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
    public sealed class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }
    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get => Get<View>();
            set { Set(value); Adopt(value); }
        }
        public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : new Element[] { Content };
    }

    public class Frame : ContentView
    {
        public float CornerRadius { get; set; }
        public bool HasShadow { get; set; }
        public Color BorderColor { get; set; }
        public Color OutlineColor { get; set; }
    }

    public class ScrollView : ContentView
    {
        public ScrollOrientation Orientation { get; set; }
    }

    public class SwipeView : ContentView
    {
        public SwipeItems RightItems
        {
            get => Get<SwipeItems>();
            set { Set(value); Adopt(value); }
        }
        public SwipeItems LeftItems
        {
            get => Get<SwipeItems>();
            set { Set(value); Adopt(value); }
        }
        public override IEnumerable<Element> LogicalChildren
            => base.LogicalChildren.Concat(new Element[] { LeftItems, RightItems }.Where(x => x != null));
    }

    [ContentProperty("Items")]
    public class SwipeItems : Element
    {
        public SwipeItems() { Items = new ElementCollection<SwipeItem>(this); }
        public IList<SwipeItem> Items { get; }
        public SwipeMode Mode { get; set; }
        public override IEnumerable<Element> LogicalChildren => Items;
    }

    public class MenuItem : Element
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public ImageSource IconImageSource { get; set; }
        public ImageSource Icon { get; set; }
        public ICommand Command { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Clicked;
        public void SendClicked()
        {
            // The command always receives null in this stub, whereas Xamarin.Forms' MenuItem
            // passes its CommandParameter.
            Command?.Execute(null);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SwipeItem : MenuItem
    {
        public Color BackgroundColor { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> factory;
        public DataTemplate(Func<object> loadTemplate) { factory = loadTemplate; }
        public DataTemplate(Type type) { Type = type; factory = () => Activator.CreateInstance(type); }
        public Type Type { get; }
        public object CreateContent() => factory();
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get => Get<View>();
            set { Set(value); Adopt(value); }
        }
        public override IEnumerable<Element> LogicalChildren => View == null ? base.LogicalChildren : new Element[] { View };
    }

    public class TextCell : Cell
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public string Detail { get => Get<string>(); set => Set(value); }
        public Color TextColor { get; set; }
        public Color DetailColor { get; set; }
    }

    public class ListView : View
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == "SelectedItem";
        IEnumerable itemsSource;
        readonly List<Cell> cells = new List<Cell>();

        public DataTemplate ItemTemplate { get; set; }
        public bool HasUnevenRows { get; set; }
        public int RowHeight { get; set; }
        public object Header { get; set; }
        public object Footer { get; set; }
        public Color SeparatorColor { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public bool IsRefreshing { get => Get(false); set => Set(value); }
        public bool IsPullToRefreshEnabled { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                cells.Clear();
                Set<object>(null, nameof(SelectedItem));
            }
        }

        /// <summary>The rows as the screen shows them: one cell per item, built from the template with the item as BindingContext.</summary>
        public IReadOnlyList<Cell> Rows
        {
            get
            {
                var list = itemsSource?.Cast<object>().ToList() ?? new List<object>();
                if (cells.Count != list.Count || cells.Where((c, i) => !ReferenceEquals(c.BindingContext, list[i])).Any())
                {
                    cells.Clear();
                    foreach (var item in list)
                    {
                        var cell = ItemTemplate?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
                        cell.Parent = this;
                        cell.BindingContext = item;
                        cells.Add(cell);
                    }
                }
                return cells;
            }
        }

        public object SelectedItem
        {
            get => Get<object>();
            set
            {
                if (!Set(value)) return;
                int index = itemsSource?.Cast<object>().ToList().IndexOf(value) ?? -1;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value, index));
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>What a tap on a row does: select it (ItemSelected) and report the tap.</summary>
        public void TapRow(int index)
        {
            var item = itemsSource.Cast<object>().ElementAt(index);
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        public void BeginRefresh() => IsRefreshing = true;
        public void EndRefresh() => IsRefreshing = false;
        public override IEnumerable<Element> LogicalChildren => cells;
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public sealed class ResourceDictionary : Dictionary<string, object> { }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) { this.execute = _ => execute(); }
        public Command(Action<object> execute) { this.execute = execute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
