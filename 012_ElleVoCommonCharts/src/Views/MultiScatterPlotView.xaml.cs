/*
 * A WPF control that shows a scatter chart with an accepted series and a rejected series. Clicking
 * a point in either series asks the MultiScatterPlotViewModel in DataContext to move that
 * observation to the other state. Static default brushes seed the dependency properties for the
 * background, average and sigma colors. The background property's change callback copies its brush
 * into the data chart, while ChartForeground writes directly to both axes, the chart and the
 * control itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using ElleVo.Common.Charts.ViewModels;

namespace ElleVo.Common.Charts.Views
{
    /// Interaction logic for MultiScatterPlotView.xaml
    public partial class MultiScatterPlotView : UserControl, IPrintableChart
    {
        public MultiScatterPlotView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles a click on a chart point. Items that are not EditableChartObservation are
        /// ignored. DataContext is cast with `as`, so it must be a MultiScatterPlotViewModel
        /// whenever an observation can be clicked.
        /// </summary>
        void OnSeriesClick(object sender, DataChartMouseButtonEventArgs e)
        {
            if (e.Item is EditableChartObservation)
            {
                MultiScatterPlotViewModel model = this.DataContext as MultiScatterPlotViewModel;
                
                // Series are compared by reference: a point in the accepted series is rejected and
                // a point in the rejected series is accepted. A click on any other series does
                // nothing.
                if (e.Series == this.acceptedSeries)
                {
                    model.RejectPosition((EditableChartObservation)e.Item);
                } else if (e.Series == this.rejectedSeries) {
                    model.AcceptPosition((EditableChartObservation)e.Item);
                }
            }
        }
      
        /// The default background brush.
        public static Brush DefaultBackgroundBrush
        {
            // Each read builds a new gradient from white at offset 0 to the second stop color at
            // offset 1, so callers never share one instance. The background property's metadata
            // default reads this once, at registration.
            get {
                return new LinearGradientBrush()
                {
                    GradientStops = {
                        new GradientStop() { Color = Color.FromRgb(0xFF, 0xFF, 0xFF), Offset=0 },
                        new GradientStop() { Color = Color.FromRgb(0xDC, 0xE0, 0xE4), Offset=1 },
                    }
                };
            }
        }

        /// The default foreground brush.
        public static Brush DefaultForegroundBrush
        {
            get { return Brushes.Black; }
        }

        /// The default series brush.
        public static Brush DefaultSeriesBrush
        {
            get { return Brushes.Black; }
        }

        /// The default average brush.
        public static Brush DefaultAverageBrush
        {
            get { return Brushes.Blue; }
        }

        /// The default sigma brush.
        public static Brush DefaultSigmaBrush
        {
            get { return Brushes.Red; }
        }

        /// The default info brush.
        public static Brush DefaultInfoBrush
        {
            // Unlike the shared Brushes values returned by the other defaults, this returns a new
            // SolidColorBrush on every read.
            get { return new SolidColorBrush(Color.FromRgb(0x91, 0x8f, 0x8f)); }
        }

     #region IPrintableChart Members

        /// <summary>
        /// An explicit interface member that forwards to the UserControl's own Background. Setting
        /// it through IPrintableChart does not change ChartBackground or the data chart.
        /// </summary>
        Brush IPrintableChart.Background
        {
            get { return this.Background; }
            set { this.Background = value; }
        }

        /// <summary>
        /// Forwards to the control's own Foreground. Unlike ChartForeground, setting it does not
        /// touch the axes or the data chart.
        /// </summary>
        Brush IPrintableChart.Foreground
        {
            get
            {
                return this.Foreground;
            }
            set
            {
                this.Foreground = value;
            }
        }
        #endregion

        /// ChartBackground Dependency Property
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", 
                                        typeof(Brush), 
                                        typeof(MultiScatterPlotView),
                                        new FrameworkPropertyMetadata(DefaultBackgroundBrush, 
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
                                            new PropertyChangedCallback(OnBackgroundBrushChanged)));

        /// Gets or sets the ChartBackground property.  This dependency property 
        /// indicates the chart background.
        public Brush ChartBackground
        {
            get { return (Brush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// Handles changes to the ChartBackground property.
        public static void OnBackgroundBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // A null brush, or a value that is not a Brush, is ignored and leaves the chart's
            // current brushes in place.
            var o = (obj as MultiScatterPlotView);
            if (args.NewValue == null) { return; }
            if (!(args.NewValue is Brush)) { return; }
            // SetCurrentValue stores the value without replacing any binding, so a two-way binding
            // on ChartBackground keeps working.
            o.SetCurrentValue(ChartBackgroundProperty, args.NewValue);
            // The same brush paints both the plot area and the chart behind it. For example,
            // setting ChartBackground to Brushes.White turns both areas white.
            o.dataChart.PlotAreaBackground = o.ChartBackground;
            o.dataChart.Background = o.ChartBackground;
        }

        /// ChartAverageBrush Dependency Property

        public static readonly DependencyProperty ChartAverageBrushProperty =
            DependencyProperty.Register("ChartAverageBrush", 
                                        typeof(Brush), 
                                        typeof(MultiScatterPlotView),
                                        new FrameworkPropertyMetadata(DefaultAverageBrush, 
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
                                            new PropertyChangedCallback(OnChartAverageBrushChanged)));

        /// Gets or sets the ChartAverageBrush property.  This dependency property 
        /// indicates the color of average line on the chart.
        public Brush ChartAverageBrush
        {
            get { return (Brush)GetValue(ChartAverageBrushProperty); }
            set { SetValue(ChartAverageBrushProperty, value); }
        }

        /// Handles changes to the ChartAverageBrush property.
        public static void OnChartAverageBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MultiScatterPlotView target = (MultiScatterPlotView)obj;
            if (args.NewValue == null) { return; }
            if (!(args.NewValue is Brush)) { return; }
            // Only re-stores the value with SetCurrentValue. Unlike the background callback, it
            // sets no property on the chart elements here.
            target.SetCurrentValue(ChartAverageBrushProperty, args.NewValue);
        }

        /// ChartSigmaBrush Dependency Property
        public static readonly DependencyProperty ChartSigmaBrushProperty =
            DependencyProperty.Register("ChartSigmaBrush",
                                        typeof(Brush),
                                        typeof(MultiScatterPlotView),
                                        new FrameworkPropertyMetadata(DefaultSigmaBrush, 
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
                                            new PropertyChangedCallback(OnChartSigmaBrushChanged)));

        /// Gets or sets the ChartSigmaBrush property.  This dependency property 
        /// indicates the color of sigma lines on the chart.
        public Brush ChartSigmaBrush
        {
            get { return (Brush)GetValue(ChartSigmaBrushProperty); }
            set { SetValue(ChartSigmaBrushProperty, value); }
        }

        /// Handles changes to the ChartSigmaBrush property.
        public static void OnChartSigmaBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MultiScatterPlotView target = (MultiScatterPlotView)obj;
            if (args.NewValue == null) { return; }
            if (!(args.NewValue is Brush)) { return; }
            // Like the average callback, this ignores null and non-Brush values and only re-stores
            // the new brush.
            target.SetCurrentValue(ChartSigmaBrushProperty, args.NewValue);
        }

        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target.
        /// Reading returns only the x axis foreground. Writing sets the x axis, y axis, chart and
        /// control foregrounds together, so they stay in step only when they are changed through
        /// this setter.
        /// </summary>
        public Brush ChartForeground
        {
            get
            {
                return xAxis.Foreground;
            }
            set
            {
                xAxis.Foreground = value;
                yAxis.Foreground = value;
                dataChart.Foreground = value;
                this.Foreground = value;
            }
        }
    }
}
