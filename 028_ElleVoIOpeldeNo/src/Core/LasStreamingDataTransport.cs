/*
 * Passes each received chunk on to subscribers unchanged, after adding its byte count to
 * RxByteCount, so no framing or buffering happens here.
 */
using ElleVo.IODevice.IO;

namespace ElleVo.IO._peldeNo.Core
{
    class LasStreamingDataTransport : StreamDataTransport
    {
        internal LasStreamingDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            NotifyDataReceived(e);
        }
    }
}
