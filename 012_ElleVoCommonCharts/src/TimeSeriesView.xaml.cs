/*
 * Code-behind for a chart view with three named series elements whose colours are driven by two
 * brush dependency properties, both two-way by default. Each change callback accepts only non-null
 * brushes. ChartAverageBrush colours series, and ChartSigmaBrush colours both stDevHigh and
 * stDevLow. The default brushes are public static properties.
 */
using Infragistics.Controls.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.Common.Charts
{
    public partial class TimeSeriesView : UserControl
    {
        /// <summary>
        /// The default Brushes.Blue is a shared frozen brush, so every view starts with it.
        /// </summary>
        public static readonly DependencyProperty ChartAverageBrushProperty = DependencyProperty.Register("ChartAverageBrush",
            typeof(Brush), typeof(TimeSeriesView), new FrameworkPropertyMetadata(DefaultAverageBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartAverageBrushChanged));

        public Brush ChartAverageBrush
        {
            get { return (Brush)GetValue(ChartAverageBrushProperty); }
            set { SetValue(ChartAverageBrushProperty, value); }
        }

        public static void OnChartAverageBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // A null or non-Brush value is ignored, and series keeps its current brush.
            if (obj is TimeSeriesView view
                && args.NewValue is Brush newBrush
                && newBrush != null)
            {
                view.SetCurrentValue(ChartAverageBrushProperty, args.NewValue);
                view.series.Brush = view.ChartAverageBrush;
            }
        }

        public static readonly DependencyProperty ChartSigmaBrushProperty = DependencyProperty.Register("ChartSigmaBrush",
            typeof(Brush), typeof(TimeSeriesView), new FrameworkPropertyMetadata(DefaultSigmaBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartSigmaBrushChanged));

        public Brush ChartSigmaBrush
        {
            get { return (Brush)GetValue(ChartSigmaBrushProperty); }
            set { SetValue(ChartSigmaBrushProperty, value); }
        }

        public static void OnChartSigmaBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is TimeSeriesView view
                && args.NewValue is Brush newBrush
                && newBrush != null)
            {
                view.SetCurrentValue(ChartSigmaBrushProperty, args.NewValue);
                // Both elements get the same brush, so one property change recolours the pair
                // together.
                view.stDevHigh.Brush = view.ChartSigmaBrush;
                view.stDevLow.Brush = view.ChartSigmaBrush;
            }
        }

        /// <summary>
        /// Each access builds a fresh gradient, white at offset 0 to light grey at offset 1, so a
        /// caller can change its copy without affecting others.
        /// </summary>
        public static Brush DefaultBackgroundBrush
        {
            get
            {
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

        public static Brush DefaultAverageBrush
        {
            get { return Brushes.Blue; }
        }

        /// <summary>
        /// Used as the ChartSigmaBrush metadata default and read once at registration.
        /// </summary>
        public static Brush DefaultSigmaBrush
        {
            get { return Brushes.Red; }
        }

        public TimeSeriesView() : base()
        {
            // Assigns series, stDevHigh and stDevLow from the markup, which the brush callbacks
            // dereference.
            InitializeComponent();
        }
    }
}
