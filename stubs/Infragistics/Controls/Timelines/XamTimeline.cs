// Stand-in for Infragistics: XamTimeline, a date axis with event series and a zoombar (no rendering).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Timelines;

public class TimelineSeriesCollection : ObservableCollection<TimelineSeries>
{
}

public class XamTimeline : Control
{
    public static readonly DependencyProperty AxisProperty = DependencyProperty.Register(nameof(Axis), typeof(TimelineAxis), typeof(XamTimeline),
        new PropertyMetadata(null, (o, e) => { if (e.NewValue is TimelineAxis a) a.Timeline = (XamTimeline)o; }));

    public XamTimeline()
    {
        Series = new TimelineSeriesCollection();
        Zoombar = new XamZoombar();
    }

    public TimelineAxis Axis
    {
        get => (TimelineAxis)GetValue(AxisProperty);
        set => SetValue(AxisProperty, value);
    }

    public TimelineSeriesCollection Series { get; }

    public XamZoombar Zoombar { get; }
}
