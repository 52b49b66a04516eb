/*
 * Code-behind for a zoomable chart view that exposes three brush dependency properties so hosts
 * can restyle it. Each property registers a default brush and a change callback. The callback
 * ignores anything that is not a non-null Brush, otherwise stores it with SetCurrentValue. For
 * background and series, it then copies the brush onto the named elements dataChart and series.
 * All three properties bind two-way by default.
 */
using Infragistics.Controls.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.Common.Charts
{
    public partial class SimpleZoomableTimeSeriesView : UserControl
    {
        /// <summary>
        /// The DefaultBackgroundBrush getter runs once, here at registration, so every view starts
        /// with that single default instance until a new value replaces it.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty = DependencyProperty.Register("ChartBackground",
            typeof(Brush), typeof(SimpleZoomableTimeSeriesView), new FrameworkPropertyMetadata(DefaultBackgroundBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBackgroundBrushChanged));

        public Brush ChartBackground
        {
            get { return (Brush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        public static void OnBackgroundBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // A null or non-Brush value falls through, so the plot area keeps whatever brush it
            // had before.
            if (obj is SimpleZoomableTimeSeriesView view
                && args.NewValue is Brush newBrush
                && newBrush != null)
            {
                view.SetCurrentValue(ChartBackgroundProperty, args.NewValue);
                // WPF does not raise this callback for the registered default, so the plot area
                // only receives values that replace the default.
                view.dataChart.PlotAreaBackground = view.ChartBackground;
            }
        }

        private static Brush DefaultBackgroundBrush
        {
            get
            {
                // LinearGradientBrush runs from (0,0) to (1,1) by default, so this shades
                // diagonally from white at offset 0 to light grey at offset 1.
                return new LinearGradientBrush
                {
                    GradientStops =
                    {
                        new GradientStop
                        {
                            Color = Color.FromRgb(255, 255, 255),
                            Offset = 0.0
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

        public static readonly DependencyProperty ChartForegroundProperty = DependencyProperty.Register("ChartForeground",
            typeof(Brush), typeof(SimpleZoomableTimeSeriesView), new FrameworkPropertyMetadata(DefaultForegroundBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnForegroundBrushChanged));

        public Brush ChartForeground
        {
            get { return (Brush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        public static void OnForegroundBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is SimpleZoomableTimeSeriesView view
                && args.NewValue is Brush newBrush
                && newBrush != null)
            {
                // Only the stored value changes here; this callback updates no chart element.
                view.SetCurrentValue(ChartForegroundProperty, args.NewValue);
            }
        }

        private static Brush DefaultForegroundBrush
        {
            get { return Brushes.Black; }
        }

        /// <summary>
        /// The default is the shared, frozen Brushes.Green.
        /// </summary>
        public static readonly DependencyProperty ChartSeriesBrushProperty = DependencyProperty.Register("ChartSeriesBrush",
            typeof(Brush), typeof(SimpleZoomableTimeSeriesView), new FrameworkPropertyMetadata(DefaultSeriesBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSeriesBrushBrushChanged));

        public Brush ChartSeriesBrush
        {
            get { return (Brush)GetValue(ChartSeriesBrushProperty); }
            set { SetValue(ChartSeriesBrushProperty, value); }
        }

        public static void OnSeriesBrushBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is SimpleZoomableTimeSeriesView view
                && args.NewValue is Brush newBrush
                && newBrush != null)
            {
                view.SetCurrentValue(ChartSeriesBrushProperty, args.NewValue);
                // Copies the accepted brush onto the series element's Brush so its colour follows
                // the property.
                view.series.Brush = view.ChartSeriesBrush;
            }
        }

        private static Brush DefaultSeriesBrush
        {
            get { return Brushes.Green; }
        }

        public SimpleZoomableTimeSeriesView() : base()
        {
            // Assigns dataChart and series from the markup; the change callbacks dereference them.
            InitializeComponent();
        }
    }
}
