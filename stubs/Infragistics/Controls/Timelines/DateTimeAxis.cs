// Stand-in for Infragistics: a timeline axis of dates; its visible part is the zoombar's range of the actual extent.
using System;
using System.Linq;
using System.Windows;

namespace Infragistics.Controls.Timelines;

public class DateTimeAxis : TimelineAxis
{
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(DateTime?), typeof(DateTimeAxis));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(DateTime?), typeof(DateTimeAxis));

    public DateTime? Minimum
    {
        get => (DateTime?)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public DateTime? Maximum
    {
        get => (DateTime?)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    /// <summary>The set minimum, or else the earliest entry of the timeline's series.</summary>
    public DateTime ActualMinimum => Minimum ?? Entries().Select(e => e.Time).DefaultIfEmpty(DateTime.MinValue).Min();

    /// <summary>The set maximum, or else the latest end of an entry of the timeline's series.</summary>
    public DateTime ActualMaximum => Maximum ?? Entries().Select(e => e.Time + e.Duration).DefaultIfEmpty(ActualMinimum).Max();

    public DateTime VisibleMinimum => At(Timeline?.Zoombar?.Range.Minimum ?? 0d);

    public DateTime VisibleMaximum => At(Timeline?.Zoombar?.Range.Maximum ?? 1d);

    private DateTime At(double fraction)
    {
        var min = ActualMinimum;
        var span = (ActualMaximum - min).Ticks;
        return new DateTime(min.Ticks + (long)(span * fraction), min.Kind);
    }

    private System.Collections.Generic.IEnumerable<DateTimeEntry> Entries() =>
        Timeline == null ? Enumerable.Empty<DateTimeEntry>() : Timeline.Series.OfType<DateTimeSeries>().SelectMany(s => s.Entries);
}
