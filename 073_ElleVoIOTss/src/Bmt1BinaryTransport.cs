/*
 * Splits a raw byte stream into fixed 21-byte binary frames and passes each complete frame on
 * through NotifyDataReceived. OnDataReceived runs a two-stage state machine over every incoming
 * byte. It keeps the partial frame in receiveBuffer and the previous byte in lastByte, so a frame
 * split across several reads is still assembled. Byte, frame and discard counters are updated as
 * it scans.
 */
using ElleVo.IODevice.IO;
using System.Collections.Generic;

namespace ElleVo.IO.Tss
{
    public class Bmt1BinaryTransport : StreamDataTransport
    {
        /// <summary>
        /// Clone of the arguments from the read that delivered the current frame's first byte; the
        /// finished frame is sent with this clone.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        /// <summary>
        /// Kept across calls, so a 79 at the end of one read and a 126 at the start of the next
        /// still count as a frame start.
        /// </summary>
        private byte lastByte;
        private MessageDetectionStages detectionState;
        private readonly List<byte> receiveBuffer = new List<byte>();

        enum MessageDetectionStages
        {
            LookingForStartByte, WaitForEnd
        }

        internal Bmt1BinaryTransport(StreamResource streamResource)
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
                if (receiveBuffer.Count == 0)
                {
                    // let's clone the EventArgs, just in case something else hasn't finished with the original one
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(datum);
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStartByte:
                        // A frame starts at a 126 that directly follows a 79. Only the 126 stays
                        // in the buffer, so it becomes byte 0 of the frame.
                        if (datum == 126 && lastByte == 79)
                        {
                            detectionState++;   
                        }
                        else
                        {
                            // Each byte that does not start a frame is dropped and counted as an
                            // overflow.
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        break;
                    case MessageDetectionStages.WaitForEnd:
                        // Example: 126 is at index 0 and bytes 1 to 19 follow, so the 21st byte,
                        // at index 20, must be 79 or the frame is discarded. Either way the search
                        // restarts, and that closing 79 can serve as lastByte before the next
                        // frame's 126.
                        if (receiveBuffer.Count == 21)
                        {
                            if (datum == 79)
                            {
                                // message is complete, process it
                                eventArgs.WithData(receiveBuffer.ToArray());
                                NotifyDataReceived(eventArgs);
                                RxMessageCount++;
                            }
                            else
                            {
                                RxOverflowCount++;
                            }

                            receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        break;
                }

                lastByte = datum;
            }
        }
    }
}
