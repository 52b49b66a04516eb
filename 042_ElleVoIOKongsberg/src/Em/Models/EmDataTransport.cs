/*
 * Passes received stream data straight through: OnDataReceived adds each chunk's byte count to
 * RxByteCount and forwards the same event without looking for STX/ETX framing or buffering partial
 * messages.
 */
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Kongsberg.Em.Models
{
    internal class EmDataTransport : StreamDataTransport
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;

        private List<byte> receiveBuffer = new List<byte>();

        private RawDataReceivedEventArgs eventArgs;
        private int messageLength;

        internal EmDataTransport(StreamResource streamResource)
            : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            NotifyDataReceived(e);
            return;
        }
    }
}
