/*
 * Code-behind for a scatter-plot view built on a XamDataChart, whose colours come from two brush
 * dependency properties that push each new brush into the control and the chart's parts. Axis
 * range and size handlers cache spans and pixel sizes, and UpdateScale turns them, together with
 * the chart's WindowRect, into ScaleX and ScaleY, announced through PropertyChanged. Mouse
 * handlers show the data coordinates under the pointer, copy them on double-click, and move
 * clicked points between accepted and rejected through an IEditPositionFix data context. Buttons
 * pan and zoom by editing the normalized WindowRect, and the export methods render the chart or
 * its grid to bitmaps, the clipboard or a PNG file. A ScatterPlotViewModel data context receives
 * this view on DataContextChanged and an Update call on each layout resize.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Infragistics;
using Infragistics.Controls;
using Infragistics.Controls.Charts;
using ElleVo.Common.Coordinates;
using Clipboard = System.Windows.Clipboard;
using ElleVo.Common.Charts.ViewModels;
using IEditPositionFix = ElleVo.Common.Charts.ViewModels.IEditPositionFix;
using Rect = System.Windows.Rect;
using Brushes = System.Windows.Media.Brushes;

namespace ElleVo.Common.Charts
{
    public partial class ScatterPlotView : INotifyPropertyChanged, IPrintableChart
    {
        #region Private Fields

        /// <summary>
        /// Defaults to black and binds two-way by default; OnForegroundBrushChanged copies each new
        /// brush into the control's Foreground.
        /// </summary>
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register(
                "ChartForeground",
                typeof(Brush),
                typeof(ScatterPlotView),
                new FrameworkPropertyMetadata(
                    DefaultForegroundBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnForegroundBrushChanged));

        /// <summary>
        /// The default is read from DefaultBackgroundBrush once, at registration;
        /// OnBackgroundBrushChanged spreads each new brush over the chart, the control and
        /// chartGrid.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register(
                "ChartBackground",
                typeof(Brush),
                typeof(ScatterPlotView),
                new FrameworkPropertyMetadata(
                    DefaultBackgroundBrush,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnBackgroundBrushChanged));

        /// <summary>
        /// Absolute span of each axis range in data units; null until that axis first raises
        /// RangeChanged.
        /// </summary>
        private double? xRange;
        private double? yRange;
        /// <summary>
        /// Axis sizes in pixels; null until the axis is sized, and reset to null when the new size
        /// is empty, which makes UpdateScale skip that axis.
        /// </summary>
        private double? yHeight;
        private double? xWidth;
        /// <summary>
        /// Backing fields for ScaleX and ScaleY.
        /// </summary>
        private double scaleX;
        private double scaleY;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The window-rect and vertical-zoom handlers are attached in OnLoaded, not here.
        /// </summary>
        public ScatterPlotView()
        {
            InitializeComponent();
            xamDataChart.UseFixedAspectZoom();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            xamDataChart.WindowRectChanged += OnDataChartWindowRectChanged;
            xamDataChart.VerticalZoombar.ZoomChanged += OnVerticalZoomChanged;
        }

        private void OnVerticalZoomChanged(object sender, ZoomChangedEventArgs e)
        {
            SetEqualZoomRanges();
        }
#endregion
        /// <summary>
        /// Passes the call straight through to the chart.
        /// </summary>
        public void Flush()
        {
            xamDataChart.Flush();
        }
        void SetEqualZoomRanges()
        {
        }
        #region Public Properties

        public static Brush DefaultForegroundBrush => Brushes.Black;

        public Brush ChartForeground
        {
            get { return (Brush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        /// <summary>
        /// Acts only when the new value is a Brush (the is test also rejects null), then mirrors it
        /// into Foreground so the control's inherited foreground follows the chart colour.
        /// </summary>
        public static void OnForegroundBrushChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var me = obj as ScatterPlotView;
            if (args.NewValue is Brush && args.NewValue != null)
            {
                me.SetCurrentValue(ChartForegroundProperty, args.NewValue);
                me.Foreground = me.ChartForeground;
            }
        }

        /// <summary>
        /// Each read creates a new brush; with the default start and end points the gradient runs
        /// diagonally from white at top-left to RGB(220,224,228) at bottom-right.
        /// </summary>
        public static Brush DefaultBackgroundBrush => new LinearGradientBrush
        {
            GradientStops = {
                new GradientStop {Color = System.Windows.Media.Color.FromRgb(255, 255, 255), Offset = 0},
                new GradientStop {Color = System.Windows.Media.Color.FromRgb(220, 224, 228), Offset = 1}
            }
        };

        public Brush ChartBackground
        {
            get { return (Brush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// <summary>
        /// Same null and type guard as the foreground callback; the brush goes to the plot area,
        /// the chart, the control and chartGrid, so both ExportDataChart and ExportAll show it.
        /// </summary>
        public static void OnBackgroundBrushChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var me = obj as ScatterPlotView;
            if (args.NewValue is Brush && args.NewValue != null)
            {
                me.SetCurrentValue(ChartBackgroundProperty, args.NewValue);
                me.xamDataChart.PlotAreaBackground = me.ChartBackground;
                me.xamDataChart.Background = me.ChartBackground;
                me.Background = me.ChartBackground;
                me.chartGrid.Background = me.ChartBackground;
            }
        }

        /// <summary>
        /// Pixels per data unit on the x axis as computed by UpdateScale; PropertyChanged is raised
        /// only when the new double differs exactly from the old one.
        /// </summary>
        public double ScaleX
        {
            get { return scaleX; }
            set
            {
                if (value == scaleX) return;
                scaleX = value;
                OnPropertyChanged("ScaleX");
            }
        }

        public double ScaleY
        {
            get { return scaleY; }
            set
            {
                if (value == scaleY) return;
                scaleY = value;
                OnPropertyChanged("ScaleY");
            }
        }

        #endregion Public Properties

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }

        #endregion INotifyPropertyChanged

        #region Event Handler 
        /// <summary>
        /// WindowRect width and height are divisors in UpdateScale, so any pan or zoom of the
        /// window recomputes both scales.
        /// </summary>
        private void OnDataChartWindowRectChanged(object sender, RectChangedEventArgs e)
        {
            var min = e.NewRect.Height > e.NewRect.Width ? e.NewRect.Width : e.NewRect.Height;
            var max = (e.NewRect.Height < e.NewRect.Width ? e.NewRect.Width : e.NewRect.Height);
            var test = max / min;
            UpdateScale();
        }

        #endregion

        #region Event Handlers
        private void XamDataChart_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
        }
        /// <summary>
        /// The absolute value keeps the span positive even if the minimum exceeds the maximum.
        /// </summary>
        private void xAxis_RangeChanged(object sender, AxisRangeChangedEventArgs e)
        {
            xRange = Math.Abs(e.MaximumValue - e.MinimumValue);

            UpdateScale();
        }

        /// <summary>
        /// Width is taken from the axis element itself, so it tracks only the horizontal extent
        /// that the x axis occupies.
        /// </summary>
        private void xAxis_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.IsEmpty) xWidth = null;
            else xWidth = e.NewSize.Width;
            UpdateScale();
        }

        private void yAxis_RangeChanged(object sender, AxisRangeChangedEventArgs e)
        {
            yRange = Math.Abs(e.MaximumValue - e.MinimumValue);

            UpdateScale();
        }

        private void yAxis_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.IsEmpty) yHeight = null;
            else yHeight = e.NewSize.Height;
            UpdateScale();
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Visible span is range × window fraction, so scale = pixels ÷ (range × fraction); for
        /// example an xWidth of 600 px, an xRange of 100 and a WindowRect.Width of 0.5 give 600 /
        /// 100 / 0.5 = 12 pixels per unit. Each axis is updated only once both of its cached values
        /// exist; a zero range or window size gives infinity, which is assigned as is.
        /// </summary>
        private void UpdateScale()
        {
            if (xRange != null && xWidth != null)
            {
                var newScaleX = xWidth.Value / xRange.Value / xamDataChart.WindowRect.Width;
                ScaleX = newScaleX;
            }

            if (yRange != null && yHeight != null)
            {
                var newScaleY = yHeight.Value / yRange.Value / xamDataChart.WindowRect.Height;
               ScaleY = newScaleY;
            }
        }

        /// <summary>
        /// A click on a point in acceptedSeries rejects it, and a click in rejectedSeries accepts
        /// it; clicks on other series, items that are not Points, or a data context without
        /// IEditPositionFix are ignored.
        /// </summary>
        private void xamDataChart_SeriesMouseLeftButtonDown(object sender, DataChartMouseButtonEventArgs e)
        {
            if (e.Item is Point)
            {
                var editFix = DataContext as IEditPositionFix;
                if (editFix != null)
                {
                    if (e.Series == acceptedSeries)
                    {
                        editFix.RejectPosition((Point)e.Item);
                        return;
                    }
                    if (e.Series == rejectedSeries)
                    {
                        editFix.AcceptPosition((Point)e.Item);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the coordinate text on every move, joining the two values with ", ".
        /// </summary>
        private void OnScatterChartMouseMove(object sender, MouseEventArgs e)
        {
            coordinateDisplay.Text = GetMousePosition(e).ToFormattedString(", ");
        }

        /// <summary>
        /// Takes the pointer position relative to xAxis, builds a ScalerParams from the current
        /// WindowRect and a box of x-axis width by y-axis height, and lets each axis map its pixel
        /// coordinate back to a data value.
        /// </summary>
        private Projected2D GetMousePosition(MouseEventArgs e)
        {
            var mousePosition = e.GetPosition(xAxis);
            Rect availableSpace = new Rect(0, 0, xAxis.ActualWidth, yAxis.ActualHeight);
            var London = new ScalerParams(xamDataChart.WindowRect, availableSpace, false);
            var xpos = xAxis.GetUnscaledValue(mousePosition.X, London);
            var ypos = yAxis.GetUnscaledValue(mousePosition.Y, London);
            return new Projected2D(xpos, ypos);
        }
        #endregion

        #region Text Helper Methods
        /// <summary>
        /// Chooses the action from the button's Tag and edits a copy of WindowRect (Rect is a
        /// struct), so the chart receives a single assignment at the end; an unknown tag reassigns
        /// the unchanged rect.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button clickedButton =
                sender as System.Windows.Controls.Button;
            if (clickedButton == null)
            {
                return;
            }

            string tag = clickedButton.Tag.ToString();

            // Make a copy of the current window.
            Rect windowRect = xamDataChart.WindowRect;

            // These are just some simple behaviors for each button
            if (tag.Equals("FitWindowButton"))
            {
                // Everything is bound within [0,1], so we can simply
                // align the window in the upper left corner, and make the window size large enough
                // to enclose everything:

                windowRect.X = 0.0;
                windowRect.Width = 1.0;
                windowRect.Y = 0.0;
                windowRect.Height = 1.0;
            }
            else if (tag.Equals("ZoomInButton"))
            {
                // NOTE: A little arbitrary, but we'll make the window 10% smaller, within some limitations
                windowRect.Width = Math.Max(0.1, windowRect.Width - 0.1);
                windowRect.Height = Math.Max(0.1, windowRect.Height - 0.1);
                // Now we need to make it so the window remains centered:
                // Since everything is bound in [0,1], we shift the window by 0.05 window units
                if (windowRect.Width > 0.1)
                {
                    // The width shrinks by 0.1 and X moves by half of that, so the centre stays
                    // put: width 0.3 at X 0.35 becomes width 0.2 at X 0.4, centred on 0.5 both
                    // times; at the 0.1 floor the window no longer moves.
                    windowRect.X = Math.Min(1.0, windowRect.X + 0.05);
                }
                if (windowRect.Height > 0.1)
                {
                    windowRect.Y = Math.Min(1.0, windowRect.Y + 0.05);
                }
            }
            else if (tag.Equals("ZoomOutButton"))
            {
                // NOTE: A little arbitrary, but we'll make the window 10% larger, within some limitations
                windowRect.Width = Math.Min(1.0, windowRect.Width + 0.1);
                windowRect.Height = Math.Min(1.0, windowRect.Height + 0.1);
                // Now we need to make it so the window remains centered:
                // Since everything is bound in [0,1], we shift the window by 0.05 window units
                if (windowRect.Width < 1.0)
                {
                    windowRect.X = Math.Max(0.0, windowRect.X - 0.05);
                }
                else
                {
                    // Once the width reaches the cap of 1.0 the window is pinned to the left edge;
                    // for example width 0.95 at X 0.025 becomes width 1.0 at X 0.
                    windowRect.X = 0.0;
                }
                if (windowRect.Height < 1.0)
                {
                    windowRect.Y = Math.Max(0.0, windowRect.Y - 0.05);
                }
                else
                {
                    windowRect.Y = 0.0;
                }
            }
            else if (tag.Equals("PanUpButton"))
            {
                windowRect.Y = Math.Max(0.0, windowRect.Y - 0.05);
            }
            else if (tag.Equals("PanDownButton"))
            {
                // Clamps so that Y + Height never exceeds 1; with a Height of 0.4 and a Y of 0.58,
                // Y becomes min(0.6, 0.63) = 0.6.
                windowRect.Y = Math.Min(1.0 - windowRect.Height, windowRect.Y + 0.05);
            }
            else if (tag.Equals("PanLeftButton"))
            {
                windowRect.X = Math.Max(0.0, windowRect.X - 0.05);
            }
            else if (tag.Equals("PanRightButton"))
            {
                // Same clamp horizontally: X + Width stays at most 1.
                windowRect.X = Math.Min(1.0 - windowRect.Width, windowRect.X + 0.05);
            }

            xamDataChart.WindowRect = windowRect;
        }
        #endregion
        #region WPF Utilities
        /// <summary>
        /// Renders the chart at 96 dpi into a bitmap of the given pixel size using its current
        /// layout, so a size other than the chart's actual size crops the image or leaves empty
        /// space.
        /// </summary>
        public void CopyDataChartToClipboard(int width, int height)
        {
            RenderTargetBitmap bitmapToCopy =
                new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmapToCopy.Render(xamDataChart);
            Clipboard.SetImage(bitmapToCopy);
        }

        /// <summary>
        /// Pixel size is the 96-dpi layout size scaled by the requested dpi; for example an
        /// ActualWidth of 800 at a dpiX of 300 gives 2500 pixels. File.Create overwrites any
        /// existing file at the path.
        /// </summary>
        public void ExportDataChart(string path, double dpiX, double dpiY)
        {
            var width = (int)(xamDataChart.ActualWidth * dpiX / 96);
            var height = (int)(xamDataChart.ActualHeight * dpiY / 96);
            RenderTargetBitmap bitmapToCopy = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Pbgra32);
            bitmapToCopy.Render(xamDataChart);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapToCopy));
            using (System.IO.Stream stm = System.IO.File.Create(path))
            {
                encoder.Save(stm);
            }
        }
        /// <summary>
        /// Uses the chart's actual size at 96 dpi, truncated to whole pixels.
        /// </summary>
        public RenderTargetBitmap ExportDataChart()
        {
            RenderTargetBitmap bitmapToCopy =
                new RenderTargetBitmap((int)xamDataChart.ActualWidth, (int)xamDataChart.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmapToCopy.Render(xamDataChart);
            return bitmapToCopy;
        }

        /// <summary>
        /// Renders chartGrid rather than xamDataChart alone, so the image takes in everything laid
        /// out in that grid.
        /// </summary>
        public RenderTargetBitmap ExportAll()
        {
            RenderTargetBitmap bitmapToCopy =
                new RenderTargetBitmap((int)chartGrid.ActualWidth, (int)chartGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmapToCopy.Render(chartGrid);
            return bitmapToCopy;
        }

        /// <summary>
        /// Forwards to the control's own Background, not ChartBackground, so a set through the
        /// interface does not reach the chart or chartGrid the way OnBackgroundBrushChanged does.
        /// </summary>
        Brush IPrintableChart.Background
        {
            get
            {
                return Background;
            }
            set
            {
                Background = value;
            }
        }

        /// <summary>
        /// Likewise forwards to the control's Foreground, bypassing ChartForeground.
        /// </summary>
        Brush IPrintableChart.Foreground
        {
            get
            {
                return Foreground;
            }
            set
            {
                Foreground = value;
            }
        }
        #endregion

        /// <summary>
        /// Copies the data coordinates under the pointer, computed the same way as the live
        /// coordinate display.
        /// </summary>
        private void xamDataChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GetMousePosition(e).ToClipboard();
        }

        /// <summary>
        /// Hands this view to a ScatterPlotViewModel data context; any other data context is
        /// ignored.
        /// </summary>
        private void ScatterPlotView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = DataContext as ScatterPlotViewModel;
            vm?.SetView(this);
        }

        /// <summary>
        /// Asks a ScatterPlotViewModel data context to refresh on every layout size change.
        /// </summary>
        private void LayoutRoot_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var vm = DataContext as ScatterPlotViewModel;
            vm?.Update();
        }
    }
}
