/*
 * Hosts a data chart, hands the chart and its layout root to the view model, and reports the
 * chart's pixels-per-data-unit scale to consumers. When OnRefreshCompleted runs, it recomputes
 * Viewport, ScaleX and ScaleY from the first numeric X and Y axes, then raises RefreshCompleted so
 * listeners read the fresh values. A Ctrl or Alt drag over scatter series becomes a data-space
 * Region, which goes to each series view model's reject or accept callback. When the chart's grid
 * area changes, the grid panel's margins are adjusted to hold a fixed width-to-height ratio if
 * that option is on.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Extensions;
using Infragistics;
using Infragistics.Controls.Charts;

namespace ElleVo.Common.Charts.Views
{
    public partial class MultiSeriesView : UserControl, IScaledChart, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing values for ScaleX and ScaleY, written only through their private setters so each
        /// change raises PropertyChanged.
        /// </summary>
        private double scaleX;
        private double scaleY;

        public MultiSeriesView()
        {
            InitializeComponent();
            // Wires the view model now if the data context is already set, and again on every
            // DataContext change, because the context can arrive after construction.
            SetViewAware();
            DataContextChanged += (o, e) => SetViewAware();
            XamDataChart.GridAreaRectChanged += XamDataChartOnGridAreaRectChanged;
        }

        private void SetViewAware()
        {
            // Only a MultiSeriesViewModel context receives the chart and layout root; any other or
            // null context is ignored, and a previous view model keeps the references it was
            // given.
            var vm = DataContext as MultiSeriesViewModel;
            if (vm != null)
            {
                vm.XamDataChart = XamDataChart;
                vm.LayoutRoot = LayoutRoot;
            }
        }

        private void OnSeriesVisibilityClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Chart viewport size with its origin at 0,0, refreshed in OnRefreshCompleted; Rect.Empty
        /// when there is no chart.
        /// </summary>
        public Rect Viewport { get; private set; }

        public double ScaleX
        {
            get { return scaleX; }
            private set
            {
                scaleX = value;
                // CallerMemberName makes this raise "ScaleX" without passing the name.
                NotifyPropertyChanged();
            }
        }

        public double ScaleY
        {
            get { return scaleY; }
            private set
            {
                scaleY = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Registered with only a change callback, so the default is false and aspect fixing stays
        /// off until it is set.
        /// </summary>
        public static readonly DependencyProperty IsFixedAspectRatioProperty =
            DependencyProperty.Register(IsFixedAspectRatioPropertyName,
                typeof(bool), typeof(MultiSeriesView),
                new PropertyMetadata(OnFixedAspectRatioChanged));

        public bool IsFixedAspectRatio
        {
            get { return (bool) GetValue(IsFixedAspectRatioProperty); }
            set { SetValue(IsFixedAspectRatioProperty, value); }
        }

        private const string IsFixedAspectRatioPropertyName = "IsFixedAspectRatio";

        public static void OnFixedAspectRatioChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Defaults to 0.0; FixAspectRatio treats it as width divided by height.
        /// </summary>
        public static readonly DependencyProperty FixedAspectRatioProperty =
            DependencyProperty.Register(FixedAspectRatioPropertyName,
                typeof(double), typeof(MultiSeriesView),
                new PropertyMetadata(OnIsFixedAspectRatioChanged));

        public double FixedAspectRatio
        {
            get { return (double) GetValue(FixedAspectRatioProperty); }
            set { SetValue(FixedAspectRatioProperty, value); }
        }

        private const string FixedAspectRatioPropertyName = "FixedAspectRatio";

        public static void OnIsFixedAspectRatioChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName]
            string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised after Viewport and both scales have been recomputed.
        /// </summary>
        public event EventHandler<EventArgs> RefreshCompleted;

        private void NotifyRefreshCompleted()
        {
            if (RefreshCompleted != null)
                RefreshCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// The viewport and scales are stored before RefreshCompleted is raised, so handlers see
        /// the new values.
        /// </summary>
        private void OnRefreshCompleted(object sender, EventArgs e)
        {
            Viewport = GetChartViewport();
            ScaleX = GetScaleX();
            ScaleY = GetScaleY();
            NotifyRefreshCompleted();
        }

        private Rect GetChartViewport()
        {
            if (XamDataChart == null)
                return Rect.Empty;

            return new Rect(0, 0, XamDataChart.ViewportRect.Width, XamDataChart.ViewportRect.Height);
        }

        private NumericXAxis GetNumericXAxis()
        {
            return XamDataChart.Axes.OfType<NumericXAxis>().FirstOrDefault();
        }

        private NumericYAxis GetNumericYAxis()
        {
            return XamDataChart.Axes.OfType<NumericYAxis>().FirstOrDefault();
        }

        /// <summary>
        /// Pixels per data unit along X: the axis width divided by the axis range, then divided by
        /// the WindowRect width so that zooming in raises the scale. Example: 500 px over the range
        /// 0 to 10 gives 50 px per unit, and a WindowRect width of 0.5 makes it 100. Returns NaN
        /// when there is no NumericXAxis.
        /// </summary>
        private double GetScaleX()
        {
            var axis = XamDataChart.Axes.OfType<NumericXAxis>().FirstOrDefault();
            if (axis == null)
                return double.NaN;

            var range = Math.Abs(axis.MaximumValue - axis.MinimumValue);

            return axis.ActualWidth/range/XamDataChart.WindowRect.Width;
        }

        /// <summary>
        /// Same calculation as GetScaleX, using the axis height and the WindowRect height; returns
        /// NaN without a NumericYAxis.
        /// </summary>
        private double GetScaleY()
        {
            var axis = GetNumericYAxis();
            if (axis == null)
                return double.NaN;

            var range = Math.Abs(axis.MaximumValue - axis.MinimumValue);

            return axis.ActualHeight/range/XamDataChart.WindowRect.Height;
        }

        /// <summary>
        /// Converts through the first NumericXAxis and returns NaN when there is none; the three
        /// helpers below follow the same pattern.
        /// </summary>
        public double GetUnscaledX(double x)
        {
            var axis = GetNumericXAxis();
            return axis == null ? double.NaN : axis.UnscaleValue(x);
        }

        public double GetUnscaledY(double y)
        {
            var axis = GetNumericYAxis();
            return axis == null ? double.NaN : axis.UnscaleValue(y);
        }

        public double GetScaledX(double x)
        {
            var axis = GetNumericXAxis();
            return axis == null ? double.NaN : axis.ScaleValue(x);
        }

        public double GetScaledY(double y)
        {
            var axis = GetNumericYAxis();
            return axis == null ? double.NaN : axis.ScaleValue(y);
        }

        /// <summary>
        /// Each series' Tag should carry its SeriesViewModel, and the clicked data item goes to
        /// that model's OnClick. Nothing happens if the tag is something else or no callback is
        /// set.
        /// </summary>
        private void OnSeriesClick(object sender, DataChartMouseButtonEventArgs e)
        {
            var scatter = e.Series.Tag as SeriesViewModel;
            scatter?.OnClick?.Invoke(e.Item);
        }

        #region region selection

        /// <summary>
        /// Mouse position in series coordinates at a Ctrl or Alt press; null when no selection drag
        /// is in progress.
        /// </summary>
        private Point? startMousePosition;

        /// <summary>
        ///     http://www.infragistics.com/community/forums/f/ultimate-ui-for-wpf/36226/handle-mousedown-on-scatter-series
        /// </summary>
        private void DataChart_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The comparison is exact, so only Ctrl alone or Alt alone starts a selection, and
            // Ctrl+Shift does not.
            if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Alt)
                return;

            if (XamDataChart.Series.Count == 0)
                return;

            // Any series can be used to retrieve the position of the mouse
            startMousePosition = e.GetPosition(XamDataChart.Series[0]);
        }

        private void DataChart_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Alt)
                return;

            // A release without a recorded start point does nothing.
            if (!startMousePosition.HasValue || XamDataChart.Series.Count == 0)
                return;

            foreach (var scatter in XamDataChart.Series.OfType<ScatterBase>())
            {
                var model = scatter.Tag as SeriesViewModel;
                // Series without a SeriesViewModel tag, or whose model has neither region
                // callback, are skipped.
                if (model == null || model.OnRejectRegion == null && model.OnAcceptRegion == null)
                    continue;

                // The end point is taken relative to each scatter series. Both points are
                // converted from pixels to data values with a ScalerParams built from the chart
                // window and the axes' pixel size.
                var endMousePosition = e.GetPosition(scatter);
                var viewportRect = new Rect(0, 0, scatter.XAxis.ActualWidth, scatter.YAxis.ActualHeight);
                var sp = new ScalerParams(XamDataChart.WindowRect, viewportRect, false);
                double minValueX = scatter.XAxis.GetUnscaledValue(startMousePosition.Value.X, sp),
                    minValueY = scatter.YAxis.GetUnscaledValue(startMousePosition.Value.Y, sp),
                    maxValueX = scatter.XAxis.GetUnscaledValue(endMousePosition.X, sp),
                    maxValueY = scatter.YAxis.GetUnscaledValue(endMousePosition.Y, sp);
                // Min/Max ordering makes the region independent of drag direction: a drag from x 8
                // to x 3 still gives MinX 3 and MaxX 8.
                var region = new Region
                {
                    MinX = Math.Min(minValueX, maxValueX),
                    MaxX = Math.Max(minValueX, maxValueX),
                    MinY = Math.Min(minValueY, maxValueY),
                    MaxY = Math.Max(minValueY, maxValueY)
                };

                // The modifier is read again at release: Ctrl sends the region to the reject
                // callback, and Alt sends it to the accept callback.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                    model.OnRejectRegion?.Invoke(region);

                if (Keyboard.Modifiers == ModifierKeys.Alt)
                    model.OnAcceptRegion?.Invoke(region);

                // The event is marked handled only when at least one series had a region callback.
                e.Handled = true;
            }

            // Cleared so the next selection needs a new press.
            startMousePosition = null;
        }

        private void XamDataChartOnGridAreaRectChanged(object sender, RectChangedEventArgs rectChangedEventArgs)
        {
            FixAspectRatio();
        }

        /// <summary>
        /// Pads the first logical Panel inside the chart with symmetric margins so its visible area
        /// matches FixedAspectRatio. Returns early when the option is off or no panel is found.
        /// </summary>
        private void FixAspectRatio()
        {
            if (!IsFixedAspectRatio)
                return;

            var gridPanel = XamDataChart.LogicalDescendantsOfType<Panel>().FirstOrDefault();
            if (gridPanel == null)
                return;

            try
            {
                // Existing margins are added back, so the new padding is computed from the full
                // space the panel occupies rather than from the already shrunk area.
                var gridHeight = gridPanel.ActualHeight + gridPanel.Margin.Top + gridPanel.Margin.Bottom;
                var gridWidth = gridPanel.ActualWidth + gridPanel.Margin.Left + gridPanel.Margin.Right;

                double margin = 0;
                double offset = 0;
                // Example with ratio 1 and a 400x200 panel with no margins: 2 differs from 1, and
                // 400 is not below 200, so offset is 100 and the margin becomes 100,0,100,0,
                // leaving 200x200. A panel narrower than the ratio instead gets equal top and
                // bottom margins.
                if (!RealExtensions.EQ(gridPanel.ActualWidth/gridPanel.ActualHeight, FixedAspectRatio))
                {
                    if (gridWidth < gridHeight*FixedAspectRatio)
                        margin = (gridHeight - gridWidth/FixedAspectRatio)/2;
                    else
                        offset = (gridWidth - gridHeight*FixedAspectRatio)/2;

                    gridPanel.Margin = new Thickness(offset, margin, offset, margin);
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
