/*
 * Adds each received chunk's byte count to RxByteCount, then forwards the event unchanged; the
 * R2Sonic device builds one for each UDP channel.
 */
using ElleVo.IODevice.IO;


namespace ElleVo.IO.R2Sonic.Models
{
    internal class UdpDataTransport : StreamDataTransport
    {
        internal UdpDataTransport(StreamResource streamResource) 
            : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            NotifyDataReceived(e);
        }        
    }
}
