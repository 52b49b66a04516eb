/*
 * Passes each received chunk straight through as one message, with no framing, after adding its
 * size to the received byte count.
 */
namespace ElleVo.IODevice.IO
{
    public class UdpDatagramDataTransport : StreamDataTransport
    {
        public UdpDatagramDataTransport(StreamResource streamResource) 
            : base(streamResource)
        {
            DisplayName = "UDP Datagram Transport";
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            NotifyDataReceived(e);
        }
    }
}
