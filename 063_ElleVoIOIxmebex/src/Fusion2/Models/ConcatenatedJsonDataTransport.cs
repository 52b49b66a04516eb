/*
 * Splits a byte stream of back-to-back JSON objects into one message per top-level object by
 * counting braces. The state fields persist across calls, so an object split over several reads
 * completes on a later call. A finished message carries the event args captured when its opening
 * brace arrived. Quotes and backslash escapes are tracked so that braces inside strings do not
 * change the depth. Text is UTF-8 in both directions.
 */
using System.Collections.Generic;
using System.Text;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// JSON messages sent one after another without framing; a message ends where the braces of
    /// its top-level object close (braces inside strings are not counted).
    /// </summary>
    internal class ConcatenatedJsonDataTransport : StreamDataTransport, IJsonDataTransport
    {
        /// <summary>
        /// The bufferSize argument only sets the initial capacity; the list grows for longer
        /// messages.
        /// </summary>
        private readonly List<byte> receiveBuffer;
        private RawDataReceivedEventArgs eventArgs;
        private int depth;
        private bool inString;
        private bool escaped;

        public ConcatenatedJsonDataTransport(StreamResource streamResource, int bufferSize) : base(streamResource)
        {
            DisplayName = "JSON";
            receiveBuffer = new List<byte>(bufferSize);
        }

        public byte[] ToWireFormat(string json)
        {
            return Encoding.UTF8.GetBytes(json);
        }

        public string FromWireFormat(byte[] bytes, int index, int count)
        {
            return Encoding.UTF8.GetString(bytes, index, count);
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;

            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var byteIn = e.Data[i];

                // At depth zero only an opening brace starts a message. It clears the buffer,
                // resets the string state and captures the args of the chunk where the message
                // begins.
                if (depth == 0)
                {
                    // Whitespace and anything else between messages is skipped.
                    if (byteIn != (byte) '{')
                    {
                        continue;
                    }

                    receiveBuffer.Clear();
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    inString = false;
                    escaped = false;
                }

                receiveBuffer.Add(byteIn);

                // Inside a string, a backslash escapes the next byte, so the escaped quote in
                // "a\"}" does not end the string and the brace after it is not counted. Scanning
                // single bytes works for UTF-8 because multi-byte characters contain no ASCII
                // bytes.
                if (inString)
                {
                    if (escaped)
                    {
                        escaped = false;
                    }
                    else if (byteIn == (byte) '\\')
                    {
                        escaped = true;
                    }
                    else if (byteIn == (byte) '"')
                    {
                        inString = false;
                    }

                    continue;
                }

                switch (byteIn)
                {
                    case (byte) '"':
                        inString = true;
                        break;
                    case (byte) '{':
                        // The brace that started a message also lands here, which brings the depth
                        // from 0 to 1.
                        depth++;
                        break;
                    case (byte) '}':
                        depth--;
                        // Example: {"a":{"b":1}} reaches depth 2 and only returns to 0 at its last
                        // brace, which emits all 13 bytes as one message.
                        if (depth == 0)
                        {
                            eventArgs.WithData(receiveBuffer.ToArray());
                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;
                            receiveBuffer.Clear();
                        }
                        break;
                }
            }
        }
    }
}
