// Stand-in for the phone (Android head, screen and touch): starts the app as the Android head does,
// shows the current page as text and carries out the user's typing and taps. Tests use the same driver.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;
using XctPopup = Xamarin.CommunityToolkit.UI.Views.Popup;

namespace PhoneStandIn
{
    /// <summary>An exception of the app's own code reached the phone: on a phone the app stops.</summary>
    public sealed class AppStoppedException : Exception
    {
        public AppStoppedException(Exception e) : base(e.Message, e) { }
    }

    public sealed class Phone
    {
        /// <summary>
        /// The limit handed to RunUntilIdle for each action; a real phone puts no such limit on how
        /// long the app may work.
        /// </summary>
        public static TimeSpan Timeout = TimeSpan.FromSeconds(60);
        int shownToasts, shownOpened;

        public Application App { get; private set; }

        /// <summary>What the Android head does: Forms.Init, platform services, LoadApplication(new App()), OnStart.</summary>
        public static Phone Start()
        {
            Host.Reset();
            Platform.Register();
            var phone = new Phone();
            phone.Run(() => phone.App = new LordaTro.App());
            phone.Run(() => phone.App.SendStart());
            return phone;
        }

        /// <summary>Runs an action on the UI thread, then waits until the app is idle or waits for the user.</summary>
        public void Run(Action action)
        {
            Exception error = null, crash = null;
            // Unlike a real phone, where the user can act while the app is still busy, each action
            // here is posted and then blocks until the UI thread reports idle. A TimeoutException
            // from that wait is rethrown as it is. Any other exception, from the action or from
            // the wait, comes back as AppStoppedException, where Android would close the app.
            Host.Post(() => { try { action(); } catch (Exception e) { error = e; } });
            using (var done = new ManualResetEventSlim())
            {
                UiThread.Add(() => { try { Host.Ui.RunUntilIdle(Timeout); } catch (Exception e) { crash = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (crash is TimeoutException) ExceptionDispatchInfo.Capture(crash).Throw();
            if ((crash ?? error) != null) throw new AppStoppedException(crash ?? error);
        }

        /// <summary>The phone's main thread: the only one that runs the app's UI work.</summary>
        static readonly BlockingCollection<Action> UiThread = StartUiThread();

        static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "UI" }.Start();
            return work;
        }

        public Page Page => App.VisiblePage;
        public XctPopup Popup => Host.Popups.LastOrDefault();
        public Alert Alert => Host.Alerts.FirstOrDefault();

        Element Root => (Element)Popup ?? Page;

        // ------------------------------------------------------------------ finding things on screen

        static bool Visible(Element e) => !(e is VisualElement v) || v.IsVisible;

        static IEnumerable<Element> Walk(Element e)
        {
            if (e == null || !Visible(e)) yield break;
            yield return e;
            foreach (var c in e.LogicalChildren.ToList())
                foreach (var d in Walk(c)) yield return d;
            if (e is ListView lv)
                foreach (var row in lv.Rows)
                    foreach (var d in Walk(row)) yield return d;
        }

        public IEnumerable<Element> Elements => Walk(Root);

        /// <summary>A visible element by x:Name, or by its text (button, label, menu item), case-insensitively.</summary>
        public T Find<T>(string nameOrText) where T : class
        {
            var all = Elements.OfType<T>().Cast<Element>().ToList();
            var hit = all.FirstOrDefault(e => e.StyleId == nameOrText)
                   ?? all.FirstOrDefault(e => string.Equals(e.StyleId, nameOrText, StringComparison.OrdinalIgnoreCase))
                   ?? all.FirstOrDefault(e => string.Equals(TextOf(e)?.Trim(), nameOrText.Trim(), StringComparison.OrdinalIgnoreCase))
                   ?? all.FirstOrDefault(e => string.Equals((e.GetType().GetProperty("LabelText")?.GetValue(e) as string)?.Trim(), nameOrText.Trim(), StringComparison.OrdinalIgnoreCase));
            if (hit == null) throw new ArgumentException($"Nothing called '{nameOrText}' on the screen.");
            return hit as T;
        }

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Button b: return b.Text;
                case Label l: return l.FormattedText?.ToString() ?? l.Text;
                case MenuItem m: return m.Text;
                case InputView i: return i.Text;
                case ImageButton ib: return (ib.Source as FileImageSource)?.File;
                case TextCell t: return t.Text;
            }
            return e.GetType().GetProperty("Text")?.GetValue(e) as string;
        }

        // ------------------------------------------------------------------ the user's actions

        public void Type(string name, string text)
        {
            var target = Find<VisualElement>(name);
            var prop = target.GetType().GetProperty("Text") ?? target.GetType().GetProperty("Value") ?? target.GetType().GetProperty("Date");
            if (prop == null) throw new ArgumentException($"'{name}' takes no typing.");
            Enabled(target, name);
            var value = ValueConverter.Convert(text, prop.PropertyType);
            // The whole value is set in one assignment, so the control gets one change rather than
            // one per key as from a phone keyboard, and any earlier text is replaced rather than
            // added to.
            Run(() => prop.SetValue(target, value));
        }

        public void Tap(string nameOrText)
        {
            int nth = 1, hash = nameOrText.LastIndexOf('#');
            if (hash > 0 && int.TryParse(nameOrText.Substring(hash + 1), out nth)) nameOrText = nameOrText.Substring(0, hash);
            else nth = 1;
            var target = Elements.Where(e => e is Button || e is ImageButton || e is MenuItem)
                                 .Where(e => e.StyleId == nameOrText || string.Equals(TextOf(e)?.Trim(), nameOrText.Trim(), StringComparison.OrdinalIgnoreCase)
                                          || string.Equals(e.StyleId, nameOrText, StringComparison.OrdinalIgnoreCase))
                                 .Skip(nth - 1).FirstOrDefault();
            if (target == null && Page is Page p)
                target = p.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, nameOrText, StringComparison.OrdinalIgnoreCase)
                                                         || string.Equals(((t.Icon ?? t.IconImageSource) as FileImageSource)?.File, nameOrText, StringComparison.OrdinalIgnoreCase));
            if (target == null) throw new ArgumentException($"No button '{nameOrText}' on the screen.");
            Enabled(target, nameOrText);
            Run(() =>
            {
                switch (target)
                {
                    case Button b: b.SendClicked(); break;
                    case ImageButton ib: ib.SendClicked(); break;
                    case MenuItem m: m.SendClicked(); break;
                }
            });
        }

        /// <summary>A disabled control takes no touch.</summary>
        static void Enabled(Element target, string name)
        {
            // On a phone a touch on a disabled control is ignored; this stub throws
            // InvalidOperationException instead.
            if (target is VisualElement ve && !ve.IsEnabled) throw new InvalidOperationException($"'{name}' is disabled.");
        }

        public void Pick(string name, string item)
        {
            var target = Find<View>(name);
            Enabled(target, name);
            if (target is Picker picker)
            {
                int index = picker.Items.Select(i => i?.Trim()).ToList().FindIndex(i => string.Equals(i, item.Trim(), StringComparison.OrdinalIgnoreCase));
                if (index < 0 && item.StartsWith("#")) index = int.Parse(item.Substring(1)) - 1;
                if (index < 0 || index >= picker.Items.Count) throw new ArgumentException($"'{name}' has no item '{item}'.");
                Run(() => picker.SelectedIndex = index);
                return;
            }
            var itemsProp = target.GetType().GetProperty("ItemsSource");
            var selProp = target.GetType().GetProperty("SelectedItem");
            if (itemsProp == null || selProp == null) throw new ArgumentException($"'{name}' is not a list to pick from.");
            var items = ((IEnumerable)itemsProp.GetValue(target))?.Cast<object>().ToList() ?? new List<object>();
            var display = target.GetType().GetProperty("DisplayMember")?.GetValue(target) as string;
            string Show(object o) => display != null ? o?.GetType().GetProperty(display)?.GetValue(o)?.ToString() : o?.ToString();
            var found = items.FirstOrDefault(o => string.Equals(Show(o)?.Trim(), item.Trim(), StringComparison.OrdinalIgnoreCase));
            if (found == null && item.StartsWith("#")) found = items.ElementAtOrDefault(int.Parse(item.Substring(1)) - 1);
            if (found == null) throw new ArgumentException($"'{name}' has no item '{item}'.");
            Run(() => selProp.SetValue(target, found));
        }

        /// <summary>Taps a row of a list, by number (from 1) or by text the row shows.</summary>
        public void Select(string name, string row)
        {
            var list = Find<ListView>(name);
            var rows = list.Rows;
            int index = int.TryParse(row, out var n) ? n - 1 : rows.ToList().FindIndex(r => RowText(r).IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0 || index >= rows.Count) throw new ArgumentException($"'{name}' has no row '{row}'.");
            Run(() => list.TapRow(index));
        }

        /// <summary>Taps a swipe item of a list row.</summary>
        public void Swipe(string name, string row, string item)
        {
            var list = Find<ListView>(name);
            var rows = list.Rows;
            int index = int.TryParse(row, out var n) ? n - 1 : rows.ToList().FindIndex(r => RowText(r).IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0);
            var swipe = Walk(rows[index]).OfType<SwipeItem>().FirstOrDefault(s => item == null || string.Equals(s.Text, item, StringComparison.OrdinalIgnoreCase));
            if (swipe == null) throw new ArgumentException($"Row '{row}' has no swipe item '{item}'.");
            Run(() => swipe.SendClicked());
        }

        public void Toggle(string name)
        {
            var target = Find<View>(name);
            // In Xamarin.Forms a tap on a Label does not reach a CheckBox by itself; here naming
            // the label flips the first CheckBox among the label's siblings, and the label is kept
            // when there is none.
            if (target is Label) target = target.Parent?.LogicalChildren.OfType<CheckBox>().FirstOrDefault() ?? target; // the box beside its text
            if (!(target is Switch || target is CheckBox)) throw new ArgumentException($"'{name}' is not a switch.");
            Enabled(target, name);
            Run(() =>
            {
                if (target is Switch s) s.IsToggled = !s.IsToggled;
                else if (target is CheckBox c) c.IsChecked = !c.IsChecked;
            });
        }

        public void SetDate(string name, string date)
        {
            var d = DateTime.ParseExact(date, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            var target = Find<View>(name);
            var prop = target.GetType().GetProperty("Date") ?? target.GetType().GetProperty("Time");
            var value = ValueConverter.Convert(d, prop.PropertyType);
            Run(() => prop.SetValue(target, value));
        }

        /// <summary>Answers the alert on screen (a choice it does not offer is the user's mistake); the app then goes on.</summary>
        public void Answer(string choice)
        {
            Host.AnswerAlert(choice);
            Run(() => { });
        }

        /// <summary>The back button: closes a popup, else pops a modal page, else the navigation stack.</summary>
        public void Back()
        {
            if (Popup != null) { var p = Popup; Run(() => p.LightDismiss()); return; }
            Run(() =>
            {
                var page = Page;
                if (page != null && page.SendBackButtonPressed()) return;
                if (page.Navigation.ModalStack.Count > 0) page.Navigation.PopModalAsync();
                else page?.Navigation.PopAsync();
            });
        }

        public IReadOnlyList<BaseShellItem> Flyout => (App.MainPage as Shell)?.FlyoutEntries.ToList() ?? new List<BaseShellItem>();

        /// <summary>Opens a flyout entry (by title or number) or taps a flyout menu item.</summary>
        public void Open(string entry)
        {
            var shell = App.MainPage as Shell ?? throw new InvalidOperationException("There is no flyout on this screen.");
            var entries = Flyout;
            Element hit = int.TryParse(entry, out var n) && n >= 1 && n <= entries.Count ? entries[n - 1]
                    : entries.FirstOrDefault(e => string.Equals(TitleOf(e)?.Trim(), entry.Trim(), StringComparison.OrdinalIgnoreCase));
            hit = hit ?? shell.MenuItems.FirstOrDefault(m => string.Equals(m.Text?.Trim(), entry.Trim(), StringComparison.OrdinalIgnoreCase));
            if (hit == null) throw new ArgumentException($"The flyout has no '{entry}'.");
            Run(() =>
            {
                if (hit is ShellContent c) shell.Open(c);
                else if (hit is MenuItem m) m.SendClicked();
            });
        }

        static string TitleOf(Element e) => e is BaseShellItem b ? b.Title : (e as MenuItem)?.Text;

        /// <summary>Points the camera at a code: the scanner page on screen reads it.</summary>
        public void Scan(string code)
        {
            var page = Page;
            // No camera is involved: the page must have a public Scan(string) method, which is
            // called by reflection with the text exactly as given.
            var scan = page?.GetType().GetMethod("Scan", new[] { typeof(string) });
            if (scan == null) throw new InvalidOperationException("No scanner is open.");
            Run(() => scan.Invoke(page, new object[] { code }));
        }

        /// <summary>Draws a signature on the signature pad on screen.</summary>
        public void Sign(string name = null)
        {
            var pad = Elements.FirstOrDefault(e => e.GetType().Name == "SignaturePadView" && (name == null || e.StyleId == name))
                      ?? throw new ArgumentException("No signature pad on the screen.");
            var add = pad.GetType().GetMethod("AddStroke");
            // Always the same single stroke of 20 points, unlike a finger, which can draw any
            // shape: x runs from 10 to 200 in steps of 10 and y = 50 + 20·sin(i/3), so y stays
            // between about 30 and 70 (i = 0 gives (10, 50), i = 5 gives about (60, 70)). It goes
            // to the pad's AddStroke by reflection.
            var points = Enumerable.Range(0, 20).Select(i => ((float)(10 + i * 10), (float)(50 + 20 * Math.Sin(i / 3.0)))).ToList();
            Run(() => add.Invoke(pad, new object[] { points }));
        }

        /// <summary>One command line, as typed on the phone's console.</summary>
        public void Do(string line)
        {
            var words = Split(line);
            if (words.Count == 0) return;
            string Arg(int i) => i < words.Count ? words[i] : throw new ArgumentException("Missing argument: see 'help'.");
            switch (words[0].ToLowerInvariant())
            {
                case "type": Type(Arg(1), words.Count > 2 ? string.Join(" ", words.Skip(2)) : ""); break;
                case "tap": Tap(string.Join(" ", words.Skip(1))); break;
                case "pick": Pick(Arg(1), string.Join(" ", words.Skip(2))); break;
                case "select": Select(Arg(1), string.Join(" ", words.Skip(2))); break;
                case "swipe": Swipe(Arg(1), Arg(2), words.Count > 3 ? string.Join(" ", words.Skip(3)) : null); break;
                case "toggle": Toggle(Arg(1)); break;
                case "date": SetDate(Arg(1), string.Join(" ", words.Skip(2))); break;
                case "answer": Answer(string.Join(" ", words.Skip(1))); break;
                case "back": Back(); break;
                case "open": Open(string.Join(" ", words.Skip(1))); break;
                case "scan": Scan(line.Trim().Substring(4).Trim()); break; // the code as typed, quotes included
                case "sign": Sign(words.Count > 1 ? words[1] : null); break;
                case "wait": Run(() => { }); break;
                default: throw new ArgumentException($"Unknown command '{words[0]}': see 'help'.");
            }
        }

        public const string Help =
@"Commands (one a line; names are x:Names or the text shown; quote with ""..."" if needed):
  type NAME TEXT        type into an input (replaces its text)
  tap NAME|TEXT[#N]     tap a button, image button, toolbar or menu item (#N: the Nth of that text)
  pick NAME ITEM|#N     pick an item of a picker or combo box
  select LIST ROW|TEXT  tap a row of a list (by number from 1 or by its text)
  swipe LIST ROW [ITEM] tap a swipe item of a row
  toggle NAME|TEXT      flip a switch or check box (by name, or the box beside a text)
  date NAME yyyy-MM-dd  set a date
  answer CHOICE|N       answer the alert on screen
  back                  back button (closes a popup, a modal page, a pushed page)
  open ENTRY|N          open a flyout entry or menu item
  scan TEXT             point the camera at a code (scanner page; the rest of the line, as typed)
  sign [NAME]           sign on the signature pad
  wait                  let the app finish its work
  help, quit";

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var cur = new StringBuilder();
            bool quote = false, any = false;
            foreach (var c in line.Trim())
            {
                if (c == '"') { quote = !quote; any = true; continue; }
                if (char.IsWhiteSpace(c) && !quote) { if (cur.Length > 0 || any) words.Add(cur.ToString()); cur.Clear(); any = false; continue; }
                cur.Append(c);
            }
            if (cur.Length > 0 || any) words.Add(cur.ToString());
            return words;
        }

        // ------------------------------------------------------------------ the screen

        public static string RowText(Element row)
            => string.Join(" | ", Walk(row).SelectMany(e => e is TextCell t ? new[] { t.Text, t.Detail } : e is Label ? new[] { TextOf(e) } : new string[0])
                                           .Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()));

        /// <summary>The current page as text: what the user sees and can act on.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            var page = Page;
            if (page != null)
            {
                sb.AppendLine($"=== {page.Title ?? page.GetType().Name} ({page.GetType().Name}) ===");
                if (page.ToolbarItems.Count > 0)
                    sb.AppendLine("toolbar: " + string.Join("  ", page.ToolbarItems.Select(t => $"[{t.Text ?? ((t.Icon ?? t.IconImageSource) as FileImageSource)?.File}]")));
                Describe(page, sb, "");
            }
            if (Popup != null)
            {
                sb.AppendLine($"--- popup ({Popup.GetType().Name}) ---");
                Describe(Popup, sb, "  ");
            }
            if (App.MainPage is Shell shell && Popup == null)
                sb.AppendLine("flyout: " + string.Join("  ", Flyout.Select((e, i) => $"{i + 1}.{e.Title}"))
                              + "  " + string.Join("  ", shell.MenuItems.Select(m => $"[{m.Text}]")));
            // A real toast stays up for its set duration; here each toast, and each opened item
            // below, is listed only by the first Screen call after it appears, because the
            // counters then move past it.
            foreach (var t in Host.Toasts.Skip(shownToasts)) sb.AppendLine($"(toast) {t}");
            shownToasts = Host.Toasts.Count;
            foreach (var o in Host.Opened.Skip(shownOpened)) sb.AppendLine($"(opened) {o}");
            shownOpened = Host.Opened.Count;
            foreach (var a in Host.Alerts) sb.AppendLine($"(alert) {a.Title}: {a.Message}   -> answer {string.Join(" | ", a.Choices)}");
            return sb.ToString();
        }

        static void Describe(Element e, StringBuilder sb, string indent)
        {
            foreach (var c in e.LogicalChildren.ToList())
            {
                if (!Visible(c)) continue;
                string name = c.StyleId != null ? c.StyleId + " " : "";
                switch (c)
                {
                    case Label l:
                        var text = TextOf(l);
                        if (!string.IsNullOrWhiteSpace(text) || c.StyleId != null) sb.AppendLine($"{indent}{(c.StyleId != null ? c.StyleId + ": " : "")}{text}");
                        continue;
                    case InputView i:
                        var kind = c is Entry en && en.IsPassword ? "password" : c.GetType().Name.ToLowerInvariant();
                        var shown = c is Entry pw && pw.IsPassword && !string.IsNullOrEmpty(i.Text) ? new string('*', i.Text.Length) : i.Text;
                        sb.AppendLine($"{indent}{name}<{kind}> [{shown}]{(string.IsNullOrEmpty(i.Text) && i.Placeholder != null ? "  (" + i.Placeholder + ")" : "")}{(i.IsEnabled ? "" : " (disabled)")}");
                        continue;
                    case Button b:
                        sb.AppendLine($"{indent}[{b.Text?.Trim()}]{(c.StyleId != null ? " (" + c.StyleId + ")" : "")}{(b.IsEnabled ? "" : " (disabled)")}");
                        continue;
                    case ImageButton ib:
                        sb.AppendLine($"{indent}[{(ib.Source as FileImageSource)?.File}]{(c.StyleId != null ? " (" + c.StyleId + ")" : "")}");
                        continue;
                    case Picker p:
                        sb.AppendLine($"{indent}{name}<picker {p.Title}> = {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "(none)")}   items: {string.Join(" | ", p.Items)}");
                        continue;
                    case Switch s:
                        sb.AppendLine($"{indent}{name}<switch> {(s.IsToggled ? "on" : "off")}");
                        continue;
                    case CheckBox cb:
                        sb.AppendLine($"{indent}{name}<checkbox> {(cb.IsChecked ? "[x]" : "[ ]")}");
                        continue;
                    case DatePicker dp:
                        sb.AppendLine($"{indent}{name}<date> {dp.Date:yyyy-MM-dd}");
                        continue;
                    case ActivityIndicator ai:
                        if (ai.IsRunning) sb.AppendLine($"{indent}(working...)");
                        continue;
                    case ListView lv:
                        var rows = lv.Rows;
                        sb.AppendLine($"{indent}{name}<list> {rows.Count} row(s)");
                        for (int r = 0; r < rows.Count; r++) sb.AppendLine($"{indent}  {r + 1}. {RowText(rows[r])}");
                        continue;
                }
                var t = c.GetType();
                if (t.Namespace != null && !t.Namespace.StartsWith("Xamarin.Forms") && c is View)
                {
                    sb.AppendLine($"{indent}{name}<{t.Name}> {Editor(c)}");
                    continue;
                }
                Describe(c, sb, indent);
            }
        }

        /// <summary>A one-line view of another library's control (DevExpress editors, charts, signature pad).</summary>
        static string Editor(Element c)
        {
            var parts = new List<string>();
            foreach (var n in new[] { "LabelText", "Text", "Value", "Date", "Time", "SelectedItem", "IsBlank", "Chart" })
            {
                var p = c.GetType().GetProperty(n);
                if (p == null) continue;
                var v = p.GetValue(c);
                if (v == null) continue;
                var display = c.GetType().GetProperty("DisplayMember")?.GetValue(c) as string;
                if (n == "SelectedItem" && display != null) v = v.GetType().GetProperty(display)?.GetValue(v) ?? v;
                parts.Add($"{n}={v}");
            }
            var items = c.GetType().GetProperty("ItemsSource")?.GetValue(c) as IEnumerable;
            // Only the first 30 items are listed, where the grid on a phone would let the user
            // scroll through all of them.
            if (c is DevExpress.XamarinForms.DataGrid.DataGridView grid && items != null) // a grid: its visible columns, a line per row
            {
                var cols = grid.Columns.Where(col => col.IsVisible).ToList();
                return string.Join("\n    ", new[] { string.Join(" | ", cols.Select(col => col.Caption)) }
                    .Concat(items.Cast<object>().Take(30).Select(o => string.Join(" | ", cols.Select(col => o?.GetType().GetProperty(col.FieldName)?.GetValue(o))))));
            }
            if (items != null)
            {
                var display = c.GetType().GetProperty("DisplayMember")?.GetValue(c) as string;
                parts.Add("items: " + string.Join(" | ", items.Cast<object>().Take(30).Select(o => display != null ? o?.GetType().GetProperty(display)?.GetValue(o) : o)));
            }
            return string.Join("  ", parts);
        }
    }
}
