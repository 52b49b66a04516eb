/*
 * Hosts a data chart where clicking a point moves it between the accepted and rejected series. It
 * also exposes brush settings for the background, foreground, average line and sigma lines. Clicks
 * go to the view model in DataContext, which does the actual accept or reject. Each of the three
 * dependency properties has a changed callback that copies the new brush onto named chart elements
 * from the XAML, and a null brush is ignored. ChartForeground is a plain property that writes
 * straight to the axes, the chart and the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElleVo.Common.Charts.ViewModels;
using Infragistics.Controls.Charts;

namespace ElleVo.Common.Charts.Views
{
    /// <summary>
    /// Interaction logic for DataEditingCountTimeSeriesView.xaml
    /// </summary>
    public partial class DataEditingCountTimeSeriesView
    {
        #region Dependency Properties

        /// <summary>
        /// Chart background brush DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof (Brush), typeof (DataEditingCountTimeSeriesView),
                new FrameworkPropertyMetadata(DefaultBackgroundBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBackgroundBrushChanged));

        /// <summary>
        /// Chart average overlay brush DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ChartAverageBrushProperty =
            DependencyProperty.Register("ChartAverageBrush", typeof (Brush), typeof (DataEditingCountTimeSeriesView),
                new FrameworkPropertyMetadata(DefaultAverageBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartAverageBrushChanged));

        /// <summary>
        /// Chart sigma overlay brush DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ChartSigmaBrushProperty =
            DependencyProperty.Register("ChartSigmaBrush", typeof (Brush), typeof (DataEditingCountTimeSeriesView),
                new FrameworkPropertyMetadata(DefaultSigmaBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartSigmaBrushChanged));
        #endregion


        #region Constructor

        /// <summary>
        /// InitializeComponent assigns the named chart elements used by the click handler and the
        /// brush callbacks, so they are null until it has run.
        /// </summary>
        public DataEditingCountTimeSeriesView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A click on the accepted series asks the view model to reject that observation, and a
        /// click on the rejected series asks it to accept it. Clicks on other series, or on items
        /// that are not EditableChartObservation, do nothing.
        /// </summary>
        private void OnSeriesClick(object sender, DataChartMouseButtonEventArgs e)
        {
            if (e.Item is EditableChartObservation)
            {
                // The DataContext must be a DataEditingTimeSeriesViewModel for the calls below to
                // reach a view model.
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
                // A new gradient is built on every read. With the default start and end points it
                // runs from white at the top-left to a light grey at the bottom-right. The
                // dependency property metadata reads it once at registration, so all views share
                // that single default instance.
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
            // Unlike the shared Brushes instances above, this returns a new brush on every read.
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
            // The callback copies the new brush onto the chart. A null new value returns early and
            // leaves the chart's current brushes as they are.
            var target = obj as DataEditingCountTimeSeriesView;
            var brush = args.NewValue as Brush;
            if (brush == null || brush == null)
            {
                return;
            }

            // After the value is stored, the same brush fills both the plot area and the chart's
            // outer background.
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
            // The getter reports only the x axis brush. The setter pushes one brush to both axes,
            // the x axis labels, the chart and the control itself, so reading it back reflects the
            // x axis alone.
            get { return xAxis.Foreground; }
            set
            {
                xAxis.Foreground = value;
                xAxis.LabelSettings.Foreground = value;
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
            get { return (Brush) GetValue(ChartAverageBrushProperty); }
            set { SetValue(ChartAverageBrushProperty, value); }
        }

        /// <summary>
        /// Is invoked when the ChartAverageBrush changes.
        /// </summary>
        public static void OnChartAverageBrushChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // Applies the new brush to the average line series and ignores null values.
            var target = obj as DataEditingCountTimeSeriesView;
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
            get { return (Brush) GetValue(ChartSigmaBrushProperty); }
            set { SetValue(ChartSigmaBrushProperty, value); }
        }

        /// <summary>
        /// Is invoked when the ChartSigmaBrush changes.
        /// </summary>
        public static void OnChartSigmaBrushChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // A non-null sigma brush is shared by both the stDevLow and stDevHigh series, so the
            // two bands always get the same colour from here.
            var target = obj as DataEditingCountTimeSeriesView;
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
    }
}
