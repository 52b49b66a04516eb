/*
 * Frames and unframes messages for a byte-stuffed multiplex link that uses DLE, STX and ETX
 * markers. Incoming chunks pass through OnDataReceived, a byte-by-byte state machine. It keeps
 * DLEReceived, DLE_STX_Found and receiveBuffer across calls, so a frame split over several chunks
 * is still assembled, and it raises each complete frame through NotifyDataReceived with its
 * doubled DLEs collapsed. The static helpers work on whole frames: ToMultiplexFormat uses the
 * BinaryWriter extensions to build a stuffed outgoing frame with an XOR checksum, and
 * ValidateCheckSum and RemoveNullStuffingBytes check or unstuff a received byte range.
 * LodeStarSentenceStrategy is a base for decoders that publish sentences to a data source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Lodestar.Models
{
    static class BinaryWriterExtensions
    {
        /// <summary>
        /// Doubles any DLE so it cannot be read as a frame marker: writing 0x10 emits 10 10, and
        /// any other byte is written once.
        /// </summary>
        public static void WriteWithDleStuffing(this BinaryWriter br, byte value)
        {
            br.Write(value);
            if (value == MultiplexDataTransport.DLE)
                br.Write(MultiplexDataTransport.DLE);
        }

        /// <summary>
        /// Converts the time to whole microseconds and writes the first six bytes of the 8-byte
        /// BitConverter result; on a little-endian machine these are the low 48 bits. For example,
        /// 1.5 s becomes 1 500 000. These bytes are not DLE-stuffed.
        /// </summary>
        public static void WriteSonSystemTime(this BinaryWriter br, TimeSpan sonSystemTime)
        {
            byte[] buffer = BitConverter.GetBytes((ulong)(sonSystemTime.TotalSeconds * 1e6));
            br.Write(buffer, 0, 6);
        }

        /// <summary>
        /// Writes all eight bytes of the Unix seconds times 1e6, so the value is in microseconds
        /// but always a whole second, because ToUnixTimeSeconds drops the fraction.
        /// </summary>
        public static void WriteSonUtcTime(this BinaryWriter br, DateTimeOffset sonUtcTime)
        {
            byte[] buffer = BitConverter.GetBytes((ulong)(sonUtcTime.ToUnixTimeSeconds() * 1e6));
            br.Write(buffer);
        }
    }

    internal class MultiplexDataTransport : StreamDataTransport
    {
        /// <summary>
        /// Upper bound on receiveBuffer: once it holds more bytes than this, the partial frame is
        /// dropped and RxOverflowCount is incremented.
        /// </summary>
        private const int MaxMessageLength = 2064;
        public const byte DLE = 0x10;
        public const byte STX = 0x02;
        public const byte ETX = 0x03;

        /// <summary>
        /// The args for each received observation
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;

        /// <summary>
        /// True if the DLE character has been received
        /// </summary>
        private bool DLEReceived;

        /// <summary>
        /// True if We have found both DLE and STX
        /// </summary>
        private bool DLE_STX_Found;

        /// <summary>
        /// Holds the current frame, which starts with DLE STX once a start is seen. Bytes arriving
        /// outside a frame also collect here until the next DLE STX or an overflow clears them.
        /// </summary>
        private readonly List<byte> receiveBuffer = new List<byte>(MaxMessageLength);

        public MultiplexDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        /// <summary>
        /// A first DLE is stored and sets DLEReceived, and the next byte decides its meaning: STX
        /// restarts the frame, ETX ends it, a second DLE is dropped so a stuffed pair leaves one
        /// DLE, and anything else is data. Example: 10 02 41 10 10 42 10 03 delivers 10 02 41 10 42
        /// 10 03.
        /// </summary>
        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            // The loop runs over Count bytes starting at Offset.
            for (int i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var next = e.Data[i];

                switch (next)
                {
                    case STX:
                        if (DLEReceived)
                        {
                            DLEReceived = false;
                            DLE_STX_Found = true;
                            // Clearing discards any unterminated frame and stray bytes, including
                            // the DLE stored one step earlier, which is added again so the frame
                            // always starts 10 02.
                            receiveBuffer.Clear();
                            receiveBuffer.Add(DLE);
                            receiveBuffer.Add(next);
                            // The args of the chunk where the frame began are cloned, so the
                            // delivered message carries that chunk's metadata even if the frame
                            // ends in a later chunk.
                            eventArgs = e.Clone() as RawDataReceivedEventArgs;
                        }
                        else
                            receiveBuffer.Add(next);
                        break;

                    case ETX:
                        if (DLEReceived)
                        {
                            DLEReceived = false;
                            if (DLE_STX_Found)
                            {
                                // Add this character to the receive buffer
                                receiveBuffer.Add(next);

                                // Deliver the message
                                if (eventArgs != null)
                                {
                                    // The delivered data is a new array from the buffer, so
                                    // clearing the buffer below does not change it. It includes
                                    // the leading DLE STX and the trailing DLE ETX.
                                    eventArgs.WithData(receiveBuffer.ToArray());
                                    NotifyDataReceived(eventArgs);
                                }

                                // Increment the RX counter
                                RxMessageCount++;

                                // Empty the buffer
                                receiveBuffer.Clear();
                            }

                            // A DLE ETX with no open frame only resets the flags; stray bytes stay
                            // in the buffer until the next DLE STX or an overflow.
                            DLE_STX_Found = false;
                        }
                        else
                            receiveBuffer.Add(next);
                        break;

                    case DLE:
                        if (!DLEReceived)
                        {
                            DLEReceived = true;
                            receiveBuffer.Add(next);
                        }
                        else
                            DLEReceived = false;
                        break;

                    // A DLE followed by any byte other than STX, ETX or DLE is kept as data
                    // together with that byte.
                    default:
                        if (DLEReceived)
                            DLEReceived = false;
                        receiveBuffer.Add(next);
                        break;
                }

                // Check for wraparounds
                if (receiveBuffer.Count > MaxMessageLength)
                {
                    // Resetting all three state fields makes the parser wait for a fresh DLE STX
                    // instead of continuing a truncated frame.
                    receiveBuffer.Clear();
                    DLEReceived = false;
                    DLE_STX_Found = false;

                    // Increment the overflow count
                    RxOverflowCount++;
                }
            }
        }

        /// <summary>
        /// Calculate the SON checksum for the stream
        /// </summary>
        public static bool ValidateCheckSum(byte[] data, int offset, int count)
        {
            // XORs every byte except the last and compares the result with the last byte; e.g. 01
            // 02 03 passes because 01^02 = 03. Needs count >= 1.
            int sum = 0;

            for (int i = 0; i < count - 1; i++)
                sum ^= data[offset + i];

            return sum == data[offset + count - 1];
        }

        /// <summary>
        /// Copies the first two and the last three bytes unchanged and, between them, drops the
        /// second DLE of each DLE DLE pair; count must be at least 5.
        /// </summary>
        public static byte[] RemoveNullStuffingBytes(byte[] buffer, int offset, int count)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Write the DLE + STX (10, 02)
                    bw.Write(buffer[offset + 0]);
                    bw.Write(buffer[offset + 1]);

                    bool skipDle = false;
                    for (int i = 2 + offset; i < offset + count - 3; i++)
                    {
                        if (buffer[i] != DLE || !skipDle)
                            bw.Write(buffer[i]);
                        // skipDle is set only after a DLE that was written. So 10 10 10 writes the
                        // first 10, skips the second, then writes the third and arms the skip
                        // again.
                        skipDle = buffer[i] == DLE && !skipDle;
                    }

                    // Write the DLE + ETX + XOR (10, 03, xx)
                    bw.Write(buffer[offset + count - 3]);
                    bw.Write(buffer[offset + count - 2]);
                    bw.Write(buffer[offset + count - 1]);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Builds DLE STX, a two-byte id, the payload, an XOR checksum and then DLE ETX. Every byte
        /// between the markers is DLE-stuffed, and the checksum is taken over the unstuffed values.
        /// </summary>
        public static byte[] ToMultiplexFormat(byte sid, ushort mid, byte[] buffer, int offset, int count)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Write the SYNC characters
                    bw.Write(DLE);
                    bw.Write(STX);

                    // Write the message id
                    byte crc = 0;
                    byte midLsb = (byte) (mid & 0xFF);
                    // The high id byte packs the low 4 bits of sid above bits 8-9 of mid; higher
                    // bits of both are dropped. Example: sid 1 and mid 0x0305 give midMsb 0x07 and
                    // midLsb 0x05.
                    byte midMsb = (byte) (((mid >> 8) & 0x03) | ((sid & 0x0F) << 2));
                    bw.WriteWithDleStuffing(midMsb);
                    bw.WriteWithDleStuffing(midLsb);

                    // Calculate CRC
                    crc ^= midMsb;
                    crc ^= midLsb;

                    for (int i = offset; i < offset + count; i++)
                    {
                        crc ^= buffer[i];
                        // Write the buffer data plus null stuff any DLE characters
                        bw.WriteWithDleStuffing(buffer[i]);
                    }

                    // Write the CRC
                    bw.WriteWithDleStuffing(crc);

                    // Write the DLE + ETX (10, 03)
                    bw.Write(DLE);
                    bw.Write(ETX);
                }
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// Base for decoders that publish to a data source created per category and sentence type.
    /// Subclasses supply Decode, and Dispose releases the data source.
    /// </summary>
    public abstract class LodeStarSentenceStrategy : IDisposable
    {
        protected LodeStarSentenceStrategy(string category, Type dataSentenceType)
        {
            DataSource =
                NavViewCore.Observations.DataSourceFactory.CreateForDataSentence(
                    new Common.Helpers.UniqueCategory(category), dataSentenceType, null);
            DataSource.UseWorkerThread = true;
        }

        public NavViewCore.Observations.DataSource DataSource { get; protected set; }

        public abstract bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count);
        
        /// <summary>
        /// The sentence is published before its observations; when the observation list is null,
        /// only the sentence is published.
        /// </summary>
        protected void NotifyNewDataSentence(NavViewCore.Observations.DataSentence dataSentence)
        {
            // Publish the data sentence
            DataSource.PublishDataSentence(dataSentence);

            // If the data sentence has observations, also publish them
            var observations = dataSentence.Observations;
            if (observations != null)
                foreach (var obs in observations)
                    DataSource.PublishObservation(obs);
        }

        public void Dispose()
        {
            // Nulling DataSource after disposing it makes a second Dispose do nothing.
            if (DataSource != null)
            {
                DataSource.Dispose();
                DataSource = null;
            }
        }
    }
}
