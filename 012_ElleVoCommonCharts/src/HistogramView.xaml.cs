using System.IO;
using Infragistics.Controls.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Clipboard = System.Windows.Clipboard;
using WindowResponse = Infragistics.Controls.Charts.WindowResponse;

namespace ElleVo.Common.Charts
{
    /// <summary>
    /// Interaction logic for HistogramView.xaml
    /// </summary>
    public partial class HistogramView : UserControl, IPrintableChart
    {
        #region Constructors

        public HistogramView()
        {
            InitializeComponent();

            // Zoom and pan are applied to the chart window at once rather than after the user
            // finishes the gesture.
            xamDataChart.WindowResponse = WindowResponse.Immediate;
        }

        #endregion

        #region Methods
        public void Flush()
        {
            // Makes the chart apply pending changes now, so a render or export that follows sees
            // the current data and brushes.
            xamDataChart.Flush();
        }

        public void ExportDataChart(string path, double dpiX, double dpiY)
        {
            // Pixel size is scaled from device-independent units at 96 per inch, so a chart 800
            // units wide exported at 192 dpi gives 1600 pixels. The cast truncates fractions, and
            // a chart that has not been laid out has zero size.
            var image = new RenderTargetBitmap((int)(xamDataChart.ActualWidth * dpiX / 96), (int)(xamDataChart.ActualHeight * dpiY / 96), dpiX, dpiY,
                                               PixelFormats.Pbgra32);

            image.Render(xamDataChart);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));

            // File.Create overwrites an existing file. The using block closes the stream even if
            // encoding fails.
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }

        public void CopyDataChartToClipboard(int width, int height)
        {
            // Width and height are pixels at 96 dpi, so they match device-independent units one to
            // one. Any area outside the chart stays transparent in the Pbgra32 bitmap.
            var image = new RenderTargetBitmap(width,height, 96, 96,
                                   PixelFormats.Pbgra32);

            image.Render(xamDataChart);
            // The clipboard receives the rendered bitmap as an image.
            Clipboard.SetImage(image);
        }

        public RenderTargetBitmap ExportDataChart(double dpiX, double dpiY)
        {
            // Pixel size is scaled by the requested dpi as in the file export, and the bitmap
            // itself is created at dpiX and dpiY, so the chart fills the larger image.
            var image = new RenderTargetBitmap((int)(xamDataChart.ActualWidth * dpiX / 96), (int)(xamDataChart.ActualHeight * dpiY / 96), dpiX, dpiY,
                                               PixelFormats.Pbgra32);

            image.Render(xamDataChart);
            return image;
        }

        #endregion

        #region Readonly Properties

        /// <summary>
        /// Default ChartBackground is a gradient from white to gray.
        /// </summary>
        public static Brush DefaultBackgroundBrush
        {
            // Each call builds a new gradient brush. The property metadata reads this once at
            // registration, so every instance shares that single default brush until a value is
            // set.
            get { return (new LinearGradientBrush { GradientStops =
                                { new GradientStop { Color = Color.FromRgb(255, 255, 255), Offset = 0 },
                                    new GradientStop { Color = Color.FromRgb(220, 224, 228), Offset = 1 } } }); }
        }

        /// <summary>
        /// Default ChartForeground is a black solid brush.
        /// </summary>
        public static Brush DefaultForegroundBrush
        {
            get { return Brushes.Black; }
        }

        /// <summary>
        /// Default ChartSeriesBrush is a black solid brush.
        /// </summary>
        public static Brush DefaultSeriesBrush
        {
            get { return Brushes.Black; }
        }

        /// <summary>
        /// Default ChartAverageBrush is a blue solid brush.
        /// </summary>
        public static Brush DefaultAverageBrush
        {
            get { return Brushes.Blue; }
        }

        /// <summary>
        /// Default ChartSigmaBrush is a red solid brush.
        /// </summary>
        public static Brush DefaultSigmaBrush
        {
            get { return Brushes.Red; }
        }

        /// <summary>
        /// Default ChartInfoBrush is a gray solid brush.
        /// </summary>
        public static Brush DefaultInfoBrush
        {
            // Each call builds a new brush. As with the background, the registered default is
            // created once and shared by all instances.
            get { return new SolidColorBrush(Color.FromRgb(145, 143, 143)); }
        }

        #endregion
        #region Public Instance Properties
        #region Chart Brushes

        /// <summary>
        /// A dependency property of type System.Windows.Media.Brush that defines the chart background.  Default is DefaultBackgroundBrush.
        /// </summary>
        public Brush ChartBackground
        {
            get { return (Brush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// <summary>
        /// A dependency property that defines the chart background brush.  Default is DefaultBackgroundBrush.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(Brush), typeof(HistogramView),
            new FrameworkPropertyMetadata(DefaultBackgroundBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBackgroundBrushChanged));

        /// <summary>
        /// Event handler that occurs when background value changes.
        /// </summary>
        /// <param name="obj">The source of the event.</param>
        /// <param name="args">Argument name and new value of event.</param>
        public static void OnBackgroundBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The callbacks are registered for HistogramView only, so obj is expected to be this
            // control type.
            var chartView = obj as HistogramView;

            // A null or non-Brush value is ignored, so clearing the property leaves the chart
            // parts with the brush they already had.
            if (!(args.NewValue is Brush) || args.NewValue == null)
                return;

            // SetCurrentValue stores the value without replacing a binding or local value, so a
            // two-way binding on this property stays in place.
            chartView.SetCurrentValue(HistogramView.ChartBackgroundProperty, args.NewValue);
            // The plot area and the surrounding chart get the same brush, so the background looks
            // continuous.
            chartView.xamDataChart.PlotAreaBackground = chartView.ChartBackground;
            chartView.xamDataChart.Background = chartView.ChartBackground;
        }

        /// <summary>
        /// A dependency property of type System.Windows.Media.Brush that defines the chart foreground color.  Default is DefaultForegroundBrush.
        /// </summary>
        public Brush ChartForeground
        {
            get { return (Brush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        /// <summary>
        /// A dependency property that defines the chart foreground brush.  Default is DefaultForegroundBrush.
        /// </summary>
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(Brush), typeof(HistogramView),
            new FrameworkPropertyMetadata(DefaultForegroundBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnForegroundBrushChanged));

        /// <summary>
        /// Event handler that occurs when foreground value changes.
        /// </summary>
        /// <param name="obj">The source of the event.</param>
        /// <param name="args">Argument name and new value of event.</param>
        public static void OnForegroundBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var chartView = obj as HistogramView;

            // A null or non-Brush value is ignored, and the labels, axes and curve keep their
            // previous brush.
            if (!(args.NewValue is Brush) || args.NewValue == null)
                return;

            chartView.SetCurrentValue(HistogramView.ChartForegroundProperty, args.NewValue);

            // The mean and standard deviation labels and their values follow the foreground brush
            // so they stay readable on the chosen background.
            chartView.avgLabel.Foreground = chartView.ChartForeground;
            chartView.avgText.Foreground = chartView.ChartForeground;
            chartView.stdLabel.Foreground = chartView.ChartForeground;
            chartView.stdText.Foreground = chartView.ChartForeground;

            //Primary
            chartView.columnNumXAxis.Foreground = chartView.ChartForeground;
            chartView.columnXAxis.Foreground = chartView.ChartForeground;
            chartView.columnXAxis.LabelSettings.Foreground = chartView.ChartForeground;
            chartView.columnYAxis.Foreground = chartView.ChartForeground;
            // The fitted normal curve is drawn with the foreground brush, not the series brush
            // used by the columns.
            chartView.normal.Brush = chartView.ChartForeground;
        }

        /// <summary>
        /// A dependency property of type System.Windows.Media.Brush that defines the chart color scale.  Default is DefaultSeriesBrush.
        /// </summary>
        public Brush ChartSeriesBrush
        {
            get { return (Brush)GetValue(ChartSeriesBrushProperty); }
            set { SetValue(ChartSeriesBrushProperty, value); }
        }

        /// <summary>
        /// A dependency property that defines the app palette series brush.  Default is DefaultSeriesBrush.
        /// </summary>
        public static readonly DependencyProperty ChartSeriesBrushProperty =
            DependencyProperty.Register("ChartSeriesBrush", typeof(Brush), typeof(HistogramView),
            new FrameworkPropertyMetadata(DefaultSeriesBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSeriesBrushChanged));

        /// <summary>
        /// Event handler that occurs when series value changes.
        /// </summary>
        /// <param name="obj">The source of the event.</param>
        /// <param name="args">Argument name and new value of event.</param>
        public static void OnSeriesBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var chartView = obj as HistogramView;

            // A null or non-Brush value is ignored, and the columns keep their previous brush.
            if (!(args.NewValue is Brush) || args.NewValue == null)
                return;

            chartView.SetCurrentValue(HistogramView.ChartSeriesBrushProperty, args.NewValue);

            // Only the histogram columns use the series brush.
            chartView.series.Brush = chartView.ChartSeriesBrush;
        }

        /// <summary>
        /// A dependency property of type System.Windows.Media.Brush that defines the chart average color.  Default is DefaultAverageBrush.
        /// </summary>
        public Brush ChartAverageBrush
        {
            get { return (Brush)GetValue(ChartAverageBrushProperty); }
            set { SetValue(ChartAverageBrushProperty, value); }
        }

        /// <summary>
        /// A dependency property that defines the app palette average brush.  Default is DefaultAverageBrush.
        /// </summary>
        public static readonly DependencyProperty ChartAverageBrushProperty =
            DependencyProperty.Register("ChartAverageBrush", typeof(Brush), typeof(HistogramView),
            new FrameworkPropertyMetadata(DefaultAverageBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartAverageBrushChanged));

        /// <summary>
        /// Event handler that occurs when average value changes.
        /// </summary>
        /// <param name="obj">The source of the event.</param>
        /// <param name="args">Argument name and new value of event.</param>
        public static void OnChartAverageBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var chartView = obj as HistogramView;

            // A null or non-Brush value is ignored, and the mean marker keeps its previous brush.
            if (!(args.NewValue is Brush) || args.NewValue == null)
                return;

            chartView.SetCurrentValue(HistogramView.ChartAverageBrushProperty, args.NewValue);

            //Primary
            chartView.MeanValueOverlay.Brush = chartView.ChartAverageBrush;
        }

        /// <summary>
        /// A dependency property of type System.Windows.Media.Brush that defines the chart sigma color.  Default is DefaultSigmaBrush.
        /// </summary>
        public Brush ChartSigmaBrush
        {
            get { return (Brush)GetValue(ChartSigmaBrushProperty); }
            set { SetValue(ChartSigmaBrushProperty, value); }
        }

        /// <summary>
        /// A dependency property that defines the app palette sigma brush.  Default is DefaultSigmaBrush.
        /// </summary>
        public static readonly DependencyProperty ChartSigmaBrushProperty =
            DependencyProperty.Register("ChartSigmaBrush", typeof(Brush), typeof(HistogramView),
            new FrameworkPropertyMetadata(DefaultSigmaBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartSigmaBrushChanged));

        /// <summary>
        /// Event handler that occurs when sigma value changes.
        /// </summary>
        /// <param name="obj">The source of the event.</param>
        /// <param name="args">Argument name and new value of event.</param>
        public static void OnChartSigmaBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var chartView = obj as HistogramView;

            // A null or non-Brush value is ignored, and both sigma markers keep their previous
            // brush.
            if (!(args.NewValue is Brush) || args.NewValue == null)
                return;

            chartView.SetCurrentValue(HistogramView.ChartSigmaBrushProperty, args.NewValue);

            //Primary
            chartView.StdDevHighValueOverlay.Brush = chartView.ChartSigmaBrush;
            // The low and high standard-deviation markers always share one brush.
            chartView.StdDevLowValueOverlay.Brush = chartView.ChartSigmaBrush;
        }

        /// <summary>
        /// A dependency property of type System.Windows.Media.Brush that defines the chart information strip color.  Default is DefaultInfoBrush.
        /// </summary>
        public Brush ChartInfoBrush
        {
            get { return (Brush)GetValue(ChartInfoBrushProperty); }
            set { SetValue(ChartInfoBrushProperty, value); }
        }

        /// <summary>
        /// A dependency property that defines the app palette information strip  brush.  Default is DefaultInfoBrush.
        /// </summary>
        public static readonly DependencyProperty ChartInfoBrushProperty =
            DependencyProperty.Register("ChartInfoBrush", typeof(Brush), typeof(HistogramView),
            new FrameworkPropertyMetadata(DefaultInfoBrush, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartInfoBrushChanged));

        /// <summary>
        /// Event handler that occurs when information strip value changes.
        /// </summary>
        /// <param name="obj">The source of the event.</param>
        /// <param name="args">Argument name and new value of event.</param>
        public static void OnChartInfoBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var chartView = obj as HistogramView;

            // A null or non-Brush value is ignored, and the strip keeps its previous fill.
            if (!(args.NewValue is Brush) || args.NewValue == null)
                return;

            chartView.SetCurrentValue(HistogramView.ChartInfoBrushProperty, args.NewValue);

            //Primary
            chartView.stdDevStrip1.Fill = chartView.ChartInfoBrush;
        }

        #endregion
        #endregion

        #region IPrintableChart Members

        /// <summary>
        /// These map to the control's own Background and Foreground, which are separate from
        /// ChartBackground and ChartForeground. Setting them does not run the brush callbacks
        /// above.
        /// </summary>
        Brush IPrintableChart.Background
        {
            get { return this.Background; }
            set { this.Background = value; }
        }

        Brush IPrintableChart.Foreground
        {
            get { return this.Foreground; }
            set { this.Foreground = value; }
        }

        public RenderTargetBitmap ExportAll(double dpiX, double dpiY)
        {
            // Renders the whole layout grid, not just the chart, so the mean and standard
            // deviation text and the info strip are part of the image. Sizing follows the same
            // 96-per-inch scaling as the chart exports.
            var image = new RenderTargetBitmap(((int)(layoutRoot.ActualWidth * dpiX / 96)), ((int)(layoutRoot.ActualHeight * dpiY / 96)), dpiX, dpiY, PixelFormats.Pbgra32);

            image.Render(layoutRoot);
            return image;
        }

        #endregion
    }
}
