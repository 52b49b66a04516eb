using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.SimradEM3000Mru
{
    /// <summary>
    /// Cuts the byte stream into 10-byte EM3000 datagrams: a status byte and the 0x90 header
    /// start each one; bytes before a header are dropped.
    /// </summary>
    public class EM3000BinaryTransport : StreamDataTransport
    {
        private readonly List<byte> receiveBuffer = new List<byte>();
        private RawDataReceivedEventArgs eventArgs;

        public EM3000BinaryTransport(StreamResource streamResource)
            : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(e.Data[i]);

                if (receiveBuffer.Count == 2 && !EM3000DataSentence.IsHeader(receiveBuffer[0], receiveBuffer[1]))
                {
                    // The second byte may itself be a status byte, so the search goes on from it.
                    receiveBuffer.RemoveAt(0);
                    RxOverflowCount++;
                }
                else if (receiveBuffer.Count == EM3000DataSentence.FrameLength)
                {
                    eventArgs.WithData(receiveBuffer.ToArray());
                    NotifyDataReceived(eventArgs);
                    RxMessageCount++;
                    receiveBuffer.Clear();
                }
            }
        }
    }
}
