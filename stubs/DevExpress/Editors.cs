// Stand-in for DevExpress.XamarinForms.Editors (not available here): NumericEdit, DateEdit, TimeEdit,
// ComboBoxEdit and MultilineEdit as plain Xamarin.Forms views that keep what the app and the user write.
using System;
using System.Collections;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors
{
    public static class Initializer
    {
        public static void Init() { }
    }

    public enum DataFilterMode { StartsWith, Contains }

    /// <summary>What the editors share: the label above the box and the visual settings the XAML writes.</summary>
    public abstract class EditBase : View
    {
        public string LabelText { get => Get<string>(); set => Set(value); }
        public string PlaceholderText { get => Get<string>(); set => Set(value); }
        public Color TextColor { get; set; } = Color.Default;
        public Color PlaceholderColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public double BorderThickness { get; set; } = 1;
        public CornerRadius CornerRadius { get; set; }
        public double TextFontSize { get; set; }
        public double LabelFontSize { get; set; }
    }

    /// <summary>
    /// MinValue, MaxValue and MaxDecimalDigitCount are only stored in this stub and nothing limits
    /// Value, whereas the DevExpress NumericEdit keeps entered values within these limits.
    /// </summary>
    public class NumericEdit : EditBase
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == nameof(Value);
        public decimal? Value { get => Get<decimal?>(); set => Set(value); }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public int MaxDecimalDigitCount { get; set; } = -1;
        public bool IsUpDownIconVisible { get; set; }
        public bool SelectValueOnFocus { get; set; }
    }

    public class DateEdit : EditBase
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == nameof(Date);
        public DateTime? Date { get => Get<DateTime?>(); set => Set(value); }
        public DateTime? MinDate { get; set; }
        public DateTime? MaxDate { get; set; }
        public string DisplayFormat { get; set; }
    }

    public class TimeEdit : EditBase
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == nameof(Time);
        public DateTime? Time { get => Get<DateTime?>(); set => Set(value); }
    }

    public class MultilineEdit : EditBase
    {
        protected internal override bool DefaultsToTwoWay(string property) => property == nameof(Text);
        public string Text { get => Get<string>(); set => Set(value); }
        public int MinLineCount { get; set; }
        public int MaxCharacterCount { get; set; }
    }

    public class ComboBoxEdit : EditBase
    {
        bool syncing;

        protected internal override bool DefaultsToTwoWay(string property)
            => property == nameof(SelectedItem) || property == nameof(SelectedIndex);

        public IEnumerable ItemsSource
        {
            get => Get<IEnumerable>();
            set { Set(value); Sync(SelectedItem, IndexOf(SelectedItem)); }
        }

        /// <summary>-1 when nothing is selected; setting it selects that item of ItemsSource.</summary>
        public int SelectedIndex
        {
            get => Get(-1);
            set
            {
                if (syncing) return;
                var item = ItemAt(value);
                Sync(item, item == null ? -1 : value);
            }
        }

        public object SelectedItem
        {
            get => Get<object>();
            set { if (!syncing) Sync(value, IndexOf(value)); }
        }

        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        /// <summary>
        /// The filter settings are only stored in this stub, while the DevExpress ComboBoxEdit uses
        /// them to filter its drop-down by the typed text.
        /// </summary>
        public bool IsFilterEnabled { get; set; }
        public DataFilterMode FilterMode { get; set; }
        public StringComparison FilterComparisonType { get; set; }

        void Sync(object item, int index)
        {
            if (index < 0) item = null;
            syncing = true;
            try
            {
                Set(item, nameof(SelectedItem));
                Set(index, nameof(SelectedIndex));
            }
            finally { syncing = false; }
        }

        int IndexOf(object item)
        {
            if (item == null || ItemsSource == null) return -1;
            int i = 0;
            foreach (var x in ItemsSource)
            {
                if (Equals(x, item)) return i;
                i++;
            }
            return -1;
        }

        object ItemAt(int index)
        {
            if (index < 0 || ItemsSource == null) return null;
            int i = 0;
            foreach (var x in ItemsSource)
                if (i++ == index) return x;
            return null;
        }
    }
}
