using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    /// <summary>
    /// Splits a byte stream into 42-byte datagrams delimited by the header byte and forwards each
    /// whole one.
    /// </summary>
    internal class Binary11DataTransport : StreamDataTransport
    {
        private const int MessageLength = 42;
        public const byte Header = 113;
        private readonly List<byte> receiveBuffer = new List<byte>(MessageLength);
        private RawDataReceivedEventArgs eventArgs;

        private bool headerReceived;

        public Binary11DataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            // The loop stops at Count rather than Offset + Count, so this assumes Offset is zero.
            for (int i = e.Offset; i < e.Count; i++)
            {
                var b = e.Data[i];
                // The header value can also occur inside payload bytes, so it only ends a message
                // when exactly 42 bytes are buffered.
                if (b == Header)
                {
                    // if we have the header already and we are here that means our count is over
                    // the message length and that we need to report what we have so far and then
                    // this is a new message start
                    if (headerReceived)
                    {
                        // NOTE: That we don't include the final Header with the data because we are resetting our state
                        var data = receiveBuffer.ToArray();
                        if (receiveBuffer.Count == MessageLength)
                        {
                            if (eventArgs != null)
                            {
                                eventArgs.WithData(data);
                                NotifyDataReceived(eventArgs);
                            }

                            RxMessageCount++;
                            receiveBuffer.Clear();
                            headerReceived = false;
                        }
                        else
                        {
                            // A header byte before the buffer is full is treated as payload.
                            receiveBuffer.Add(b);
                        }
                    }

                    if (!headerReceived)
                    {
                        headerReceived = true;
                        receiveBuffer.Add(b);
                        // The arguments are cloned when the message starts so the forwarded
                        // datagram carries the start chunk's system time.
                        eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    }

                    continue;
                }

                // add bytes after the header when we know we are getting a BINARY 11 datagram
                if (headerReceived)
                    receiveBuffer.Add(b);

                // we have more bytes than we expect so toss everything and start over
                if (receiveBuffer.Count > MessageLength)
                {
                    receiveBuffer.Clear();
                    headerReceived = false;
                    RxOverflowCount++;
                }
            }
        }

        public static bool ValidateCrc(byte[] buffer, int offset, int count)
        {
            // The CRC covers everything after the header byte and before the two trailing CRC
            // bytes.
            var expected = Crc16(buffer, offset + 1, count - 3);
            // The received CRC is the last two bytes, most significant first.
            var actual = (buffer[offset + count - 2]) << 8 | buffer[offset + count - 1];
            var result = (expected == actual);
            return result;
        }

        public static ushort Crc16(byte[] buffer, int offset, int count)
        {
            ushort crc = 65535;
            ushort temp;

            for (var i = 0; i < count; i++)
            {
                crc ^= buffer[offset + i];
                for (var j = 0; j < 8; j++)
                {
                    if ((crc & 1) == 1)
                    {
                        // Reflected CRC-16 step with the polynomial constant used here, starting
                        // from 0xFFFF.
                        crc = (ushort)((crc >> 1) ^ 33800);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }

            crc = (ushort)~crc;
            temp = crc;
            // The complemented CRC has its bytes swapped, to match the big-endian trailer.
            crc = (ushort)((crc << 8) ^ ((temp >> 8) & 0xFF));
            return crc;
        }
    }
}
