/*
 * Shows a histogram chart with two draggable value overlays that set the lower and upper gates of
 * a RangeHistogram view model. It also renders the chart, or the whole layout, to bitmaps for a
 * file, the clipboard or the caller. Pointer positions become axis values through the chart's
 * current zoom window. While dragging, each move updates MinGate or MaxGate on the cached view
 * model. Releasing the button reports both bounds, larger first, to the data context.
 */
using Infragistics.Controls.Charts;
using static ElleVo.Common.MathUtils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using ElleVo.Common.Units;

namespace ElleVo.Common.Charts
{
    public partial class RangeHistogramView : UserControl
    {
        /// <summary>
        /// Axis value under the pointer when an overlay was last pressed.
        /// </summary>
        double moveStartingX = 0.0;
        /// <summary>
        /// Cached from DataContext and null until a RangeHistogram is assigned. The drag handler
        /// skips updates while it is null.
        /// </summary>
        RangeHistogram viewModel;

        public RangeHistogramView()
        {
            // Added before InitializeComponent, so the resource already exists when the markup is
            // loaded.
            Resources.Add("StdRegionThicknessKey", 0.5);
            InitializeComponent();

            // Makes the chart apply zoom and pan changes at once, rather than after the gesture
            // ends.
            xamDataChart.WindowResponse = WindowResponse.Immediate;
        }

        public void ExportDataChart(string path, double dpiX, double dpiY)
        {
            // Layout units are 1/96 inch, so the pixel size is the layout size times dpi/96. A
            // 400-unit-wide chart at 192 dpi gives 800 pixels.
            RenderTargetBitmap renderBitmap =
                new RenderTargetBitmap((int)(xamDataChart.ActualWidth * dpiX / 96d),
                                       (int)(xamDataChart.ActualHeight * dpiY / 96d),
                                       dpiX, dpiY, PixelFormats.Pbgra32);
            renderBitmap.Render(xamDataChart);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));
            // File.Create replaces any existing file at the path. The using block closes the
            // stream after the PNG is written.
            using (Stream fileStream = File.Create(path))
            {
                pngImage.Save(fileStream);
            }
        }

        public void CopyDataChartToClipboard(int width, int height)
        {
            // Width and height are used as given, as pixels at 96 dpi, rather than taken from the
            // chart's size.
            RenderTargetBitmap renderBitmap =
                new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(xamDataChart);
            Clipboard.SetImage(renderBitmap);
        }

        /// <summary>
        /// The pixel count is scaled by dpi/96 as in the file export, and the bitmap is tagged with
        /// the same dpi.
        /// </summary>
        public RenderTargetBitmap ExportDataChart(double dpiX, double dpiY)
        {
            RenderTargetBitmap renderBitmap =
                new RenderTargetBitmap((int)(xamDataChart.ActualWidth * dpiX / 96d),
                                       (int)(xamDataChart.ActualHeight * dpiY / 96d),
                                       dpiX, dpiY, PixelFormats.Pbgra32);
            renderBitmap.Render(xamDataChart);

            return renderBitmap;
        }

        public RenderTargetBitmap ExportAll(double dpiX, double dpiY)
        {
            // Uses the same dpi scaling as the chart export, but renders layoutRoot so the whole
            // layout is captured.
            RenderTargetBitmap renderBitmap =
                new RenderTargetBitmap((int)(layoutRoot.ActualWidth * dpiX / 96d),
                                       (int)(layoutRoot.ActualHeight * dpiY / 96d),
                                       dpiX, dpiY, PixelFormats.Pbgra32);
            renderBitmap.Render(layoutRoot);

            return renderBitmap;
        }

        private void ValueOverlayMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Converts the pointer's X, measured from the series, into an axis value. It uses the
            // current zoom window and a viewport the size of the axes.
            Point mousePoint = e.GetPosition(normalSeries);

            NumericXAxis xAxis = xamDataChart.Axes.OfType<NumericXAxis>().First();
            NumericYAxis yAxis = xamDataChart.Axes.OfType<NumericYAxis>().First();
            Rect dataPlaceRect = new Rect(0d,
                                          0d,
                                          xAxis.ActualWidth,
                                          yAxis.ActualHeight);

            ScalerParams scalerParams =
                new ScalerParams(xamDataChart.WindowRect, dataPlaceRect, false);

            moveStartingX = xAxis.GetUnscaledValue(mousePoint.X, scalerParams);
        }

        private void ValueOverlayMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePoint = e.GetPosition(normalSeries);

                NumericXAxis xAxis = xamDataChart.Axes.OfType<NumericXAxis>().First();
                NumericYAxis yAxis = xamDataChart.Axes.OfType<NumericYAxis>().First();
                Rect dataPlaceRect = new Rect(0d,
                                              0d,
                                              xAxis.ActualWidth,
                                              yAxis.ActualHeight);

                ScalerParams scalerParams =
                    new ScalerParams(xamDataChart.WindowRect, dataPlaceRect, false);

                double moveValue = xAxis.GetUnscaledValue(mousePoint.X, scalerParams);

                double movingRange = xAxis.ActualMaximumValue - xAxis.ActualMinimumValue;

                // Skips moves under 1% of the visible axis range, e.g. under 2 on an axis from 0
                // to 200. Also skips positions outside the column axis limits.
                if (Math.Abs((sender as ValueOverlay).Value - moveValue) > movingRange / 100.0 &&
                    moveValue <= columnNumXAxis.MaximumValue &&
                    moveValue >= columnNumXAxis.MinimumValue)
                {
                    // BoundOverlay2 drives the lower gate and BoundOverlay1 the upper one.
                    if (sender == BoundOverlay2)
                    {
                        if (viewModel != null)
                        {
                            viewModel.MinGate = moveValue;
                        }
                    }
                    else if (sender == BoundOverlay1)
                    {
                        if (viewModel != null)
                        {
                            viewModel.MaxGate = moveValue;
                        }
                    }
                }
            }
        }

        private void ValueOverlayMouseUp(object sender, MouseButtonEventArgs e)
        {
            double overlayValue = BoundOverlay1.Value;
            double minGate = BoundOverlay2.Value;

            // Refresh All instance bounds
            if (this.DataContext is RangeHistogram)
            {
                // Passes the larger value first, so the bounds stay ordered even if the overlays
                // were dragged past each other. Values 3 and 7 give NotifyBoundsChanged(7, 3).
                if (overlayValue > minGate)
                {
                    (this.DataContext as RangeHistogram).NotifyBoundsChanged(overlayValue, minGate);
                }
                else
                {
                    (this.DataContext as RangeHistogram).NotifyBoundsChanged(minGate, overlayValue);
                }
            }

            // Clears any cursor override so the normal cursor returns after the drag.
            if (Mouse.OverrideCursor != null)
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context leaves the previously cached view model in place.
            if (e.NewValue is RangeHistogram)
            {
                viewModel = e.NewValue as RangeHistogram;
            }
        }
    }
}
