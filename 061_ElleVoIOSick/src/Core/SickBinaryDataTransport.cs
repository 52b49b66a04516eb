/*
 * Reassembles binary frames from a raw byte stream and raises one notification per complete frame.
 * Each incoming byte is appended to a shared buffer while a three-stage state machine runs. The
 * first stage requires four leading start-marker bytes. The second reads a four-byte big-endian
 * length, and the third waits until the whole frame has arrived. The buffer, the stage and the
 * expected length persist between calls, so a frame split across several reads is still joined.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Sick.Core
{
    class SickBinaryDataTransport : StreamDataTransport
    {
        /// <summary>
        /// Cloned from the read that supplies a frame's first byte, so the delivered frame carries
        /// that read's timestamp; its data is replaced once the frame is complete.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        private const int MaxBufferSize = 8192;
        /// <summary>
        /// Total frame size in bytes, computed once the eight header bytes are buffered: the length
        /// field's value plus 9.
        /// </summary>
        private int messageLength;

        List<byte> receiveBuffer = new List<byte>(MaxBufferSize + 1);

        /// <summary>
        /// Starts in LookingForStx, so at start-up the start marker is checked before the header
        /// is read.
        /// </summary>
        MessageDetectionStages detectionState = MessageDetectionStages.LookingForStx;

        enum MessageDetectionStages
        {
            LookingForStx,
            LookingForByteCount,
            WaitForEnd
        }

        internal SickBinaryDataTransport(StreamResource streamResource)
            : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            // Counts every received byte, including bytes later discarded while searching for the
            // start marker.
            RxByteCount += e.Count;

            // Rebuild message packets from component characters by detecting STX, ETX or length.
            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var byteIn = e.Data[i];

                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(byteIn);

                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStx:
                        // Each of the first four bytes must equal BinaryProtocol.Stx; any other
                        // byte discards everything gathered and counts one overflow, so the search
                        // restarts with the next byte.
                        if (byteIn != BinaryProtocol.Stx)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        else if (receiveBuffer.Count == 4)
                        {
                            // Adding one moves to the next stage only because the enum members are
                            // declared in stage order.
                            detectionState += 1;
                        }
                        break;

                    case MessageDetectionStages.LookingForByteCount:
                        if (receiveBuffer.Count == 8)
                        {
                            // Bytes 4 to 7 form the length most significant first; for example 00
                            // 00 01 00 gives 256, so the frame ends at 265 bytes.
                            messageLength = (receiveBuffer[4] << 24) | (receiveBuffer[5] << 16) |
                                            (receiveBuffer[6] << 8) | (receiveBuffer[7]);

                            messageLength += 9;

                            detectionState += 1;
                            
                            // A frame longer than 8192 bytes is dropped without counting an
                            // overflow, and the search for the start marker resumes with the next
                            // byte.
                            if (messageLength > MaxBufferSize)
                            {
                                receiveBuffer.Clear();
                                detectionState = MessageDetectionStages.LookingForStx;
                            }
                        }
                        break;

                    case MessageDetectionStages.WaitForEnd:
                        // Checked after every appended byte, so the frame is emitted as soon as
                        // the count reaches messageLength; the remaining bytes of the same read
                        // then begin the next frame.
                        if (receiveBuffer.Count >= messageLength)
                        {
                            // ToArray copies the buffer, so clearing it below does not change the
                            // delivered data.
                            eventArgs.WithData(receiveBuffer.ToArray());

                            Debug.Assert(eventArgs.SysTime != default(TimeSpan), "Clock not initialised");

                            NotifyDataReceived(eventArgs);

                            RxMessageCount++;

                            receiveBuffer.Clear();

                            detectionState = MessageDetectionStages.LookingForStx;
                        }
                        break;
                }
            }
        }
    }
}
