using System;
using System.Drawing;
using System.Threading;
using ElleVo.Video.Models;
using Xunit;
using ZXing;
using ZXing.Common;

namespace ElleVo.Video.Tests
{
    // Under Mono the negative paths (no code in the frame, a second scan replacing a cached
    // result) cannot run: they hand the frame to Marshal.ReleaseComObject, which only takes a
    // real COM object of the MFormats SDK.
    public class QrCodeTests
    {
        const string Text = "ElleVo video channel 7";

        static Bitmap EncodeQr(string text, int width, int height, bool lightOnDark = false)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 4 },
            };
            if (lightOnDark)
            {
                writer.Renderer = new ZXing.Rendering.BitmapRenderer { Foreground = Color.White, Background = Color.Black };
            }
            return writer.Write(text);
        }

        [Fact]
        public void Processor_ReadsCodeFromFrame_WithChannelDefaults()
        {
            // Channel defaults: detection down-sampled to 640x480; the frame is 1280x960.
            var config = new VideoChannelConfig { DetectQRCodes = true };
            var processor = new QrCodeProcessor(new Player());
            processor.UpdateConfig(config);
            processor.Interval = TimeSpan.Zero; // held at the one-second minimum

            using (var code = EncodeQr(Text, 1280, 960))
            using (var frame = new BitmapFrame(code))
            {
                processor.OnNext(frame);
                Assert.Null(processor.QrCode); // within the interval: no scan yet

                Thread.Sleep(1100);
                processor.OnNext(frame);
                Assert.Equal(Text, processor.QrCode);
            }
        }

        [Fact]
        public void Detector_ReadsLightOnDarkCode_WhenColoursInverted()
        {
            var detector = new QrDetector { InvertColours = true };

            using (var code = EncodeQr(Text, 400, 400, lightOnDark: true))
            using (var frame = new BitmapFrame(code))
            {
                var result = detector.DetectQr(frame);

                Assert.Equal(Text, result.Result.Text);
                Assert.Equal(BarcodeFormat.QR_CODE, result.Result.BarcodeFormat);
            }
        }

        [Fact]
        public void ToRectange_PadsTruncatedBounds()
        {
            // Bounds x 10..49.8, y 20..59.8: 39x39 after truncation, then 10 px on every side.
            var points = new[] { new ResultPoint(10f, 20f), new ResultPoint(49.8f, 20f), new ResultPoint(10f, 59.8f) };

            Assert.Equal(new Rectangle(0, 10, 59, 59), points.ToRectange(new Size(10, 10)));
            Assert.Equal(Rectangle.Empty, ((ResultPoint[])null).ToRectange(new Size(10, 10)));
        }

        [Fact]
        public void OverlayBitmap_BorderHasRequestedThickness()
        {
            using (var bitmap = FrameOverlay.CreateBitmap(60, 60, "", new PointF(5, 5), 6))
            {
                Assert.NotEqual(0, bitmap.GetPixel(2, 30).A);
            }
        }
    }
}
