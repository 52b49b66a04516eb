/*
 * Splits a byte stream into messages delimited by AsciiProtocol.Stx and AsciiProtocol.Etx, and
 * raises one notification per message with both delimiters included. Bytes that arrive before a
 * start marker are dropped one at a time. After a start marker, bytes accumulate until the end
 * marker arrives or the buffer grows past 8192 bytes; in the second case the partial message is
 * thrown away. The buffer, the stage and the captured event args persist across calls, so one
 * message may span several reads.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Sick.Core
{
    class SickHexDataTransport : StreamDataTransport
    {
        private RawDataReceivedEventArgs eventArgs;
        private const int MaxBufferSize = 8192;

        List<byte> receiveBuffer = new List<byte>(MaxBufferSize + 1);

        MessageDetectionStages detectionState = MessageDetectionStages.LookingForStx;

        enum MessageDetectionStages
        {
            LookingForStx,
            LookingForEtx
        }

        internal SickHexDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            
            // Rebuild message packets from component characters by detecting STX, ETX or length.
            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var byteIn = e.Data[i];

                if (receiveBuffer.Count == 0)
                {
                    // The clone is taken at a message's first byte, so the timestamp comes from
                    // the read that started the message.
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(byteIn);

                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStx:
                        // Stray bytes before a start marker are discarded singly, and each one
                        // increments the overflow count.
                        if (byteIn != AsciiProtocol.Stx)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        else
                        {
                            detectionState = MessageDetectionStages.LookingForEtx;
                        }
                        break;

                    case MessageDetectionStages.LookingForEtx:
                        // Only Etx ends a message; a further Stx inside the message is simply
                        // stored as data.
                        if (byteIn == AsciiProtocol.Etx)
                        {
                            eventArgs.WithData(receiveBuffer.ToArray());

                            Debug.Assert(eventArgs.SysTime != default(TimeSpan), "Clock not initialised");

                            NotifyDataReceived(eventArgs);

                            RxMessageCount++;

                            receiveBuffer.Clear();

                            detectionState = MessageDetectionStages.LookingForStx;
                        }
                        else if (receiveBuffer.Count > MaxBufferSize)
                        {
                            receiveBuffer.Clear();

                            detectionState = MessageDetectionStages.LookingForStx;
                        }
                        break;
                }
            }
        }
    }
}
