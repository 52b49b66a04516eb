/*
 * Frames PD0-only binary messages from a byte stream using the same three-stage state machine as
 * the general TRDI transport, but only 0x7f is accepted as a start byte. The length comes from
 * bytes three and four, little-endian. A frame is raised through NotifyDataReceived once it holds
 * that length plus two bytes. The buffer, the state and the cloned args persist between calls, so
 * a message can span several reads.
 */
using ElleVo.IODevice.IO;
using System.Collections.Generic;

namespace ElleVo.IO.Trdi
{
    public class BinaryTRdiPd0DataTransport : StreamDataTransport
    {
        private enum MessageDetectionStages
        {
            LookingForStartByte = 0,
            LookingForByteCount,
            WaitForEnd
        }

        private List<byte> receiveBuffer = new List<byte>();
        private MessageDetectionStages detectionState = MessageDetectionStages.LookingForStartByte;
        private RawDataReceivedEventArgs eventArgs;
        private int messageLength;
        private const byte HeaderId = 0x7f;
        private const byte SourceId = 0x7f;
        private const int MaxBufferSize = 128*1024;
        private byte firstLengthByte;
        internal BinaryTRdiPd0DataTransport(StreamResource streamResource)
            : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int rawIndex = e.Offset; rawIndex < e.Offset + e.Count; ++rawIndex)
            {
                byte data = e.Data[rawIndex];
                // First byte of a new message: this chunk's args are cloned to carry the finished
                // frame.
                if (receiveBuffer.Count == 0)
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;

                receiveBuffer.Add(data);
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStartByte:
                        // Any byte other than 0x7f is dropped and counted; a 0x7f is kept as the
                        // first header byte.
                        if (data != 0x7f)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        else
                            detectionState++;
                        break;
                    case MessageDetectionStages.LookingForByteCount:
                        {
                            // The third byte is the low length byte. messageLength is set to it
                            // here but is replaced once the fourth byte arrives.
                            if (receiveBuffer.Count == 3)
                            {
                                firstLengthByte = data;
                                messageLength = data;
                            }

                            if (receiveBuffer.Count != 4)
                                break;
                            detectionState++;

                            // For example, 0x34 then 0x01 gives 0x0134 = 308, so the frame is
                            // raised when the buffer reaches 310 bytes.
                            messageLength = firstLengthByte | data << 8;
                            break;
                        }
                    case MessageDetectionStages.WaitForEnd:
                        // This check runs only for bytes added while in this stage; the frame
                        // keeps the two trailing bytes that lie past the stated length.
                        if (receiveBuffer.Count >= messageLength + 2)
                        {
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

    }
}
