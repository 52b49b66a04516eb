/*
 * Reads single frames from an IFrameSource, filling in a 100 ms timeout when the caller gives
 * none. It decodes a frame's bytes into a frozen BitmapImage, and a null frame yields a null
 * image.
 */
using System;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.VideoCommon
{
    public class FrameReader : IDisposable
    {
        private readonly IFrameSource frameSource;

        public FrameReader(IFrameSource frameSource)
        {
            this.frameSource = frameSource;
        }

        public Frame ReadFrame(TimeSpan? timeout = null)
        {
            var timeoutValue = timeout ?? TimeSpan.FromMilliseconds(100);
            return frameSource.GetFrame(timeoutValue);
        }

        public BitmapImage CaptureImage(TimeSpan? timeout = null)
        {
            var frame = ReadFrame(timeout);
            return frame?.Data.ToBitmapImage();
        }

        /// <summary>
        /// Releases nothing, not even the frame source.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
