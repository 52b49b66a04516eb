using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Frames fixed-length messages that begin with a set start sequence. The length counts the
    /// start bytes.
    /// </summary>
    public class BinaryDataTransport : StreamDataTransport
    {
        public BinaryDataTransport(StreamResource streamResource, byte[] startByte, int length)
            : base(streamResource)
        {
            // Set the min message length that we must see before sending a message
            messageLength = length;

            // set the start bytes
            startBytes = startByte;
            // A null startByte throws here.
            numStartBytes = startByte.Length;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int index = e.Offset; index < (e.Offset + e.Count); index++)
            {
                byte newByte = e.Data[index];

                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }
                receiveBuffer.Add(newByte);

                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStartByte:

                        byte[] newStartBytes = new byte[numStartBytes];

                        // Compares the start sequence only within the current chunk's Data and
                        // uses the chunk end as the bound, so a sequence that reaches past the chunk
                        // boundary is never matched; the buffered byte is dropped and the loop
                        // moves on.
                        if (index + numStartBytes > e.Offset + e.Count)
                        {
                            receiveBuffer.Clear();
                            continue;
                        }
                        // The match is read from e.Data at the current index, so the start bytes
                        // are compared ahead of what has been buffered.
                        Array.Copy(e.Data, index, newStartBytes, 0, numStartBytes);
                        if (newStartBytes.SequenceEqual(startBytes))
                        {
                            detectionState = MessageDetectionStages.WaitForEnd;
                        }
                        else
                        {
                            // A mismatch drops the buffered byte and counts it as an overflow, so
                            // RxOverflowCount here counts skipped noise bytes.
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        break;

                    case MessageDetectionStages.WaitForEnd:
                        // wait until we have the expected number of bytes
                        if (receiveBuffer.Count >= messageLength)
                        {
                            // Got the message - notify listeners and reset for next binary message
                            eventArgs.WithData(receiveBuffer.ToArray());
                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;
                            receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        break;
                }
            }
        }

        private enum MessageDetectionStages
        {
            LookingForStartByte,
            LookingForByteCount,
            WaitForEnd
        }

        private List<byte> receiveBuffer = new List<byte>();
        private int messageLength;
        private const int MaxBufferSize = 128 * 1024;

        private byte[] startBytes;
        private int numStartBytes;
        private RawDataReceivedEventArgs eventArgs;
        MessageDetectionStages detectionState = MessageDetectionStages.LookingForStartByte;
    }
}
