/*
 * Shows a time series chart whose observations move between accepted and rejected series. A single
 * point is moved by clicking it. Several points are moved by dragging a rectangle while holding R
 * to reject or A to accept. A left press stores the start point in axis units in startX and
 * startY. The preview release converts the end point the same way, picks the observations whose
 * time and value fall inside the rectangle, flips their IsUsed flag and asks the view model to
 * update. The brush dependency properties push their values onto named chart elements.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Common.Charts.ViewModels;
using Infragistics.Controls.Charts;

namespace ElleVo.Common.Charts.Views
{
    /// <summary>
    /// Interaction logic for DataEditingTimeSeriesView.xaml
    /// </summary>
    public partial class DataEditingTimeSeriesView : IPrintableChart
    {
        #region Dependency Properties

        /// <summary>
        /// Chart background brush DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(Brush), typeof(DataEditingTimeSeriesView),
                new FrameworkPropertyMetadata(DefaultBackgroundBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBackgroundBrushChanged));

        /// <summary>
        /// Chart average overlay brush DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ChartAverageBrushProperty =
            DependencyProperty.Register("ChartAverageBrush", typeof(Brush), typeof(DataEditingTimeSeriesView),
                new FrameworkPropertyMetadata(DefaultAverageBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartAverageBrushChanged));

        /// <summary>
        /// Chart sigma overlay brush DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ChartSigmaBrushProperty =
            DependencyProperty.Register("ChartSigmaBrush", typeof(Brush), typeof(DataEditingTimeSeriesView),
                new FrameworkPropertyMetadata(DefaultSigmaBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartSigmaBrushChanged));
        #endregion

        #region Fields

        /// <summary>
        /// Start of a drag in unscaled axis units. The left button press sets it and the release
        /// reads it, and it stays null until a press has been handled.
        /// </summary>
        private double? startX;
        private double? startY;

        #endregion

        #region Constructor

        public DataEditingTimeSeriesView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A click on the accepted series rejects that observation through the view model from
        /// DataContext, and a click on the rejected series accepts it. Other series and other item
        /// types are ignored.
        /// </summary>
        private void OnSeriesClick(object sender, DataChartMouseButtonEventArgs e)
        {
            if (e.Item is EditableChartObservation)
            {
                var viewModel = DataContext as DataEditingTimeSeriesViewModel;
                if (e.Series == acceptedSeries)
                {
                    viewModel.RejectPosition((EditableChartObservation) e.Item);
                }
                else if (e.Series == rejectedSeries)
                {
                    viewModel.AcceptPosition((EditableChartObservation) e.Item);
                }
            }
        }

        #endregion
        #region Default Brushes

        //Background brushes
        public static Brush DefaultBackgroundBrush
        {
            get
            {
                // A new gradient is built on every read, running from white at the top-left to
                // light grey at the bottom-right under the default gradient points. The metadata
                // default captured at registration is one shared instance.
                return new LinearGradientBrush
                {
                    GradientStops =
                    {
                        new GradientStop
                        {
                            Color = Color.FromRgb(255, 255, 255),
                            Offset = 0
                        },
                        new GradientStop
                        {
                            Color = Color.FromRgb(220, 224, 228),
                            Offset = 1
                        }
                    }
                };
            }
        }

        public static Brush DefaultForegroundBrush
        {
            get { return Brushes.Black; }
        }

        public static Brush DefaultSeriesBrush
        {
            get { return Brushes.Black; }
        }

        public static Brush DefaultAverageBrush
        {
            get { return Brushes.Blue; }
        }

        public static Brush DefaultSigmaBrush
        {
            get { return Brushes.Red; }
        }

        public static Brush DefaultInfoBrush
        {
            get { return new SolidColorBrush(Color.FromRgb(145, 143, 143)); }
        }

        #endregion

        #region ChartBackgroundProperty

        /// <summary>
        /// Gets/sets the chart background brush.
        /// </summary>
        public Brush ChartBackground
        {
            get { return (Brush) GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// <summary>
        /// Is invoked when the ChartBackgroundBrush changes.
        /// </summary>
        public static void OnBackgroundBrushChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // Copies a non-null brush onto both the plot area and the outer chart background. A
            // null value returns early and changes nothing.
            var target = obj as DataEditingTimeSeriesView;
            var brush = args.NewValue as Brush;
            if (brush == null || brush == null)
            {
                return;
            }

            target.SetCurrentValue(ChartBackgroundProperty, args.NewValue);

            //Set the fill and background
            target.dataChart.PlotAreaBackground = target.ChartBackground;
            target.dataChart.Background = target.ChartBackground;
        }

        #endregion

      
        #region ChartForegroundBrush

        /// <summary>
        /// Gets/sets the foreground brush (for everything excep the plot area.
        /// </summary>
        public Brush ChartForeground
        {
            // The getter reports the x axis brush. The setter writes the axes, the chart and the
            // control, but unlike the count view it does not touch the x axis label settings.
            get { return xAxis.Foreground; }
            set
            {
                xAxis.Foreground = value;
                yAxis.Foreground = value;
                dataChart.Foreground = value;
                Foreground = value;
            }
        }

        #endregion

        #region Average Overlay Properties

        /// <summary>
        /// Gets/sets the average overlay brush.
        /// </summary>
        public Brush ChartAverageBrush
        {
            get { return (Brush)GetValue(ChartAverageBrushProperty); }
            set { SetValue(ChartAverageBrushProperty, value); }
        }

        /// <summary>
        /// Is invoked when the ChartAverageBrush changes.
        /// </summary>
        public static void OnChartAverageBrushChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // A non-null brush is applied to the average line series, and null is ignored.
            var target = obj as DataEditingTimeSeriesView;
            var brush = args.NewValue as Brush;
            if (brush == null || brush == null)
            {
                return;
            }

            target.SetCurrentValue(ChartAverageBrushProperty, args.NewValue);

            target.average.Brush = target.ChartAverageBrush;
        }

        #endregion

        #region Sigma Overylay Properties

        /// <summary>
        /// Gets/sets the sigma overlay brush.
        /// </summary>
        public Brush ChartSigmaBrush
        {
            get { return (Brush)GetValue(ChartSigmaBrushProperty); }
            set { SetValue(ChartSigmaBrushProperty, value); }
        }

        /// <summary>
        /// Is invoked when the ChartSigmaBrush changes.
        /// </summary>
        public static void OnChartSigmaBrushChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // A non-null brush is given to both the stDevLow and stDevHigh series, so the two
            // bands share one colour.
            var target = obj as DataEditingTimeSeriesView;
            var brush = args.NewValue as Brush;
            if (brush == null || brush == null)
            {
                return;
            }

            target.SetCurrentValue(ChartSigmaBrushProperty, args.NewValue);

            target.stDevLow.Brush = target.ChartSigmaBrush;
            target.stDevHigh.Brush = target.ChartSigmaBrush;
        }

        #endregion

        #region IPrintableChart Implementation

        /// <summary>
        /// The interface maps to the control's inherited Background rather than to the
        /// ChartBackground dependency property, so its changed callback does not run through this
        /// path.
        /// </summary>
        Brush IPrintableChart.Background
        {
            get { return Background; }
            set { Background = value; }
        }

        /// <summary>
        /// The interface maps to the control's inherited Foreground rather than to ChartForeground,
        /// so the axes are not set directly through this path.
        /// </summary>
        Brush IPrintableChart.Foreground
        {
            get { return Foreground; }
            set { Foreground = value; }
        }

        #endregion

        #region Selection


        private void DataChart_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Clears any earlier start point first, then converts the press position, measured
        /// relative to acceptedSeries, from pixels to axis values. The bounds use the axes' actual
        /// size from origin zero, and the chart's WindowRect brings in the current zoom and pan.
        /// </summary>
        private void DataChart_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startX = null;
            startY = null;
            var p = e.GetPosition(acceptedSeries);
            var xAxis = dataChart.Axes.OfType<NumericXAxis>().First();
            var yAxis = dataChart.Axes.OfType<NumericYAxis>().First();
            var bounds = new Rect(0, 0, xAxis.ActualWidth, yAxis.ActualHeight);
            var axisParams = new ScalerParams(dataChart.WindowRect, bounds, false);

            startX = xAxis.GetUnscaledValue(p.X, axisParams);
            startY = yAxis.GetUnscaledValue(p.Y, axisParams);

            Trace.WriteLine($"StartX {startX} StartY {startY}");
        }

        private void DataChart_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a stored, non-NaN start point does nothing, so a drag needs a
            // handled press first.
            if (startX.HasValue && startY.HasValue && !double.IsNaN(startX.Value) && !double.IsNaN(startY.Value))
            {
                // The keys are read at release time: R selects for rejection and A for acceptance.
                // With neither key held, the drag is ignored.
                var rejectMode = Keyboard.IsKeyDown(Key.R);
                var acceptMode = Keyboard.IsKeyDown(Key.A);
                if (rejectMode || acceptMode)
                {
                    //try to get position
                    var p = e.GetPosition(acceptedSeries);
                    // The end point is converted exactly as the start point was in the press
                    // handler, so both corners share one coordinate system.
                    var xAxis = dataChart.Axes.OfType<NumericXAxis>().First();
                    var yAxis = dataChart.Axes.OfType<NumericYAxis>().First();
                    var bounds = new Rect(0, 0, xAxis.ActualWidth, yAxis.ActualHeight);
                    var axisParams = new ScalerParams(dataChart.WindowRect, bounds, false);
                    var endX = xAxis.GetUnscaledValue(p.X, axisParams);
                    var endY = yAxis.GetUnscaledValue(p.Y, axisParams);

                    // The unscaled X values are treated as DateTime ticks, and the cast to long
                    // drops any fractional tick.
                    var tmpStart = new DateTime((long) startX.Value);
                    var tmpEnd = new DateTime((long) endX);

                    // Sorting the two times means the drag direction does not matter: dragging
                    // right to left gives the same time window as dragging left to right.
                    var earlier = tmpStart < tmpEnd ? tmpStart : tmpEnd;
                    var later = tmpStart < tmpEnd ? tmpEnd : tmpStart;
                    // min takes the larger Y and max the smaller. For example, startY 10 and endY
                    // 4 give min 10 and max 4, so the value test below keeps values from 4 to 10
                    // inclusive.
                    var min = startY > endY ? startY : endY;
                    var max = startY > endY ? endY : startY;

                    // The DataContext must be a DataEditingTimeSeriesViewModel to supply the item
                    // lists and the Update call.
                    var viewModel = DataContext as DataEditingTimeSeriesViewModel;


                    var rejected = 0;
                    var accepted = 0;

                    // R is checked first, so holding both keys rejects and never accepts.
                    if (Keyboard.IsKeyDown(Key.R))
                    {
                        // ToArray takes a fixed copy of the accepted items inside the time window
                        // before any flag is changed.
                        var toReject =
                            viewModel.AcceptedItems.Where(s => s.Time >= earlier && s.Time <= later)
                                .ToArray();

                        foreach (var editableChartObservation in toReject)
                        {
                            // Only value-range items are flipped. Each one has its flag cleared, a
                            // change notification sent and the trace counter raised.
                            if (editableChartObservation.Value >= max && editableChartObservation.Value <= min)
                            {
                                editableChartObservation.IsUsed = false;
                                editableChartObservation.NotifyUsedChanged(false);
                                rejected++;
                            }
                        }
                    }
                    else if (Keyboard.IsKeyDown(Key.A))
                    {
                        // Mirrors the reject branch, drawing from the rejected items and setting
                        // IsUsed back to true.
                        var toAccept =
                            viewModel.RejectedItems.Where(s => s.Time >= earlier && s.Time <= later)
                                .ToArray();

                        foreach (var editableChartObservation in toAccept)
                        {
                            if (editableChartObservation.Value >= max && editableChartObservation.Value <= min)
                            {
                                editableChartObservation.IsUsed = true;
                                editableChartObservation.NotifyUsedChanged(true);
                                accepted++;
                            }
                        }
                    }


                    // Update runs after every R or A drag, even when no item fell inside the
                    // rectangle.
                    viewModel.Update();

                    Trace.WriteLine($"StartX {startX} StartY {startY} EndX {endX} EndY {endY} Rejected {rejected} Accepted {accepted}");
                }
            }
        }

        #endregion
    }
}
