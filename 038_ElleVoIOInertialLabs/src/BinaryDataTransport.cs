/*
 * Splits a byte stream into frames that start with 0xAA 0x55 and passes each complete frame on as
 * one event. OnDataReceived appends every incoming byte to receiveBuffer and steps a state machine
 * through four stages: the two header bytes, then a type byte and a little-endian length at
 * offsets 4 and 5, then bytes until the buffer reaches that length. A mismatch clears the buffer
 * and restarts the search. The buffer and state fields carry over between calls, so one frame may
 * span several received chunks.
 */
using System;
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.InertialLabs
{
    public class BinaryDataTransport : StreamDataTransport
    {
        internal BinaryDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        /// <summary>
        /// Stages of the frame search; the code advances with += 1, so the member order must match
        /// the order of the checks.
        /// </summary>
        private enum MessageDetectionStages
        {
            LookingForHeader0 = 0,
            FoundHeader0,
            FoundHeader1,
            WaitForEnd
        }

        private readonly List<byte> receiveBuffer = new List<byte>();
        /// <summary>
        /// Clone of the arguments of the chunk in which the first header byte arrived; the finished
        /// frame is emitted through it, even if the frame ends in a later chunk.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        /// <summary>
        /// Full frame size in bytes, from the header to the checksum, set once the length field has
        /// been read.
        /// </summary>
        int messageLength;

        const byte Header0 = 0xAA;
        const byte Header1 = 0x55;
        private const int HeaderLength = 2;
        private const int CheckSumLength = 2;
        const int MaxMessageLength = 256;

        MessageDetectionStages detectionState = MessageDetectionStages.LookingForHeader0;

        private void ResetDetectionState()
        {
            receiveBuffer.Clear();
            detectionState = MessageDetectionStages.LookingForHeader0;
        }

        // Validate check sum
        public static bool ValidateCheckSum(byte[] data, int offset, int count)
        {
            // Reads the checksum as a little-endian 16-bit value from the last two bytes and
            // compares it with the plain sum of the bytes between the header and the checksum. For
            // count 6 and bytes AA 55 01 02 03 00, the sum is 1+2 = 3 and the stored value is
            // 0x0003, so it returns true.
            int checkSum = (data[offset + count - 1] << 8) | data[offset + count - 2];
            int sum = 0;
            for (int i = 2; i < count - 2; i++)
            {
                sum += data[offset + i];
            }

            return sum == checkSum;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            // Counts every received byte, whether or not it ends up in a frame.
            RxByteCount += e.Count;
            for (var i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var b = e.Data[i];

                // The byte is stored before the state check, so each reset below also drops the
                // byte that caused it.
                receiveBuffer.Add(b);
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForHeader0:
                        if (b == Header0)
                        {
                            eventArgs = e.Clone() as RawDataReceivedEventArgs;
                            detectionState += 1;
                        }
                        else
                        {
                            ResetDetectionState();
                        }

                        continue;
                    case MessageDetectionStages.FoundHeader0:
                        if (b == Header1)
                            detectionState += 1;
                        else
                        {
                            ResetDetectionState();
                        }
                        continue;
                    case MessageDetectionStages.FoundHeader1:
                        switch (receiveBuffer.Count)
                        {
                            case 3: // is message type valid
                                // Only 0 and 1 are accepted at offset 2; any other value restarts
                                // the header search.
                                if (receiveBuffer[2] == 1 || receiveBuffer[2] == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    ResetDetectionState();
                                    continue;
                                }

                            case 6:
                                var lowByte = receiveBuffer[4];
                                var highByte = receiveBuffer[5];

                                // The field is little-endian, and adding the 2 checksum bytes
                                // gives the buffer size at which the frame is complete. For bytes
                                // 0x5A 0x00 the field is 90 and messageLength is 92. A field below
                                // 5 gives a size the buffer will pass on the next byte, so that
                                // byte resets the search as an overflow.
                                messageLength = (highByte << 8) | lowByte;
                                messageLength += 2; // we need to account for the checksum

                                // Frames of 256 bytes or more, checksum included, are rejected.
                                if (messageLength < MaxMessageLength)
                                {
                                    detectionState += 1;
                                    continue;
                                }
                                else
                                {
                                    // Message too long, abort detection
                                    ResetDetectionState();
                                    continue;
                                }

                            // At buffer sizes 4 and 5 bytes are only collected, until both length
                            // bytes are present.
                            default:
                                continue;
                        }
                    case MessageDetectionStages.WaitForEnd:
                        if (receiveBuffer.Count == messageLength)
                        {
                            // now we can process
                            eventArgs.WithData(receiveBuffer.ToArray());
                            RxMessageCount++;
                            NotifyDataReceived(eventArgs);
                            ResetDetectionState();
                        }
                        else if (receiveBuffer.Count > messageLength)
                        {
                                // Message too long, abort detection
                                ResetDetectionState();
                                RxOverflowCount ++;
                        }
                        continue;
                }

                RxOverflowCount ++;
                ResetDetectionState();
                // Received a byte that does not compute, stop logging and reset
            }
        }
    }
}
