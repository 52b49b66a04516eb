/*
 * Frames JSON for a stream as STX, UTF-8 text, ETX, and splits incoming bytes back into frames.
 * Receive state carries across reads, so a frame split over several chunks completes later with
 * the event args of the chunk that held its STX. Bytes outside a frame are skipped. A second STX
 * before an ETX drops the partial frame and counts an overflow. Raised frames keep their STX and
 * ETX, which FromWireFormat strips when decoding the text.
 */
using System.Collections.Generic;
using System.Text;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// JSON messages framed as STX, UTF-8 text, ETX; each complete frame is raised as one message.
    /// </summary>
    internal class StxEtxJsonDataTransport : StreamDataTransport, IJsonDataTransport
    {
        private const byte Stx = 0x02;
        private const byte Etx = 0x03;

        private readonly List<byte> receiveBuffer = new List<byte>();
        private RawDataReceivedEventArgs eventArgs;
        private bool inMessage;

        public StxEtxJsonDataTransport(StreamResource streamResource) : base(streamResource)
        {
            DisplayName = "STX/ETX JSON";
        }

        public byte[] ToWireFormat(string json)
        {
            var text = Encoding.UTF8.GetBytes(json);
            // Two extra bytes hold the delimiters: "{}" becomes 02 7B 7D 03.
            var bytes = new byte[text.Length + 2];
            bytes[0] = Stx;
            text.CopyTo(bytes, 1);
            bytes[bytes.Length - 1] = Etx;
            return bytes;
        }

        /// <summary>
        /// The STX and ETX bytes, where present, are not part of the text.
        /// </summary>
        public string FromWireFormat(byte[] bytes, int index, int count)
        {
            // Each delimiter is stripped only when present, so unframed text also decodes; a count
            // of zero gives an empty string.
            if (count > 0 && bytes[index] == Stx)
            {
                index++;
                count--;
            }

            if (count > 0 && bytes[index + count - 1] == Etx)
            {
                count--;
            }

            return Encoding.UTF8.GetString(bytes, index, count);
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;

            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var byteIn = e.Data[i];

                if (byteIn == Stx)
                {
                    // A new STX drops an unfinished frame.
                    if (receiveBuffer.Count > 0)
                    {
                        RxOverflowCount++;
                    }

                    receiveBuffer.Clear();
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    inMessage = true;
                }
                else if (!inMessage)
                {
                    continue;
                }

                // The STX byte also reaches this line, so raised frames start with it.
                receiveBuffer.Add(byteIn);

                if (byteIn == Etx)
                {
                    eventArgs.WithData(receiveBuffer.ToArray());
                    NotifyDataReceived(eventArgs);
                    RxMessageCount++;

                    receiveBuffer.Clear();
                    // Bytes after the ETX are skipped until the next STX.
                    inMessage = false;
                }
            }
        }
    }
}
