// Stand-in for Microcharts and Microcharts.Forms (not available here): charts hold their entries and
// settings and draw nothing; ChartView is a plain Xamarin.Forms view that keeps its chart.
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    public enum Orientation { Horizontal, Vertical }
    public enum LineMode { None, Straight, Spline }

    public class ChartEntry
    {
        public ChartEntry(float value) { Value = value; }
        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; } = SKColors.Black;
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = Enumerable.Empty<ChartEntry>();
        public float LabelTextSize { get; set; } = 16;

        /// <summary>What the phone's screen shows of the chart: its kind and entries.</summary>
        public override string ToString() => GetType().Name + ": " + string.Join("; ", Entries.Select(e => e.Label + " " + (e.ValueLabel ?? e.Value.ToString())));
    }

    public class BarChart : Chart
    {
        public Orientation ValueLabelOrientation { get; set; } = Orientation.Vertical;
    }

    public class PieChart : Chart
    {
        public float HoleRadius { get; set; }
    }

    public class LineChart : Chart
    {
        public LineMode LineMode { get; set; } = LineMode.Spline;
    }
}

namespace Microcharts.Forms
{
    /// <summary>
    /// This stub draws nothing, unlike Microcharts.Forms, which renders the chart with SkiaSharp.
    /// </summary>
    public class ChartView : Xamarin.Forms.View
    {
        public Chart Chart { get => Get<Chart>(); set => Set(value); }
    }
}
