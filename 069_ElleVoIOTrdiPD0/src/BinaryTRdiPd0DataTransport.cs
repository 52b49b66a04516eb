/*
 * Splits a raw serial byte stream into whole PD0 messages and publishes each one as a single
 * event. Bytes from every incoming chunk go into one shared buffer. A three-stage state machine
 * looks for the 0x7F start byte, then reads the two-byte little-endian length at buffer positions
 * 3 and 4, then waits for that many bytes plus two checksum bytes. One message may span several
 * OnDataReceived calls, so the buffer, stage and length all persist between calls.
 */
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.TrdiPd0
{
    public class BinaryTRdiPd0DataTransport : StreamDataTransport
    {
        private enum MessageDetectionStages
        {
            LookingForStartByte,
            LookingForByteCount,
            WaitForEnd
        }

        const byte HeaderId = 0x7F;
        const byte SourceId = 0x7F;
        const int MaxBufferSize = 128 * 1024;

        RawDataReceivedEventArgs eventArgs;
        readonly List<byte> receiveBuffer = new List<byte>();
        byte firstLengthByte;
        int messageLength;
        MessageDetectionStages detectionState = MessageDetectionStages.LookingForByteCount;

        internal BinaryTRdiPd0DataTransport(StreamResource streamResource)
            : base(streamResource)
        {

        }
        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;

            for (int i = e.Offset; i < e.Offset + e.Count; i++)
            {
                byte b = e.Data[i];        // next byte

                // The args are cloned at a message's first byte, so the published event carries
                // the arguments of the chunk where the message began, not the chunk where it
                // ended.
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(b);      // save for next time

                switch (detectionState)
                {
                    // Any byte other than 0x7F is discarded and counted in RxOverflowCount, so
                    // after noise the stream is resynchronised one byte at a time.
                    case MessageDetectionStages.LookingForStartByte:
                        if (b != HeaderId)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;  // How much garbage are we getting?
                        }
                        else
                        {
                            detectionState++;
                        }
                        break;

                    case MessageDetectionStages.LookingForByteCount:
                        // The low length byte arrives as the third buffered byte and is combined
                        // with the high byte at the fourth; for example, 0x10 then 0x02 gives
                        // 0x0210, which is 528.
                        if (receiveBuffer.Count == 3)
                        {
                            firstLengthByte = b;
                            messageLength = b;
                        }
                        else if (receiveBuffer.Count == 4)
                        {
                            detectionState++;
                            messageLength = firstLengthByte | (b << 8);
                        }
                        break;

                    case MessageDetectionStages.WaitForEnd:
                        // The +2 covers the two checksum bytes after the counted bytes: with a
                        // length of 528, the message is released once 530 bytes are buffered.
                        if (receiveBuffer.Count >= messageLength + 2)
                        {
                            // Send everything in the buffer
                            eventArgs.WithData(receiveBuffer.ToArray());
                            // Notify the subscribers of the data
                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;
                            receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        break;

                    default:
                        break;
                }
            }
        }
    }

}
