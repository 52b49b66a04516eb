/*
 * Splits a raw byte stream into TRDI binary messages by passing each received byte through a
 * three-stage state machine: find a start byte, learn the payload length, then wait for the whole
 * frame. The start byte picks the format (0x7d PD4, 0x7e PD3, 0x7f PD0), and the format decides
 * how the length is read. A completed frame is raised through NotifyDataReceived with its start
 * byte and its two trailing bytes still included. The buffer, the state and the cloned event args
 * persist between calls, so one message may span several reads.
 */
using ElleVo.IODevice.IO;
using System.Collections.Generic;

namespace ElleVo.IO.Trdi
{
    public class BinaryTRdiDataTransport : StreamDataTransport
    {
        /// <summary>
        /// Stages advance with ++ on the enum, so the declared order is the parsing order.
        /// </summary>
        private enum MessageDetectionStages
        {
            LookingForStartByte = 0,
            LookingForByteCount,
            WaitForEnd
        }

        private List<byte> receiveBuffer = new List<byte>();
        /// <summary>
        /// The constructor sets this to LookingForStartByte before any data arrives.
        /// </summary>
        private MessageDetectionStages detectionState = MessageDetectionStages.LookingForByteCount;
        /// <summary>
        /// A copy of the args from the chunk in which the current message's first byte arrived; its
        /// data is replaced by the whole frame when the frame is emitted.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        /// <summary>
        /// Payload length from the header; the frame is complete at messageLength + 2 bytes.
        /// </summary>
        private int messageLength;
        private const int MaxBufferSize = 128*1024;
        /// <summary>
        /// Low byte of the PD0 little-endian length, held until the high byte arrives.
        /// </summary>
        private byte firstLengthByte;
        private RdiSentenceType sentenceType;
        internal BinaryTRdiDataTransport(StreamResource streamResource) : base(streamResource)
        {
            detectionState = MessageDetectionStages.LookingForStartByte;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int rawIndex = e.Offset; rawIndex < e.Offset + e.Count; ++rawIndex)
            {
                byte data = e.Data[rawIndex];
                // An empty buffer means this byte starts a new message, so this chunk's args are
                // kept for it.
                if (receiveBuffer.Count == 0)
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;

                receiveBuffer.Add(data);
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStartByte:
                        if (data == 0x7d)
                        {
                            detectionState++;
                            
                            sentenceType = RdiSentenceType.PD4;
                        }
                        else if (data == 0x7e)
                        {
                             detectionState++;
                             sentenceType = RdiSentenceType.PD3;
                        }
                        else if (data == 0x7f)
                        {
                            detectionState++;
                           
                            sentenceType = RdiSentenceType.PD0;
                        }
                        else
                        {
                            receiveBuffer.Clear();
                            // Each byte discarded while hunting for a start byte adds one to this
                            // count.
                            RxOverflowCount++;
                        }
                        break;
                    case MessageDetectionStages.LookingForByteCount:
                        {
                            // PD4 carries a one-byte length in the third byte; the second byte is
                            // only buffered. For example, a third byte of 0x40 gives 64, and the
                            // frame is emitted at 66 bytes.
                            if (sentenceType == RdiSentenceType.PD4)
                            {
                                if (receiveBuffer.Count != 3)
                                    break;
                                detectionState++;

                                messageLength = data;
                            }
                            else if (sentenceType == RdiSentenceType.PD3)
                            {
                                detectionState++;
                                // PD3 has no length field. On the second byte the length is fixed
                                // at 55, so the frame ends at 57 bytes.
                                messageLength = 55;
                            }
                            else
                            {
                                if (receiveBuffer.Count == 3)
                                    firstLengthByte = data;

                                if (receiveBuffer.Count != 4)
                                    break;
                                detectionState++;

                                // Bytes three and four form a little-endian length. For example,
                                // 0x10 then 0x02 gives 0x0210 = 528, and the frame is emitted at
                                // 530 bytes.
                                messageLength = firstLengthByte | data << 8;
                            }
                            break;
                        }
                    case MessageDetectionStages.WaitForEnd:
                        // This check runs only for bytes added while in this stage. The two bytes
                        // beyond messageLength are the trailing pair that TRdiPD4Driver reads as a
                        // checksum.
                        if (receiveBuffer.Count >= messageLength + 2)
                        {
                            eventArgs.WithData(receiveBuffer.ToArray());
                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;

                            receiveBuffer.Clear();
                            // Reset so that the next byte is tested as a start byte.
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        break;
                }
            }
        }

    }
}
