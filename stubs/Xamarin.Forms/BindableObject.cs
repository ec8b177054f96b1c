// Stand-in for Xamarin.Forms (not available here): bindable objects, elements, bindings and value types.
// Plain and non-rendering: properties store what the app writes so it can read it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public class BindableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Values live in this dictionary keyed by CLR property name; Xamarin.Forms keeps them per
        /// BindableProperty through GetValue and SetValue, which this stub does not offer.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal readonly List<KeyValuePair<PropertyInfo, Binding>> Bindings = new List<KeyValuePair<PropertyInfo, Binding>>();
        object bindingContext;
        bool bindingContextSet;
        bool applying;

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>(T defaultValue = default, [CallerMemberName] string name = null)
            => values.TryGetValue(name, out var v) ? (T)v : defaultValue;

        protected bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            // An unset property holds its default: setting the default again changes nothing.
            var old = values.TryGetValue(name, out var stored) ? stored : GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)?.GetValue(this);
            values[name] = value;
            if (Equals(old, value)) return false;
            OnPropertyChanged(name);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (applying) return;
            foreach (var b in Bindings)
                if (b.Key.Name == propertyName && (b.Value.Mode == BindingMode.TwoWay || b.Value.Mode == BindingMode.OneWayToSource))
                    b.Value.WriteBack(BindingContext, b.Key.GetValue(this));
        }

        internal virtual BindableObject InheritedContextSource => null;

        /// <summary>Whether a {Binding} without Mode on this property is two-way, as in Xamarin.Forms.</summary>
        protected internal virtual bool DefaultsToTwoWay(string property) => false;

        public object BindingContext
        {
            get => bindingContextSet ? bindingContext : InheritedContextSource?.BindingContext;
            set { bindingContext = value; bindingContextSet = true; OnBindingContextChanged(); }
        }

        protected virtual void OnBindingContextChanged()
        {
            ApplyBindings();
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler BindingContextChanged;

        internal void PropagateContext()
        {
            if (!bindingContextSet) OnBindingContextChanged();
        }

        internal void SetBinding(PropertyInfo property, Binding binding)
        {
            Bindings.Add(new KeyValuePair<PropertyInfo, Binding>(property, binding));
            Apply(property, binding);
        }

        /// <summary>
        /// Bindings are read only when added and when the context changes; the source's
        /// PropertyChanged is never listened to, whereas Xamarin.Forms refreshes OneWay and TwoWay
        /// targets each time the source raises it.
        /// </summary>
        internal void ApplyBindings()
        {
            foreach (var b in Bindings) Apply(b.Key, b.Value);
        }

        void Apply(PropertyInfo property, Binding binding)
        {
            if (binding.Mode == BindingMode.OneWayToSource) return;
            if (!binding.TryRead(BindingContext, out var value)) return;
            if (binding.StringFormat != null) value = string.Format(CultureInfo.CurrentCulture, binding.StringFormat, value);
            applying = true;
            try { property.SetValue(this, ValueConverter.Convert(value, property.PropertyType)); }
            catch (Exception) { }
            finally { applying = false; }
        }

        public void SetBinding(BindableProperty property, Binding binding)
            => SetBinding(GetType().GetProperty(property.PropertyName), binding);
    }

    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        /// <summary>
        /// Only the name is kept: return type, declaring type and default value are ignored, while
        /// Xamarin.Forms uses that default for an unset property and checks values against the
        /// return type.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null)
            => new BindableProperty { PropertyName = propertyName };
    }

    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    /// <summary>
    /// Only Path, Mode and StringFormat are supported; Xamarin.Forms bindings also take Source,
    /// Converter and FallbackValue, which have no counterpart here.
    /// </summary>
    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default) { Path = path; Mode = mode; }
        public string Path { get; set; }

        internal bool TryRead(object source, out object value)
        {
            value = source;
            if (source == null) return false;
            if (string.IsNullOrEmpty(Path) || Path == ".") return true;
            foreach (var part in Path.Split('.'))
            {
                if (value == null) return true;
                var p = value.GetType().GetProperty(part);
                if (p == null) return false;
                value = p.GetValue(value);
            }
            return true;
        }

        internal void WriteBack(object source, object value)
        {
            if (source == null || string.IsNullOrEmpty(Path) || Path == ".") return;
            var parts = Path.Split('.');
            for (int i = 0; i < parts.Length - 1 && source != null; i++)
                source = source.GetType().GetProperty(parts[i])?.GetValue(source);
            var p = source?.GetType().GetProperty(parts[parts.Length - 1]);
            if (p == null || !p.CanWrite) return;
            try { p.SetValue(source, ValueConverter.Convert(value, p.PropertyType)); }
            catch (Exception) { }
        }
    }

    /// <summary>Converts values between the app's entity types and control properties.</summary>
    public static class ValueConverter
    {
        public static object Convert(object value, Type type)
        {
            var under = Nullable.GetUnderlyingType(type);
            if (value == null || (value is string s0 && s0.Length == 0 && under != null))
                return type.IsValueType && under == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var target = under ?? type;
            if (target == typeof(string)) return string.Format(CultureInfo.CurrentCulture, "{0}", value);
            if (value is string s)
            {
                if (target.IsEnum) return Enum.Parse(target, s.Trim(), true);
                if (target == typeof(bool)) return bool.Parse(s.Trim());
                if (target == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.CurrentCulture);
                var tc = TypeDescriptor.GetConverter(target);
                return tc.ConvertFromString(null, CultureInfo.CurrentCulture, s);
            }
            if (target.IsEnum) return Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        public Element Parent
        {
            get => parent;
            set { parent = value; PropagateContext(); }
        }
        internal override BindableObject InheritedContextSource => parent;
        public string StyleId { get; set; }
        public string AutomationId { get; set; }

        /// <summary>The child elements, for context inheritance and for the screen.</summary>
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var c in LogicalChildren.ToList()) c?.PropagateContext();
        }

        internal Dictionary<string, object> NameScope;

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out var v)) return v;
            return null;
        }

        internal void Adopt(Element child)
        {
            if (child != null) child.Parent = this;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get => Get(true); set => Set(value); }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
        public Brush Background { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
        public double MinimumWidthRequest { get; set; }
        public double MinimumHeightRequest { get; set; }
        public double AnchorY { get; set; }
        public double Opacity { get; set; } = 1;
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public bool IsFocused { get; private set; }
        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Focus always succeeds here, setting IsFocused and raising Focused at once; Xamarin.Forms
        /// returns false when the platform control cannot take focus.
        /// </summary>
        public bool Focus()
        {
            IsFocused = true;
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            IsFocused = false;
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement element, bool isFocused) { VisualElement = element; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public Thickness Margin { get; set; }
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; IsDefault = false; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        internal bool IsDefault { get; private set; }
        /// <summary>
        /// This default color has all four components 0 and is told apart only by IsDefault; in
        /// Xamarin.Forms Color.Default has R, G, B and A of -1.
        /// </summary>
        public static Color Default => new Color { IsDefault = true };
        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        /// <summary>
        /// Three digits are doubled, so "#F00" becomes "FF0000", v is 0xFF0000 and red is 255;
        /// four-digit #ARGB is not expanded and is read as RGB, and bad text throws from
        /// uint.Parse, whereas Xamarin.Forms accepts #ARGB and gives Color.Default for text it
        /// cannot read.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            return hex.Length == 8
                ? FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24) & 255)
                : FromRgb((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255);
        }
        public static Color Black => FromRgb(0, 0, 0);
        public static Color White => FromRgb(255, 255, 255);
        public static Color Gray => FromRgb(128, 128, 128);
        public static Color LightGray => FromRgb(211, 211, 211);
        public static Color DarkGray => FromRgb(169, 169, 169);
        public static Color Red => FromRgb(255, 0, 0);
        public static Color Green => FromRgb(0, 128, 0);
        public static Color Blue => FromRgb(0, 0, 255);
        public static Color Navy => FromRgb(0, 0, 128);
        public static Color Orange => FromRgb(255, 165, 0);
        public static Color Yellow => FromRgb(255, 255, 0);
        public static Color WhiteSmoke => FromRgb(245, 245, 245);
        public static Color DarkSlateGray => FromRgb(47, 79, 79);
        public static Color Transparent => FromRgba(255, 255, 255, 0);

        public static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#")) return FromHex(s);
            var p = typeof(Color).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (p == null || p.PropertyType != typeof(Color)) throw new FormatException("Unknown color " + s);
            return (Color)p.GetValue(null);
        }
    }

    public class Brush
    {
        public static implicit operator Brush(Color c) => new SolidColorBrush { Color = c };
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);

        public static Thickness Parse(string s)
        {
            var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniform) { TopLeft = TopRight = BottomLeft = BottomRight = uniform; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniform) => new CornerRadius(uniform);
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
        public static Size Parse(string s)
        {
            var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return new Size(p[0], p[1]);
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public static LayoutOptions Parse(string s)
            => (LayoutOptions)typeof(LayoutOptions).GetField(s.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        public static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum SeparatorVisibility { Default, None }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum SwipeMode { Reveal, Execute }

    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Parse(string s)
            => (Keyboard)typeof(Keyboard).GetProperty(s.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
        public override string ToString() => name;
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        /// <summary>
        /// Every string becomes a file source here; Xamarin.Forms turns an absolute non-file
        /// address into a UriImageSource instead.
        /// </summary>
        public static implicit operator ImageSource(string file) => FromFile(file);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }
}
