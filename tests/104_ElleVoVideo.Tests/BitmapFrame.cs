using System;
using System.Drawing;
using System.Drawing.Imaging;
using MFORMATSLib;

namespace ElleVo.Video.Tests
{
    /// <summary>
    /// A video frame over a bitmap's pixels, in the layout the SDK hands out (RGB32 rows of
    /// nRowBytes): the frames that the player passes to the QR code processor. Its clone shares
    /// the pixels, as an M_CLONE_AS_READ_WRT_PTR clone does.
    /// </summary>
    sealed class BitmapFrame : MFFrame, IDisposable
    {
        private readonly Bitmap bitmap;
        private readonly BitmapData data;

        public BitmapFrame(Bitmap source)
        {
            bitmap = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(source, 0, 0, source.Width, source.Height);
            }
            data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
        }

        public void MFClone(out MFFrame clone, eMFrameClone cloneFlags, eMFCC fccType) => clone = this;

        public void MFAVPropsGet(out M_AV_PROPS props, out int audioSamples)
        {
            props = new M_AV_PROPS
            {
                vidProps = new M_VID_PROPS { nWidth = data.Width, nHeight = -data.Height, nRowBytes = data.Stride }
            };
            audioSamples = 0;
        }

        public void MFVideoGetBytes(out int size, out long pointer)
        {
            size = data.Stride * data.Height;
            pointer = data.Scan0.ToInt64();
        }

        public void MFVideoSaveToFile(string fileName) => throw new NotSupportedException();

        public void MFPrint(string text, double opacity, ref MF_RECT rect, eMFTextFlags flags, string properties = "") { }

        public void MFOverlayRect(MFFrame overlay, MFFrame mask, ref MF_RECT rect, eMFOverlayFlags flags, double opacity, string chromaKey, string properties) { }

        public void Dispose()
        {
            bitmap.UnlockBits(data);
            bitmap.Dispose();
        }
    }
}
