/*
 * Draws each data source's recorded time periods as bars across a time window, and marks a
 * fractional horizontal position with a vertical line. TimePeriod fixes its tooltip text when it
 * is built. TimePeriodBarControl maps every period to pixels on each render and keeps those pixel
 * spans. OnMouseMove then looks the cursor up in the spans, so tooltips follow the most recent
 * render. Changing DisplayStart or DisplayEnd forces a re-render, IsChecked toggles visibility,
 * and VerticalBarControl redraws whenever HorizontalPosition changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ElleVo.Common.Time;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
  public class TimePeriod
  {
    public TimePeriod(DateTime start, DateTime end, string dataType = null, string dataDisplayText = null)
    {
      Start = start;
      End = end;
      // The text takes one of three forms. With no dataType it is the formatted start and end,
      // followed by the time-kind label in parentheses. With a dataType but no dataDisplayText,
      // the dataType goes on a first line above that same range. With both, the second line is
      // dataDisplayText and the times are left out.
      DisplayText = dataType == null
          ? $"{Start.ToDateTimeUserString()} - {End.ToDateTimeUserString()} ({Common.Time.DateTimePreferences.DateTimeKindDisplay.ToString()})"
          : dataDisplayText == null
              ? $"{dataType}{Environment.NewLine}{Start.ToDateTimeUserString()} - {End.ToDateTimeUserString()} ({Common.Time.DateTimePreferences.DateTimeKindDisplay.ToString()})"
              : $"{dataType}{Environment.NewLine}{dataDisplayText}";
    }

    public DateTime Start { get; private set; }
    public DateTime End { get; private set; }
    /// <summary>
    /// Computed on each read, so it is negative when End precedes Start; the constructor does not
    /// order the two.
    /// </summary>
    public TimeSpan Duration { get => End - Start; }
    public string DisplayText { get; private set; }
  }

  public class DataSourceBarControl : Control
  {
    public DataSourceBarControl(Guid dataSourceId)
    {
      DataSourceId = dataSourceId;
    }

    public Guid DataSourceId { get; private set; }
  }

  public class TimePeriodBarControl : DataSourceBarControl
  {
    /// <summary>
    /// The given sequence itself is kept and enumerated on every render, so whatever it yields at
    /// that moment is what gets drawn.
    /// </summary>
    private readonly IEnumerable<TimePeriod> timePeriods;
    private readonly SolidColorBrush brush;
    private readonly ToolTip toolTip;
    /// <summary>
    /// One entry per in-range period from the last render: the left pixel, the right pixel before
    /// clipping to the control, and the period whose text the tooltip shows.
    /// </summary>
    private readonly List<Tuple<double, double, TimePeriod>> toolTipRanges;

    /// <summary>
    /// DisplayStart and DisplayEnd set the time window mapped onto the control's full width. A
    /// change to either only invalidates the visual; OnRender redoes all of the mapping.
    /// </summary>
    public static readonly DependencyProperty DisplayStartProperty =
      DependencyProperty.Register("DisplayStart", typeof(DateTime), typeof(TimePeriodBarControl), new PropertyMetadata(OnDisplayStartUpdated));

    private static void OnDisplayStartUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if ((sender as TimePeriodBarControl) is not { } timePeriodBarControl)
      {
        return;
      }

      timePeriodBarControl.InvalidateVisual();
    }

    public DateTime DisplayStart
    {
      get { return (DateTime)GetValue(DisplayStartProperty); }
      set { SetValue(DisplayStartProperty, value); }
    }

    public static readonly DependencyProperty DisplayEndProperty =
      DependencyProperty.Register("DisplayEnd", typeof(DateTime), typeof(TimePeriodBarControl), new PropertyMetadata(OnDisplayEndUpdated));

    private static void OnDisplayEndUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if ((sender as TimePeriodBarControl) is not { } timePeriodBarControl)
      {
        return;
      }

      timePeriodBarControl.InvalidateVisual();
    }

    public DateTime DisplayEnd
    {
      get { return (DateTime)GetValue(DisplayEndProperty); }
      set { SetValue(DisplayEndProperty, value); }
    }

    public static readonly DependencyProperty IsCheckedProperty =
      DependencyProperty.Register("IsChecked", typeof(bool?), typeof(TimePeriodBarControl), new PropertyMetadata(OnIsCheckedUpdated));

    private static void OnIsCheckedUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if ((sender as TimePeriodBarControl) is not { } timePeriodBarControl)
      {
        return;
      }

      // Only an explicit false hides the bar; null and true both show it. Hidden keeps the
      // control's layout slot, unlike Collapsed.
      if (timePeriodBarControl.IsChecked.HasValue && timePeriodBarControl.IsChecked.Value == false)
      {
        timePeriodBarControl.Visibility = Visibility.Hidden;
        return;
      }

      timePeriodBarControl.Visibility = Visibility.Visible;
    }

    public bool? IsChecked
    {
      get { return (bool?)GetValue(IsCheckedProperty); }
      set { SetValue(IsCheckedProperty, value); }
    }

    public TimePeriodBarControl(IEnumerable<TimePeriod> timePeriods, System.Windows.Media.Color color, Guid dataSourceId) : base(dataSourceId)
    {
      this.timePeriods = timePeriods;
      // Built once from the constructor's colour and reused for every bar; bars are drawn with no
      // outline pen.
      this.brush = new SolidColorBrush() { Color = color };
      this.toolTip = new ToolTip();
      // The control's ToolTip is this single instance, and OnMouseMove swaps its Content rather
      // than replacing it.
      this.ToolTip = toolTip;
      this.toolTipRanges = new List<Tuple<double, double, TimePeriod>>();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (this.IsMouseOver == true)
      {
        // Cleared first so that a cursor over a gap between bars shows no text instead of the
        // previous bar's.
        toolTip.Content = null;
        Point mousePosition = e.GetPosition(this);
        foreach (var tuple in toolTipRanges)
        {
          // The comparisons are strict, so a cursor exactly on a bar edge matches nothing. Where
          // bars overlap, the break means the first one in render order wins.
          if (mousePosition.X > tuple.Item1 && mousePosition.X < tuple.Item2)
          {
            toolTip.Content = tuple.Item3.DisplayText;
            break;
          }
        }
      }
      base.OnMouseMove(e);
    }

    protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
    {
      // Cleared before any early return, so a zero-size control or an empty window leaves no stale
      // hover spans from an earlier render.
      toolTipRanges.Clear();

      if (this.ActualWidth <= 0 || this.ActualHeight <= 0)
      {
        return;
      }

      // Milliseconds of the window map linearly to pixels. Take a window from 10:00 to 11:00
      // (range 3,600,000) on a 600 px control: a period from 10:15 to 10:30 gives xLeft = 900,000
      // × 600 / 3,600,000 = 150 and xRight = 300.
      double range = (DisplayEnd - DisplayStart).TotalMilliseconds;
      if (range <= 0)
      {
        return;
      }

      foreach (var timePeriod in timePeriods)
      {
        if (IsInRange(timePeriod) == false)
        {
          continue;
        }

        double xLeft = (timePeriod.Start - DisplayStart).TotalMilliseconds * this.ActualWidth / range;
        DateTime timePeriodEnd = timePeriod.End;
        // A zero-length period would map to zero width and be skipped below, so its end is pushed
        // out by 0.3 s. At the one-hour, 600 px scale above, that adds 0.05 px.
        if (timePeriod.Start == timePeriod.End)
        {
          //show data source that only has one date
          timePeriodEnd = timePeriod.End + TimeSpan.FromSeconds(.3);
        }
        double xRight = (timePeriodEnd - DisplayStart).TotalMilliseconds * this.ActualWidth / range;

        // Stored before clipping, so hover spans keep the true edges even for periods cut off at
        // the window limits.
        toolTipRanges.Add(new Tuple<double, double, TimePeriod>(xLeft, xRight, timePeriod));

        if (xLeft < 0)
        {
          xLeft = 0;
        }
        if (xRight > this.ActualWidth)
        {
          xRight = this.ActualWidth;
        }
        // After clamping, a span left with no width gets no rectangle, although its hover entry
        // stays.
        if (xRight <= xLeft)
        {
          continue;
        }

        // The bar starts a quarter of the way down and is 0.75 of the height tall, so it fills the
        // lower three quarters.
        drawingContext.DrawRectangle(brush, null, new Rect(xLeft, this.ActualHeight * 0.25, xRight - xLeft, this.ActualHeight * .75));
      }
    }

    private bool IsInRange(TimePeriod timePeriod)
    {
      // Strict overlap test against the window. A period that only touches DisplayStart or
      // DisplayEnd is not drawn, and neither is a zero-length period sitting exactly on
      // DisplayStart.
      return timePeriod.End > DisplayStart && timePeriod.Start < DisplayEnd;
    }
  }

  /// <summary>
  /// Draws a 2 px red vertical line at HorizontalPosition, read as a fraction of the width: 0.5 on
  /// a 400 px control puts it at x = 200. Values below 0 or above 1 give positions outside the
  /// control's width.
  /// </summary>
  public class VerticalBarControl : Control
  {
    private readonly Pen linePen;

    public static readonly DependencyProperty HorizontalPositionProperty =
      DependencyProperty.Register("HorizontalPosition", typeof(double), typeof(VerticalBarControl), new PropertyMetadata(OnHorizontalPositionUpdated));

    private static void OnHorizontalPositionUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      (sender as VerticalBarControl).InvalidateVisual();
    }

    public double HorizontalPosition
    {
      get { return (double)GetValue(HorizontalPositionProperty); }
      set { SetValue(HorizontalPositionProperty, value); }
    }

    public VerticalBarControl()
    {
      linePen = new Pen(new SolidColorBrush(Colors.Red), 2);
    }

    protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);

      // Only the width is checked; a zero height just yields a zero-length line.
      if (this.ActualWidth <= 0)
      {
        return;
      }

      double xLeft = HorizontalPosition * this.ActualWidth;
      drawingContext.DrawLine(linePen, new Point(xLeft, 0), new Point(xLeft, this.ActualHeight));
    }
  }
}
