// Stand-in for the Xamarin.Forms XAML loader (not available here). At run time it reads the embedded .xaml
// of a class and builds its tree: elements to types by xmlns, attributes to properties through plain
// converters, event attributes to the x:Class's methods, property elements, content properties, x:Name,
// x:Array/x:String, OnPlatform (Android), {StaticResource}, {Binding} and {DataTemplate}.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType);
            return view;
        }
    }

    static class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        /// <summary>
        /// This stub understands only these URIs and clr-namespace: xmlns values, whereas
        /// Xamarin.Forms also maps URIs declared by XmlnsDefinitionAttribute.
        /// </summary>
        static readonly Dictionary<string, string> KnownNs = new Dictionary<string, string>
        {
            [FormsNs] = "Xamarin.Forms",
            ["http://xamarin.com/schemas/2020/toolkit"] = "Xamarin.CommunityToolkit.UI.Views",
            ["http://schemas.devexpress.com/xamarin/2014/forms/editors"] = "DevExpress.XamarinForms.Editors",
        };
        static readonly ConcurrentDictionary<Type, XDocument> Documents = new ConcurrentDictionary<Type, XDocument>();
        static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();

        sealed class Context
        {
            public object Root;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
            public List<object> Parents = new List<object>();
        }

        public static void Load(object root, Type type)
        {
            var doc = Documents.GetOrAdd(type, FindXaml);
            var ctx = new Context { Root = root };
            Apply(doc.Root, root, ctx);
            if (root is Element e) e.NameScope = ctx.Names;
        }

        static XDocument FindXaml(Type type)
        {
            var asm = type.Assembly;
            foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using (var s = asm.GetManifestResourceStream(name))
                {
                    var doc = XDocument.Load(s);
                    if ((string)doc.Root.Attribute(XName.Get("Class", XNs)) == type.FullName) return doc;
                }
            }
            throw new XamlParseException("No embedded XAML for " + type.FullName);
        }

        static object Create(XElement e, Context ctx)
        {
            if (e.Name.NamespaceName == XNs)
            {
                switch (e.Name.LocalName)
                {
                    case "String": return e.Value;
                    case "Int32": return int.Parse(e.Value, CultureInfo.InvariantCulture);
                    case "Double": return double.Parse(e.Value, CultureInfo.InvariantCulture);
                    case "Boolean": return bool.Parse(e.Value);
                    case "Null": return null;
                    case "Array":
                        var itemType = (Type)Markup((string)e.Attribute("Type"), e, ctx, null);
                        var items = e.Elements().Select(c => Create(c, ctx)).ToList();
                        var array = Array.CreateInstance(itemType, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(ConvertValue(items[i], itemType), i);
                        return array;
                }
                throw new XamlParseException("Unsupported x: element " + e.Name.LocalName);
            }
            if (e.Name.LocalName == "OnPlatform" && e.Name.NamespaceName == FormsNs)
            {
                // This stub always takes the Android value, whereas Xamarin.Forms picks the value
                // for the platform it runs on.
                var android = (string)e.Attribute("Android")
                    ?? (string)e.Elements().FirstOrDefault(o => ((string)o.Attribute("Platform") ?? "").Contains("Android"))?.Attribute("Value");
                var typeArg = (string)e.Attribute(XName.Get("TypeArguments", XNs));
                return typeArg == null || android == null ? android : ConvertString(android, ResolveType(typeArg, e));
            }
            var type = ResolveType(e.Name);
            if (type == typeof(DataTemplate))
            {
                var content = e.Elements().Single();
                var parents = ctx.Parents.ToList();
                return new DataTemplate(() =>
                {
                    var inner = new Context { Root = ctx.Root, Parents = parents.ToList() };
                    var made = Create(content, inner);
                    if (made is Element el) el.NameScope = inner.Names;
                    return made;
                });
            }
            if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && (type.IsValueType || type == typeof(string)))
                return ConvertString(e.Value.Trim(), type);
            object obj;
            try { obj = Activator.CreateInstance(type); }
            catch (Exception ex) { throw new XamlParseException("Cannot create " + type.FullName, ex.InnerException ?? ex); }
            Apply(e, obj, ctx);
            return obj;
        }

        static void Apply(XElement e, object obj, Context ctx)
        {
            var type = obj.GetType();
            foreach (var a in e.Attributes())
            {
                if (a.IsNamespaceDeclaration) continue;
                if (a.Name.NamespaceName == XNs)
                {
                    if (a.Name.LocalName == "Name")
                    {
                        ctx.Names[a.Value] = obj;
                        if (obj is Element el) el.StyleId = a.Value;
                    }
                    continue;
                }
                var name = a.Name.LocalName;
                if (name.Contains('.'))
                {
                    SetAttached(obj, name, a.Value);
                    continue;
                }
                SetMember(obj, type, name, a.Value, e, ctx);
            }

            ctx.Parents.Add(obj);
            try
            {
                var contentValues = new List<object>();
                foreach (var child in e.Elements())
                {
                    var local = child.Name.LocalName;
                    var dot = local.IndexOf('.');
                    if (dot > 0 && ResolveType(child.Name.Namespace + local.Substring(0, dot), child, false)?.IsAssignableFrom(type) == true)
                    {
                        var prop = FindProperty(type, local.Substring(dot + 1));
                        if (prop == null) throw new XamlParseException($"No property {local} on {type.Name}");
                        var values = child.Elements().Select(c => Create(c, ctx)).ToList();
                        if (!child.HasElements && !string.IsNullOrWhiteSpace(child.Value)) values.Add(child.Value.Trim());
                        Assign(obj, prop, values, child);
                    }
                    else
                    {
                        var value = Create(child, ctx);
                        if (obj is ResourceDictionary rd) rd[(string)child.Attribute(XName.Get("Key", XNs))] = value;
                        else contentValues.Add(value);
                    }
                }
                if (contentValues.Count > 0)
                {
                    var cp = ContentProperty(type);
                    if (cp == null) throw new XamlParseException($"{type.Name} has no content property");
                    Assign(obj, cp, contentValues, e);
                }
            }
            finally { ctx.Parents.RemoveAt(ctx.Parents.Count - 1); }
        }

        static void Assign(object obj, PropertyInfo prop, List<object> values, XElement where)
        {
            var current = prop.CanRead ? prop.GetValue(obj) : null;
            bool single = values.Count == 1 && (values[0] == null || prop.PropertyType.IsInstanceOfType(values[0]) || values[0] is string);
            if (current is IList list && !(current is Array) && !(single && prop.CanWrite))
            {
                foreach (var v in values) list.Add(v);
                return;
            }
            if (current is ResourceDictionary rd && values.Count == 1 && values[0] is ResourceDictionary src)
            {
                foreach (var kv in src) rd[kv.Key] = kv.Value;
                return;
            }
            if (values.Count != 1) throw new XamlParseException($"{prop.Name} takes one value ({where.Name.LocalName})");
            prop.SetValue(obj, ConvertValue(values[0], prop.PropertyType));
        }

        static object ConvertValue(object value, Type type)
            => value is string s && type != typeof(string) && type != typeof(object) ? ConvertString(s, type) : value;

        static PropertyInfo FindProperty(Type type, string name)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                   .Where(p => p.Name == name)
                   .OrderBy(p => Depth(type, p.DeclaringType)).FirstOrDefault();

        static int Depth(Type from, Type declaring)
        {
            int d = 0;
            for (var t = from; t != null && t != declaring; t = t.BaseType) d++;
            return d;
        }

        static PropertyInfo ContentProperty(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var attr = t.GetCustomAttribute<ContentPropertyAttribute>(false);
                if (attr != null) return FindProperty(type, attr.Name);
            }
            return null;
        }

        static void SetAttached(object obj, string name, string value)
        {
            // This stub applies only Grid.Row; Xamarin.Forms sets every attached property written
            // in XAML.
            if (name == "Grid.Row" && obj is BindableObject b) Grid.SetRow(b, int.Parse(value, CultureInfo.InvariantCulture));
            // Other attached properties (Grid.Column, Shell.NavBarIsVisible...) only place things on screen.
        }

        static void SetMember(object obj, Type type, string name, string value, XElement e, Context ctx)
        {
            var ev = type.GetEvent(name);
            if (ev != null)
            {
                var method = FindMethod(ctx.Root.GetType(), value);
                var handler = method == null ? null
                    : Delegate.CreateDelegate(ev.EventHandlerType, method.IsStatic ? null : ctx.Root, method, false);
                if (handler == null)
                    throw new XamlParseException($"No method {value} with correct signature found on type {ctx.Root.GetType().FullName}");
                ev.AddEventHandler(obj, handler);
                return;
            }
            var prop = FindProperty(type, name);
            // An unknown or read-only property is silently skipped in this stub, whereas
            // Xamarin.Forms throws a XamlParseException for it.
            if (prop == null || !prop.CanWrite) return; // a visual attribute the stand-in does not keep
            if (value.StartsWith("{") && !value.StartsWith("{}"))
            {
                var made = Markup(value, e, ctx, prop);
                if (made is Binding binding && !prop.PropertyType.IsAssignableFrom(typeof(Binding)))
                {
                    if (binding.Mode == BindingMode.Default && ((BindableObject)obj).DefaultsToTwoWay(prop.Name)) binding.Mode = BindingMode.TwoWay;
                    ((BindableObject)obj).SetBinding(prop, binding);
                    return;
                }
                prop.SetValue(obj, ConvertValue(made, prop.PropertyType));
                return;
            }
            if (value.StartsWith("{}")) value = value.Substring(2);
            prop.SetValue(obj, ConvertString(value, prop.PropertyType));
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 2);
                if (m != null) return m;
            }
            return null;
        }

        static object Markup(string text, XElement e, Context ctx, PropertyInfo target)
        {
            text = text.Trim();
            if (!text.StartsWith("{")) return text;
            var body = text.Substring(1, text.Length - 2).Trim();
            int sp = body.IndexOfAny(new[] { ' ', ',' });
            var kind = sp < 0 ? body : body.Substring(0, sp);
            var args = SplitArgs(sp < 0 ? "" : body.Substring(sp + 1));
            string Positional() => args.FirstOrDefault(a => a.Key == null).Value;
            string Named(string n) => args.FirstOrDefault(a => a.Key != null && a.Key.Equals(n, StringComparison.OrdinalIgnoreCase)).Value;
            switch (kind)
            {
                case "Binding":
                    // This stub reads only Path, Mode and StringFormat; other Binding settings
                    // such as Converter or Source are dropped.
                    var b = new Binding(Named("Path") ?? Positional() ?? ".");
                    var mode = Named("Mode");
                    if (mode != null) b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), mode, true);
                    b.StringFormat = Named("StringFormat");
                    return b;
                case "StaticResource":
                    var key = Positional() ?? Named("Key");
                    foreach (var p in Enumerable.Reverse(ctx.Parents))
                        if (p is VisualElement ve && ve.Resources.TryGetValue(key, out var found)) return found;
                    if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appRes)) return appRes;
                    throw new XamlParseException("StaticResource not found for key " + key);
                case "x:Type":
                    return ResolveType(Named("TypeName") ?? Positional(), e);
                case "x:Null":
                    return null;
                case "OnPlatform":
                    // This stub always takes the Android value, then Default, whatever the
                    // platform.
                    return Named("Android") ?? Named("Default");
                case "DataTemplate":
                    return new DataTemplate(ResolveType(Positional(), e));
            }
            // Extensions that Xamarin.Forms supports, such as x:Static, x:Reference or
            // DynamicResource, throw here.
            throw new XamlParseException("Unsupported markup extension " + text);
        }

        static List<KeyValuePair<string, string>> SplitArgs(string s)
        {
            var parts = new List<string>();
            int depth = 0; bool quote = false; var cur = new System.Text.StringBuilder();
            foreach (var c in s)
            {
                if (c == '\'' ) quote = !quote;
                else if (!quote && c == '{') depth++;
                else if (!quote && c == '}') depth--;
                if (c == ',' && !quote && depth == 0) { parts.Add(cur.ToString()); cur.Clear(); continue; }
                cur.Append(c);
            }
            if (cur.ToString().Trim().Length > 0) parts.Add(cur.ToString());
            return parts.Select(p =>
            {
                var eq = p.IndexOf('=');
                var q = p.IndexOf('\'');
                string k = null, v = p;
                if (eq > 0 && (q < 0 || eq < q)) { k = p.Substring(0, eq).Trim(); v = p.Substring(eq + 1); }
                v = v.Trim();
                if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'') v = v.Substring(1, v.Length - 2);
                return new KeyValuePair<string, string>(k, v);
            }).ToList();
        }

        static Type ResolveType(string prefixed, XElement scope)
        {
            var colon = prefixed.IndexOf(':');
            var ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(prefixed.Substring(0, colon));
            var local = colon < 0 ? prefixed : prefixed.Substring(colon + 1);
            if (ns == XNs)
                switch (local)
                {
                    case "String": return typeof(string);
                    case "Int32": return typeof(int);
                    case "Double": return typeof(double);
                    case "Boolean": return typeof(bool);
                    case "Object": return typeof(object);
                }
            return ResolveType(ns + local, scope);
        }

        static Type ResolveType(XName name, XElement where = null, bool required = true)
        {
            var ns = name.NamespaceName;
            string clrNs;
            if (!KnownNs.TryGetValue(ns, out clrNs))
            {
                if (!ns.StartsWith("clr-namespace:"))
                {
                    if (!required) return null;
                    throw new XamlParseException("Unknown xmlns " + ns);
                }
                clrNs = ns.Substring("clr-namespace:".Length).Split(';')[0];
            }
            var full = clrNs + "." + name.LocalName;
            var type = Types.GetOrAdd(full, f => AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(f, false)).FirstOrDefault(t => t != null));
            if (type == null && required) throw new XamlParseException("Type " + name.LocalName + " not found in " + ns);
            return type;
        }

        static readonly Dictionary<string, double> NamedSizes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        { ["Default"] = 14, ["Micro"] = 10, ["Small"] = 12, ["Medium"] = 16, ["Large"] = 20, ["Body"] = 16, ["Title"] = 24, ["Subtitle"] = 18, ["Header"] = 14, ["Caption"] = 12 };

        internal static object ConvertString(string s, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            if (t.IsEnum) return Enum.Parse(t, s.Trim(), true);
            if (t == typeof(double))
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : NamedSizes[s.Trim()];
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Thickness)) return Thickness.Parse(s);
            if (t == typeof(LayoutOptions)) return LayoutOptions.Parse(s);
            if (t == typeof(GridLength)) return GridLength.Parse(s);
            if (t == typeof(Size)) return Size.Parse(s);
            if (t == typeof(CornerRadius)) return new CornerRadius(double.Parse(s, CultureInfo.InvariantCulture));
            if (t == typeof(Keyboard)) return Keyboard.Parse(s);
            if (typeof(ImageSource).IsAssignableFrom(t)) return ImageSource.FromFile(s.Trim());
            if (t == typeof(Brush)) return (Brush)Color.Parse(s);
            if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }
}
