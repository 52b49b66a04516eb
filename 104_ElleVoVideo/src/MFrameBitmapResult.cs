/*
 * Pairs a decoded ZXing result with its bitmap and the cloned frame behind it; Dispose frees the
 * bitmap before releasing the COM frame, since the bitmap may wrap that frame's pixels.
 */
using MFORMATSLib;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ZXing;

namespace ElleVo.Video
{
    class MFrameBitmapResult : IDisposable
    {
        private readonly MFFrame frame;
        public MFrameBitmapResult(MFFrame frame, Bitmap bitmap, Result result)
        {
            this.frame = frame;
            Bitmap = bitmap;
            Result = result;
        }

        public Bitmap Bitmap { get; }
        public Result Result { get; }

        public void Dispose()
        {
            Bitmap?.Dispose();

            if (frame != null)
                Marshal.ReleaseComObject(frame);
        }
    }
}
