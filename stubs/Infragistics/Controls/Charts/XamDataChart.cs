// Stand-in for Infragistics: XamDataChart, the chart control holding axes and series (no rendering).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics;
using Infragistics.Controls;

namespace Infragistics.Controls.Charts;

public delegate void DataChartMouseButtonEventHandler(object sender, DataChartMouseButtonEventArgs e);

public class XamDataChart : Control
{
    /// <summary>
    /// Only stored: the plot area is not painted, unlike Infragistics.
    /// </summary>
    public static readonly DependencyProperty PlotAreaBackgroundProperty = DependencyProperty.Register(nameof(PlotAreaBackground), typeof(Brush), typeof(XamDataChart));
    public static readonly DependencyProperty WindowRectProperty = DependencyProperty.Register(nameof(WindowRect), typeof(Rect), typeof(XamDataChart),
        new PropertyMetadata(new Rect(0, 0, 1, 1), (o, e) => ((XamDataChart)o).OnWindowRectChanged((Rect)e.OldValue, (Rect)e.NewValue)));
    public static readonly DependencyProperty LegendProperty = DependencyProperty.Register(nameof(Legend), typeof(Legend), typeof(XamDataChart));
    public static readonly DependencyProperty HorizontalZoomableProperty = DependencyProperty.Register(nameof(HorizontalZoomable), typeof(bool), typeof(XamDataChart));
    public static readonly DependencyProperty VerticalZoomableProperty = DependencyProperty.Register(nameof(VerticalZoomable), typeof(bool), typeof(XamDataChart));
    /// <summary>
    /// Ignored in this stub: zoombar changes reach WindowRect at once even when Deferred, whereas
    /// Infragistics holds them until the zoom or pan ends.
    /// </summary>
    public static readonly DependencyProperty WindowResponseProperty = DependencyProperty.Register(nameof(WindowResponse), typeof(WindowResponse), typeof(XamDataChart));
    public static readonly DependencyProperty CrosshairVisibilityProperty = DependencyProperty.Register(nameof(CrosshairVisibility), typeof(Visibility), typeof(XamDataChart), new PropertyMetadata(Visibility.Collapsed));
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(XamDataChart));

    public XamDataChart()
    {
        Axes = new AxisCollection();
        Series = new SeriesCollection();
        Axes.CollectionChanged += (s, e) => { if (e.NewItems != null) foreach (Axis a in e.NewItems) a.SeriesViewer = this; };
        Series.CollectionChanged += (s, e) => { if (e.NewItems != null) foreach (Series x in e.NewItems) x.SeriesViewer = this; };
        HorizontalZoombar = new XamZoombar();
        VerticalZoombar = new XamZoombar();
        HorizontalZoombar.ZoomChanged += (s, e) => { if (!syncingZoombars) WindowRect = new Rect(e.NewRange.Minimum, WindowRect.Top, Math.Max(e.NewRange.Maximum - e.NewRange.Minimum, 0), WindowRect.Height); };
        VerticalZoombar.ZoomChanged += (s, e) => { if (!syncingZoombars) WindowRect = new Rect(WindowRect.Left, e.NewRange.Minimum, WindowRect.Width, Math.Max(e.NewRange.Maximum - e.NewRange.Minimum, 0)); };
        SizeChanged += (s, e) =>
        {
            var oldRect = gridAreaRect;
            // The grid area here is the whole control, so the event reports control sizes,
            // starting from Rect.Empty; Infragistics reports the plot area inside the axes.
            gridAreaRect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
            GridAreaRectChanged?.Invoke(this, new RectChangedEventArgs(oldRect, gridAreaRect));
        };
    }

    private bool syncingZoombars;
    private Rect gridAreaRect = Rect.Empty;

    /// <summary>Zoombar along the X axis; its range is the window's horizontal extent.</summary>
    public XamZoombar HorizontalZoombar { get; }

    /// <summary>Zoombar along the Y axis; its range is the window's vertical extent.</summary>
    public XamZoombar VerticalZoombar { get; }

    /// <summary>The plot area in pixels (here the whole control: the stand-in draws no axes).</summary>
    public Rect ViewportRect => new Rect(0, 0, ActualWidth, ActualHeight);

    /// <summary>Raised when the plot area changes size.</summary>
    public event EventHandler<RectChangedEventArgs> GridAreaRectChanged;

    /// <summary>Applies pending changes now (layout), so what follows sees the current state.</summary>
    public void Flush() => UpdateLayout();

    public AxisCollection Axes { get; }

    public SeriesCollection Series { get; }

    public Brush PlotAreaBackground
    {
        get => (Brush)GetValue(PlotAreaBackgroundProperty);
        set => SetValue(PlotAreaBackgroundProperty, value);
    }

    /// <summary>Visible part of the plot, in unit coordinates (0..1 on each side).</summary>
    public Rect WindowRect
    {
        get => (Rect)GetValue(WindowRectProperty);
        set => SetValue(WindowRectProperty, value);
    }

    public Legend Legend
    {
        get => (Legend)GetValue(LegendProperty);
        set => SetValue(LegendProperty, value);
    }

    public bool HorizontalZoomable
    {
        get => (bool)GetValue(HorizontalZoomableProperty);
        set => SetValue(HorizontalZoomableProperty, value);
    }

    public bool VerticalZoomable
    {
        get => (bool)GetValue(VerticalZoomableProperty);
        set => SetValue(VerticalZoomableProperty, value);
    }

    public WindowResponse WindowResponse
    {
        get => (WindowResponse)GetValue(WindowResponseProperty);
        set => SetValue(WindowResponseProperty, value);
    }

    public Visibility CrosshairVisibility
    {
        get => (Visibility)GetValue(CrosshairVisibilityProperty);
        set => SetValue(CrosshairVisibilityProperty, value);
    }

    public object Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public event EventHandler<RectChangedEventArgs> WindowRectChanged;

    /// <summary>
    /// Never raised in this stub; Infragistics raises it when the left button is released over a
    /// series.
    /// </summary>
    public event DataChartMouseButtonEventHandler SeriesMouseLeftButtonUp;

    protected virtual void OnWindowRectChanged(Rect oldRect, Rect newRect)
    {
        syncingZoombars = true;
        try
        {
            HorizontalZoombar.Range.Minimum = newRect.Left;
            HorizontalZoombar.Range.Maximum = newRect.Right;
            VerticalZoombar.Range.Minimum = newRect.Top;
            VerticalZoombar.Range.Maximum = newRect.Bottom;
        }
        finally
        {
            syncingZoombars = false;
        }
        WindowRectChanged?.Invoke(this, new RectChangedEventArgs(oldRect, newRect));
    }
}
