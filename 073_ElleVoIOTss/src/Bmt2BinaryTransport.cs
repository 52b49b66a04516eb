/*
 * Splits a raw byte stream into 25-byte binary messages that begin with the value 126. A state
 * machine keeps the partial message in receiveBuffer across reads. There is no end marker, so a
 * message is only released when the 126 that starts the next one arrives, and the latest message
 * is held until then. Message, byte and overflow counters are updated while scanning.
 */
using ElleVo.IODevice.IO;
using System.Collections.Generic;

namespace ElleVo.IO.Tss
{
    public class Bmt2BinaryTransport : StreamDataTransport
    {
        private RawDataReceivedEventArgs eventArgs;
        private MessageDetectionStages detectionState;
        private readonly List<byte> receiveBuffer = new List<byte>(25);

        enum MessageDetectionStages
        {
            LookingForStartByte, WaitForEnd
        }

        internal Bmt2BinaryTransport(StreamResource streamResource)
            : base(streamResource)
        {
            detectionState = MessageDetectionStages.LookingForStartByte;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var datum = e.Data[i];
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStartByte:
                        // Any bytes gathered while searching are discarded here; the 126 itself is
                        // added below as byte 0.
                        if (datum == 126)
                        {
                            detectionState = MessageDetectionStages.WaitForEnd;
                            // new potential message
                            receiveBuffer.Clear();
                        }
                        break;
                    case MessageDetectionStages.WaitForEnd:
                        // Example: a 126 plus 24 bytes fills the buffer to 25. The next 126 sends
                        // those 25 bytes and clears the buffer. It is then added as the first byte
                        // of the next message, and the state stays WaitForEnd. A 126 at any other
                        // count is treated as ordinary data.
                        if (datum == 126 && receiveBuffer.Count == 25)
                        {
                            // message is complete, process it
                            eventArgs.WithData(receiveBuffer.ToArray());
                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;
                            receiveBuffer.Clear();
                        }
                        break;
                }

                if (receiveBuffer.Count == 0)
                {
                    // let's clone the EventArgs, just in case something else hasn't finished with the original one
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(datum);

                // A 26th byte means no 126 came at the expected point, so the attempt is abandoned
                // and the search starts over.
                if (receiveBuffer.Count > 25)
                {
                    RxOverflowCount++;
                    // something's wrong
                    // empty the receive buffer, look for another message
                    receiveBuffer.Clear();
                    detectionState = MessageDetectionStages.LookingForStartByte;
                }
            }
        }
    }
}
