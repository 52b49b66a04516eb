/*
 * Frames a WRN6 binary byte stream into whole messages before they are passed on. Bytes are
 * gathered one at a time by a two-state machine: it hunts for the FF 81 header plus a message ID
 * byte that fixes the total length, then collects until that many bytes are buffered and raises
 * them as one data event. The header bytes stay in the buffer, so the lengths count the header
 * too. Buffer contents and state persist across calls, so a message can span several received
 * chunks.
 */
using System;
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Gnss.Wrn6
{
    public class Wrn6BinaryDataTransport : StreamDataTransport
    {
        public Wrn6BinaryDataTransport(StreamResource streamResource) : base(streamResource)
        {
            numStartBytes = 3;
        }

        private static byte FF => 0xFF;

        private static byte b81 => 0x81;

        private static byte b03 => 0x03;

        private static byte b05 => 0x05;

        private static byte FD => 0xFD;

        private byte[] startBytesAllMessage => new[] {FF, b81};
        private byte[] msg3StartBytes => new[] {FF, b81, b03};
        private byte[] msg5StartBytes => new[] {FF, b81, b05};
        private byte[] msgFdStartBytes => new[] {FF, b81, FD};

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            HandleRawData(e);
        }

        /// <summary>
        /// Clone of the arguments for the chunk in which the current message began, so the emitted
        /// message carries that chunk's timing and this transport as sender.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        private List<byte> receiveBuffer = new List<byte>();
        private const int MaxBufferSize = 131072;
        private int numStartBytes;
        private enum MessageDetectionStages {LookingForHeader, WaitForEnd}

        private MessageDetectionStages detectionState = MessageDetectionStages.LookingForHeader;
        private int expectedMsgLength;
        /// <summary>
        /// Total bytes per message including the three header bytes, selected by the ID byte 0x03,
        /// 0x05 or 0xFD.
        /// </summary>
        public static int message3ByteLength = 134;
        public static int message5ByteLength = 120;
        public static int messageFDByteLength = 10;

        public void HandleRawData(RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var thisByte = e.Data[i];
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    eventArgs.Sender = this;
                }
                receiveBuffer.Add(thisByte);
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForHeader:
                        if (receiveBuffer.Count < 1)
                        {
                            continue;
                        }
                        if (receiveBuffer[0] != 255)
                        {
                            receiveBuffer.Clear();
                            continue;
                        }
                        if (receiveBuffer.Count < 2)
                        {
                            continue;
                        }
                        if (receiveBuffer[1] != 129)
                        {
                            // A second FF may itself start a header, so only the first byte is
                            // dropped: FF FF 81 03 resynchronises to FF 81 03.
                            if (receiveBuffer[1] == 255)
                            {
                                receiveBuffer.RemoveAt(0);
                                continue;
                            }

                            receiveBuffer.Clear();
                            continue;
                        }
                        if (receiveBuffer.Count < 3)
                        {
                            continue;
                        }
                        switch (receiveBuffer[2])
                        {
                            case 0x03:
                                expectedMsgLength = message3ByteLength;
                                detectionState = MessageDetectionStages.WaitForEnd;
                                continue;
                            case 0x05:
                                expectedMsgLength = message5ByteLength;
                                detectionState = MessageDetectionStages.WaitForEnd;
                                continue;
                            case 0xFD:
                                expectedMsgLength = messageFDByteLength;
                                detectionState = MessageDetectionStages.WaitForEnd;
                                continue;
                            default:
                                // With FF 81 FF the last FF may begin a header, so the first two
                                // bytes go and the buffer is left as [FF].
                                if (receiveBuffer[2] == 0xFF)
                                {
                                    receiveBuffer.RemoveAt(0);
                                    receiveBuffer.RemoveAt(0);
                                    continue;
                                }
                                receiveBuffer.Clear();
                                continue;
                        }
                    // Only this state reaches the length check below; header bytes always continue
                    // to the next byte.
                    case MessageDetectionStages.WaitForEnd:
                        break;
                    default:
                        continue;
                }
                // For a 0x03 message the event fires on the 134th buffered byte; any later bytes
                // in the same chunk start a new header search.
                if (receiveBuffer.Count >= expectedMsgLength)
                {
                    eventArgs.WithData(receiveBuffer.ToArray());
                    NotifyDataReceived(eventArgs);
                    RxMessageCount++;
                    receiveBuffer.Clear();
                    detectionState = MessageDetectionStages.LookingForHeader;
                }
            }
        }
    }
}
