/*
 * Shows laser waterfall scan-line chunks as grayscale images. Setting Waterfall unsubscribes the
 * old source, clears Images, subscribes the new source and renders the chunks it returns; later
 * add and remove events then append a bitmap or drop the oldest one. Every change to Images is
 * posted to the dispatcher captured at construction, while bitmaps are built on the calling thread
 * and frozen. A single shared ScaleTransform lets FlipHorizontal mirror every image at once.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Xceed.Wpf.Toolkit;
using ElleVo.Common.Extensions;
using ElleVo.Common.Las;
using ElleVo.Common.Las.Core;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using Point = System.Windows.Point;

namespace ElleVo.NavViewCore.Las.ViewModels
{
    public class WaterFallViewModel : Tool
    {
        private Waterfall waterfall;
        private readonly Dispatcher dispatcher;
        private bool flipHorizontal;
        private readonly ScaleTransform imageRenderTransform;
        /// <summary>
        /// Stays at 96 until OnViewReady reads the display scale, so chunks added before then are
        /// built at 96 DPI.
        /// </summary>
        private double dpiX = 96.0;
        private double dpiY = 96.0;

        public WaterFallViewModel()
        {
            DisplayName = "Laser Waterfall";
            Images = new ObservableCollection<BitmapWithText>();
            imageRenderTransform = new ScaleTransform(1.0, 1.0);
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public override PaneLocation PreferredLocation => PaneLocation.Floating;

        public override double PreferredWidth => 1400d;

        public Waterfall Waterfall
        {
            get => waterfall;
            set
            {
                // Old handlers are removed before the new source is set, so events from a previous
                // waterfall stop adding images.
                CleanupWaterfall();
                waterfall = value;
                InitializeWaterfall();
                NotifyOfPropertyChange("Waterfall");
            }
        }

        public ObservableCollection<BitmapWithText> Images { get; }

        public bool FlipHorizontal
        {
            get => flipHorizontal;
            set
            {
                if (flipHorizontal == value)
                    return;
                flipHorizontal = value;
                // A ScaleX of -1 mirrors horizontally, and the change reaches all images because
                // they hold this same transform instance.
                imageRenderTransform.ScaleX = flipHorizontal ? -1.0 : 1.0;
            }
        }

        private void WaterfallOnScanLineChunkAdded(object sender, ScanLineChunkEventAgs e)
        {
            AddChunk(e.ScanLineChunk);
        }

        private void WaterfallOnScanLineChunkRemoved(object sender, ScanLineChunkEventAgs e)
        {
            RemoveChunk(e.ScanLineChunk);
        }

        private void InitializeWaterfall()
        {
            if (waterfall == null)
                return;
            // Chunks returned by Subscribe are rendered immediately, so the list starts with them
            // before any later add events arrive.
            foreach (var scanLineChunk in waterfall.Subscribe(WaterfallOnScanLineChunkAdded, WaterfallOnScanLineChunkRemoved))
                AddChunk(scanLineChunk);
        }

        private void CleanupWaterfall()
        {
            if (waterfall == null)
                return;
            waterfall.ScanLineChunkAdded -= WaterfallOnScanLineChunkAdded;
            waterfall.ScanLineChunkRemoved -= WaterfallOnScanLineChunkRemoved;
            dispatcher.InvokeWithoutBlocking(() => Images.Clear());
        }

        protected override void OnViewReady(object view)
        {
            if (view is Visual visual)
            {
                var source = PresentationSource.FromVisual(visual);
                if (source?.CompositionTarget != null)
                {
                    // M11 and M22 are the device scale factors; for example, at 150% scaling M11
                    // is 1.5, giving 144 DPI.
                    dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                    dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
                CleanupWaterfall();
            base.OnDeactivate(close);
        }

        private void AddChunk(ScanLineChunk scanLineChunk)
        {
            if (scanLineChunk == null || !scanLineChunk.ScanLines.Any())
                return;
            var count = scanLineChunk.ScanLines.Count;
            // Rows are padded to the widest line; shorter lines leave zero bytes at the end of their
            // row.
            var scanLineWidth = scanLineChunk.ScanLines.Max(i => i.NumberOfPoints);
            // Gray8 uses one byte per pixel; for example, 3 lines whose widest has 500 points give
            // a 1500-byte buffer.
            var pixels = new byte[scanLineWidth * count];
            using (var stream = new MemoryStream(pixels))
            {
                var row = 0;
                foreach (ILasWaterfallLine scanLine in scanLineChunk.ScanLines)
                {
                    // Each line starts at row times width, and the long cast keeps that offset
                    // from overflowing int.
                    stream.Position = (long) row++ * scanLineWidth;
                    stream.Write(scanLine.Intensity8Bit, 0, scanLine.Intensity8Bit.Length);
                }
            }
            var pixelFormat = PixelFormats.Gray8;
            // For Gray8 this is (8 + 7) / 8 = 1 byte per pixel, so the stride equals
            // scanLineWidth.
            int stride = (pixelFormat.BitsPerPixel + 7) / 8 * scanLineWidth;
            var source = BitmapSource.Create(scanLineWidth, count, dpiX, dpiY, pixelFormat, null, pixels, stride);
            // Freezing lets the bitmap be used on the UI thread even though it was created on
            // another thread.
            source.Freeze();
            AddImage(new BitmapWithText
            {
                ImageSource = source,
                RenderTransform = imageRenderTransform,
                DisplayText = scanLineChunk.ScanLines.First().UtcTime.ToLongTimeString()
            });
        }

        private void RemoveChunk(ScanLineChunk scanLineChunk)
        {
            // The removed chunk is not looked up; the first image is dropped, which keeps Images
            // in step only while chunks are removed in the order they were added.
            dispatcher.InvokeWithoutBlocking(() => Images.RemoveAt(0));
        }

        private void AddImage(BitmapWithText item)
        {
            dispatcher.InvokeWithoutBlocking(() => Images.Add(item));
        }

        private void RemoveImage(BitmapWithText item)
        {
            dispatcher.InvokeWithoutBlocking(() => Images.Remove(item));
        }
    }
}
