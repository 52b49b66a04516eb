/*
 * Builds overlays that mark a decoded QR code on a video frame. FrameOverlay draws a red box and
 * the text into a transparent GDI+ bitmap, wraps that bitmap's locked pixel buffer as an RGBA
 * frame, and later composites it onto a target frame at the padded region of the code. TextOverlay
 * keeps the result and prints its text straight onto the target frame, just below that region.
 * Both are created from a ZXing Result with a static Create method and return null when there is
 * nothing to show. ApplyOverlay can then be called once per incoming frame.
 */
using MFORMATSLib;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing;

namespace ElleVo.Video
{
    /// <summary>
    /// Holds a pre-rendered overlay frame and the rectangle it is composited into; Dispose releases
    /// the COM frame, so ApplyOverlay must not be called after it.
    /// </summary>
    class FrameOverlay : IOverlay, IDisposable
    {
        /// <summary>
        /// Kept as a mutable field because MFOverlayRect takes it by ref, which a readonly field
        /// would not allow.
        /// </summary>
        private MF_RECT rect;

        /// <summary>
        /// Returns null for a null result, e.g. when DetectQr found nothing, so callers get a null
        /// overlay instead of an exception.
        /// </summary>
        public static FrameOverlay Create(Result result)
        {
            if (result == null)
                return null;

            // The 10×10 padding makes the box 20 pixels wider and taller than the code's points,
            // so the red outline sits outside the code.
            var roiRect = result.ResultPoints.ToRectange(new Size(10, 10));

            // The bitmap is disposed by the using block on every path, including the catch that
            // returns null.
            using (var bitmap = CreateBitmap(roiRect.Width, roiRect.Height, result.Text, new PointF(5, 5)))
            {
                try
                {
                    Rectangle tSrc = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

                    BitmapData bmpData = bitmap.LockBits(tSrc,
                        ImageLockMode.WriteOnly, bitmap.PixelFormat);

                    var ptrSrc = bmpData.Scan0; // pointer of source image

                    // The height is negated when passed. DetectQr applies Math.Abs to nHeight, so
                    // a negative value in this field is an accepted form.
                    var propsOverlay = new M_AV_PROPS()
                    {
                        vidProps = new M_VID_PROPS()
                        {
                            eVideoFormat = eMVideoFormat.M_RGB32,
                            nHeight = -bitmap.Height,
                            nWidth = bitmap.Width,
                            fccType = eMFCC.rgba
                        }
                    };
                    MFFactoryClass MFFactory = new MFFactoryClass();
                    MFFactory.MFFrameCreateFromMem(ref propsOverlay, (long)ptrSrc, 0, 0, out var overlayFrame, "");

                    // note: unlock bits directly following the MFFrameCreateFromMem call
                    bitmap.UnlockBits(bmpData);

                    // The overlay is placed at the padded region's position and size in frame
                    // pixels, so the bitmap maps one to one onto it.
                    var overlayRect = new MF_RECT()
                    {
                        dblHeight = roiRect.Height,
                        dblWidth = roiRect.Width,
                        dblPosX = roiRect.X,
                        dblPosY = roiRect.Y,
                        eRectType = eMFRectType.M_DIRECT
                    };

                    return new FrameOverlay(overlayFrame, overlayRect);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same pipeline as the Result-based Create, but with the region and text given directly
        /// and the border thickness passed through as the pen width.
        /// </summary>
        public static FrameOverlay Create(int roiW, int roiH, int roiX, int roiY, string text, int thickness)
        {
            using (var bitmap = CreateBitmap(roiW, roiH, text, new PointF(5, 5), thickness))
            {
                try
                {
                    Rectangle tSrc = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

                    BitmapData bmpData = bitmap.LockBits(tSrc,
                        ImageLockMode.WriteOnly, bitmap.PixelFormat);

                    var ptrSrc = bmpData.Scan0; // pointer of source image

                    var propsOverlay = new M_AV_PROPS()
                    {
                        vidProps = new M_VID_PROPS()
                        {
                            eVideoFormat = eMVideoFormat.M_RGB32,
                            nHeight = -bitmap.Height,
                            nWidth = bitmap.Width,
                            fccType = eMFCC.rgba
                        }
                    };
                    MFFactoryClass MFFactory = new MFFactoryClass();
                    MFFactory.MFFrameCreateFromMem(ref propsOverlay, (long)ptrSrc, 0, 0, out var overlayFrame, "");

                    // note: unlock bits directly following the MFFrameCreateFromMem call
                    bitmap.UnlockBits(bmpData);

                    var overlayRect = new MF_RECT()
                    {
                        dblHeight = roiH,
                        dblWidth = roiW,
                        dblPosX = roiX,
                        dblPosY = roiY,
                        eRectType = eMFRectType.M_DIRECT
                    };

                    return new FrameOverlay(overlayFrame, overlayRect);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a new ARGB bitmap that is transparent apart from the border and text; the caller
        /// owns and disposes it.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, string text, PointF textOrigin, float penWidth = 2)
        {
            var pen = new Pen(Brushes.Red, penWidth);

            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                
                // The border is drawn with the pen built from penWidth; penWidth also shrinks the
                // rectangle, e.g. width 60 with penWidth 2 gives a 56-wide box.
                graphics.DrawRectangle(pen, 0, 0, width - penWidth * 2, height - penWidth * 2);
                // The text is drawn with the shared static Font at textOrigin, so it starts inside
                // the border's top-left corner.
                graphics.DrawString(text, Font, Brushes.Red, textOrigin.X, textOrigin.Y);
                graphics.Flush();
            }

            return bitmap;
        }

        /// <summary>
        /// A 16-pixel Tahoma shared by every CreateBitmap call.
        /// </summary>
        public static Font Font = new Font("Tahoma", 16, FontStyle.Regular, GraphicsUnit.Pixel);

        public FrameOverlay(MFFrame overlayFrame, MF_RECT rect)
        {
            OverlayFrame = overlayFrame;
            this.rect = rect;
        }

        public MFFrame OverlayFrame { get; }

        /// <summary>
        /// Composites the overlay onto inputFrame at full opacity, using the overlay as a mask so
        /// its transparent pixels leave the frame visible.
        /// </summary>
        public void ApplyOverlay(MFFrame inputFrame)
        {
            eMFOverlayFlags rectFlags = eMFOverlayFlags.M_USE_OVERLAY_AS_MASK;
            double opacity = 1;
            inputFrame.MFOverlayRect(OverlayFrame, null, ref rect, rectFlags, opacity, "", "");
        }

        public void Dispose()
        {
            if (OverlayFrame != null)
                Marshal.ReleaseComObject(OverlayFrame);
        }
    }

    /// <summary>
    /// Holds no frame of its own; Dispose has nothing to release.
    /// </summary>
    class TextOverlay : IOverlay, IDisposable
    {
        private MF_RECT overlayRect;

        /// <summary>
        /// MFPrint formatting string: red, bold Tahoma, centred vertically.
        /// </summary>
        private static readonly string formattingParameters =
            "face='Tahoma' weight='1.5' bold='true' align='justify' vert-align='center' color='red'";

        /// <summary>
        /// Positions the text at the left edge of the padded region and on its bottom line. For
        /// example, region (0,10,60,60) puts it at (0,70). Width and height are zero, and
        /// CLIP_TO_STRING is applied when printing.
        /// </summary>
        public static TextOverlay Create(Result result)
        {
            if (result == null)
                return null;

            var roiRect = result.ResultPoints.ToRectange(new Size(10, 10));

            MF_RECT overlayRect = new MF_RECT
            {
                dblHeight = 0,
                dblWidth = 0,
                dblPosX = roiRect.X,
                dblPosY = roiRect.Y + roiRect.Height,
                eRectType = eMFRectType.M_DIRECT
            };

            return new TextOverlay(result, overlayRect);
        }

        public TextOverlay(Result result, MF_RECT overlayRect)
        {
            Result = result;
            this.overlayRect = overlayRect;
        }

        public Result Result { get; }

        public void ApplyOverlay(MFFrame inputFrame)
        {
            // A null frame or result makes this a no-op rather than an error.
            if (inputFrame == null || Result == null)
                return;

            eMFTextFlags textFlags = eMFTextFlags.M_TEXTFLAG_CLIP_TO_STRING;
            double opacity = 1;
            // overlayRect is passed by ref, so any change MFPrint makes to it carries into later
            // calls.
            inputFrame.MFPrint(Result.Text, opacity, ref overlayRect, textFlags, formattingParameters);
        }

        public void Dispose()
        {
            
        }
    }
}
