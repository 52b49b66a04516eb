/*
 * Finds QR codes in video frames with a ZXing BarcodeReader. The main DetectQr clones the frame as
 * RGBA, wraps the clone's pixel buffer in a Bitmap, optionally inverts and rescales it, then
 * decodes it. On success it hands the clone, the bitmap and the result to an MFrameBitmapResult
 * that the caller must dispose. Two overloads add a FrameOverlay or TextOverlay built from that
 * result. Another overload decodes a bitmap from VideoPlayer.MFrame2Bitmap, prints the text onto
 * the input frame and returns a five-point box. DrawQr can redraw that text and box on later
 * frames. Every call that draws a box replaces the shared curveDraw field.
 */
using ElleVo.Common;
using MFORMATSLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using ZXing;

namespace ElleVo.Video
{
    class QrDetector
    {
        readonly IBarcodeReader reader;
        /// <summary>
        /// Replaced by each DetectQr or DrawQr call that draws a box.
        /// </summary>
        CurveDraw curveDraw;

        public QrDetector()
        {
            reader = new BarcodeReader();
        }

        /// <summary>
        /// Inversion applies only to the main DetectQr path. Rescaling also happens there, and only
        /// when both DownSampledHeight and DownSampledWidth are set.
        /// </summary>
        public bool InvertColours { get; set; }
        public int? DownSampledHeight { get; set; }
        public int? DownSampledWidth { get; set; }

        /// <summary>
        /// Builds a closed square path centred on the mean of the points, with side 1.5 times their
        /// largest span. For example, (10,10),(50,10),(10,50) have mean 23.33 and span 40, so the
        /// offset is 30. Truncation toward zero then gives corners -6 and 53. The fifth point
        /// repeats the first.
        /// </summary>
        List<Point> GetPointsToDraw(ResultPoint[] resultPoints)
        {
            float centerX = resultPoints.Select(s => s.X).Average();
            float centerY = resultPoints.Select(s => s.Y).Average();

            float maxX = resultPoints.Select(s => s.X).Max();
            float minX = resultPoints.Select(s => s.X).Min();
            float highestXDiff = maxX - minX;

            float maxY = resultPoints.Select(s => s.Y).Max();
            float minY = resultPoints.Select(s => s.Y).Min();
            float highestYDiff = maxY - minY;

            // Using the larger of the two spans keeps the box square even when the points are
            // spread unevenly.
            float size = highestXDiff > highestYDiff ? highestXDiff : highestYDiff;

            return new List<Point>
                {
                    new Point
                    {
                        X = (int)(centerX - (size*0.75)),
                        Y = (int)(centerY - (size*0.75))
                    },
                    new Point
                    {
                        X = (int)(centerX - (size*0.75)),
                        Y = (int)(centerY + (size*0.75))
                    },
                    new Point
                    {
                        X = (int)(centerX + (size*0.75)),
                        Y = (int)(centerY + (size*0.75))
                    },
                    new Point
                    {
                        X = (int)(centerX + (size*0.75)),
                        Y = (int)(centerY - (size*0.75))
                    },
                    new Point
                    {
                        X = (int)(centerX - (size*0.75)),
                        Y = (int)(centerY - (size*0.75))
                    }
            };
        }

        /// <summary>
        /// Inverts RGB in place, keeps alpha and returns the same instance. height may be negative,
        /// as with a frame's nHeight, so it is taken as an absolute value.
        /// </summary>
        static Bitmap InvertBitmap(Bitmap bitmap, int height, int width)
        {
            for (var h = 0; h < Math.Abs(height); h++)
            {
                for (var w = 0; w < width; w++)
                {
                    var colour = bitmap.GetPixel(w, h);
                    var a = colour.A;
                    var r = colour.R;
                    var g = colour.G;
                    var b = colour.B;
                    r = (byte)(255 - r);
                    g = (byte)(255 - g);
                    b = (byte)(255 - b);

                    bitmap.SetPixel(w, h, Color.FromArgb(a, r, g, b));
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Builds a new opaque grey bitmap and leaves the original untouched.
        /// </summary>
        public static Bitmap ConvertToGrayscale(Bitmap originalImage)
        {
            Bitmap grayscaleImage = new Bitmap(originalImage.Width, originalImage.Height);

            for (int y = 0; y < originalImage.Height; y++)
            {
                for (int x = 0; x < originalImage.Width; x++)
                {
                    Color pixel = originalImage.GetPixel(x, y);
                    // Weighted luma; e.g. pure red (255,0,0) gives (int)76.245 = 76.
                    int grayValue = (int)(0.299 * pixel.R + 0.587 * pixel.G + 0.114 * pixel.B);
                    Color grayscale = Color.FromArgb(grayValue, grayValue, grayValue);
                    grayscaleImage.SetPixel(x, y, grayscale);
                }
            }

            return grayscaleImage;
        }

        /// <summary>
        /// Returns a new bitmap; the original is not disposed here, so the caller must dispose it.
        /// </summary>
        public static Bitmap RescaleImage(Bitmap originalImage, int newWidth, int newHeight)
        {
            Bitmap rescaledImage = new Bitmap(newWidth, newHeight);

            using (Graphics graphics = Graphics.FromImage(rescaledImage))
            {
                // Set the interpolation mode to a higher quality mode
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                // Draw the original image onto the new image with the desired size
                graphics.DrawImage(originalImage, new Rectangle(0, 0, newWidth, newHeight));
            }

            return rescaledImage;
        }

        /// <summary>
        /// Returns null for a null frame, for no code found and for any exception. In each of those
        /// cases the clone and bitmap created so far are freed.
        /// </summary>
        public MFrameBitmapResult DetectQr(MFFrame inputFrame)
        {
            if (inputFrame == null)
                return null;

            MFFrame cloneFrame = null;
            Bitmap bitmap = null;

            try
            {
                // Cloned as RGBA so the pixel layout matches the 32-bit Bitmap built below.
                inputFrame.MFClone(out cloneFrame,
                    eMFrameClone.M_CLONE_AS_READ_WRT_PTR,
                    eMFCC.rgba);

                // pixels is the address of the clone's pixel buffer. The Bitmap below wraps that
                // memory using nRowBytes as the stride, so the clone must outlive it.
                cloneFrame.MFVideoGetBytes(out var memAddr, out var pixels);

                cloneFrame.MFAVPropsGet(out M_AV_PROPS frameProps, out var bufferSize);

                // create a bitmap from the byte[] representing the MFFrame
                bitmap = new Bitmap(
                    frameProps.vidProps.nWidth,
                    Math.Abs(frameProps.vidProps.nHeight),
                    frameProps.vidProps.nRowBytes,
                    PixelFormat.Format32bppRgb,
                    new System.IntPtr(pixels));

                if (InvertColours)
                {
                    var sw = Stopwatch.StartNew();
                    // Works on the wrapping bitmap, so the inversion writes into the clone's pixel
                    // buffer; the raw nHeight is passed, and InvertBitmap takes care of its sign.
                    bitmap = InvertBitmap(bitmap, frameProps.vidProps.nHeight, frameProps.vidProps.nWidth);
                    sw.Stop();
                }

                // Both dimensions must be set; a height without a width skips rescaling.
                if(DownSampledHeight != null)
                {
                    if(DownSampledWidth != null)
                    {
                        var resized = RescaleImage(bitmap, DownSampledWidth.Value, DownSampledHeight.Value);
                        // The wrapping bitmap is freed once the independent rescaled copy replaces
                        // it.
                        bitmap.Dispose();
                        bitmap = resized;
                    }
                }

                // decode the image data
                var result = reader.Decode(bitmap);

                // On no match both objects are freed here. On a match, ownership of the clone and
                // bitmap moves to the returned MFrameBitmapResult.
                if (result == null)
                {
                    bitmap.Dispose();
                    Marshal.ReleaseComObject(cloneFrame);
                    return null;
                }

                // return the result
                return new MFrameBitmapResult(cloneFrame, bitmap, result);
            }
            catch (System.Exception)
            {
                if (cloneFrame != null)
                    Marshal.ReleaseComObject(cloneFrame);
                bitmap?.Dispose();
                return null;
            }
        }

        /// <summary>
        /// overlay is null whenever detection returned null, because TextOverlay.Create returns
        /// null for a null Result.
        /// </summary>
        public MFrameBitmapResult DetectQr(MFFrame inputFrame, out TextOverlay overlay)
        {
            var result = DetectQr(inputFrame);
            overlay = TextOverlay.Create(result?.Result);
            return result;
        }

        /// <summary>
        /// overlay is null whenever detection returned null, because FrameOverlay.Create returns
        /// null for a null Result.
        /// </summary>
        public MFrameBitmapResult DetectQr(MFFrame inputFrame, out FrameOverlay overlay)
        {
            var result = DetectQr(inputFrame);
            overlay = FrameOverlay.Create(result?.Result);
            return result;
        }

        /// <summary>
        /// Outputs the text and box, and returns inputFrame as MFrame2Bitmap left it, since that
        /// call takes the frame by ref. qrCode is empty and box null when nothing is found.
        /// Rescaling and inversion are not applied on this path.
        /// </summary>
        public MFFrame DetectQr(MFFrame inputFrame, out string qrCode, out List<Point> box)
        {
            var sw = new Stopwatch();
            sw.Start();
            box = null; qrCode = string.Empty;
            if (inputFrame == null)
                return null;
            using (var bitmap = VideoPlayer.MFrame2Bitmap(ref inputFrame, out var props))
            {
                // decode the image data
                var result = reader.Decode(bitmap);
                sw.Stop();

                if (result != null)
                {
                    qrCode = result.Text;
                    // Without result points no box is produced, though qrCode is still set.
                    if (result.ResultPoints != null && result.ResultPoints.Any())
                    {
                        var points = GetPointsToDraw(result.ResultPoints);
                        box = points;

                        if (!string.IsNullOrEmpty(result.Text))
                        {
                            try
                            {
                                // The last point equals the first, so the text starts at the box's
                                // top-left corner.
                                var textpoint = points.Last();
                                var overlayRect = new MF_RECT
                                {
                                    dblHeight = 1000,
                                    dblPosX = textpoint.X,
                                    dblPosY = textpoint.Y,
                                    dblWidth = 1000,
                                    eRectType = eMFRectType.M_DIRECT
                                };
                                // Printing failures are swallowed so the box is still returned and
                                // drawn.
                                inputFrame.MFPrint(result.Text, 1, ref overlayRect, eMFTextFlags.M_TEXTFLAG_CLIP_TO_STRING, "");
                            }
                            catch (Exception)
                            { }
                        }

                        curveDraw = new CurveDraw(new List<CurveLine>
                        {
                            new CurveLine
                            {
                                PenColor = Color.Red,
                                PenPath = points,
                                PenSize = 2
                            }
                        });
                        // Draws the box onto the decoded bitmap, not onto inputFrame.
                        curveDraw.DrawFrame(bitmap);
                    }
                }
            }

            return inputFrame;
        }

        /// <summary>
        /// box must be in GetPointsToDraw's form, such as the one this class's DetectQr outputs.
        /// The text starts at its last point, and a null or empty box makes that step throw, which
        /// the catch swallows.
        /// </summary>
        public MFFrame DrawQr(MFFrame inputFrame, string text, List<Point> box)
        {
            var sw = new Stopwatch();
            sw.Start();
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    var textpoint = box.Last();
                    var overlayRect = new MF_RECT
                    {
                        dblHeight = 1000,
                        dblPosX = textpoint.X,
                        dblPosY = textpoint.Y,
                        dblWidth = 1000,
                        eRectType = eMFRectType.M_DIRECT
                    };
                    inputFrame.MFPrint(text, 1, ref overlayRect, eMFTextFlags.M_TEXTFLAG_CLIP_TO_STRING, "");
                }
                catch (Exception)
                { }
            }

            curveDraw = new CurveDraw(new List<CurveLine>
            {
                new CurveLine
                {
                    PenColor = Color.Red,
                    PenPath = box,
                    PenSize = 2
                }
            });
            // DrawFrame returns the frame that is passed back to the caller in place of the one
            // given.
            inputFrame = curveDraw.DrawFrame(inputFrame);
            sw.Stop();
            return inputFrame;
        }

    }
}
