/*
 * Splits the incoming UDP byte stream into whole S7K records before passing them on. A three-state
 * machine looks at one byte at a time. It first matches a fixed four-byte start, then reads a
 * 32-bit length at offset 12 once 16 bytes are buffered, then collects bytes until that many have
 * arrived and raises one data-received event. A mismatch, or a length above 131072, drops the
 * buffered bytes and starts the search again. The buffer and state persist across calls, so a
 * record may span several receive events.
 */
using System;
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.S7K.Models;

internal class UdpDataTransport : StreamDataTransport
{
    private enum DetectionState
    {
        LookingForHeader,
        LookingForSize,
        ReadToEnd
    }

    private RawDataReceivedEventArgs eventArgs;
    private const int MaxBufferSize = 131072;
    private DetectionState detectionState = DetectionState.LookingForHeader;
    private int expectedMsgLength;
    private List<byte> receiveBuffer = new List<byte>();

    internal UdpDataTransport(StreamResource streamResource)
        : base(streamResource)
    {
    }

    protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
    {
        RxByteCount += e.Count;
        // Reads only the range e.Offset to e.Offset + e.Count of e.Data.
        for (int index = e.Offset; index < e.Offset + e.Count; ++index)
        {
            var data = e.Data[index];
            if (receiveBuffer.Count == 0)
            {
                // The args of the receive call in which a record begins are cloned and reused for
                // the whole record, with this transport set as sender.
                eventArgs = e.Clone() as RawDataReceivedEventArgs;
                eventArgs.Sender = this;
            }

            receiveBuffer.Add(data);
            switch (detectionState)
            {
                case DetectionState.LookingForHeader:
                    if (receiveBuffer.Count < 1)
                    {
                        continue;
                    }

                    // A wrong byte clears the whole buffer, that byte included, and scanning goes
                    // on with the next byte. A start that began inside the dropped bytes is not
                    // tried again.
                    if (receiveBuffer[0] != 5)
                    {
                        receiveBuffer.Clear();
                        continue;
                    }

                    if (receiveBuffer.Count < 2)
                    {
                        continue;
                    }

                    if (receiveBuffer[1] != 0)
                    {
                        receiveBuffer.Clear();
                        continue;
                    }

                    if (receiveBuffer.Count < 3)
                    {
                        continue;
                    }

                    if (receiveBuffer[2] != 36)
                    {
                        receiveBuffer.Clear();
                        continue;
                    }

                    if (receiveBuffer.Count < 4)
                    {
                        continue;
                    }

                    if (receiveBuffer[3] != 0)
                    {
                        receiveBuffer.Clear();
                        continue;
                    }

                    detectionState = DetectionState.LookingForSize;
                    break;
                case DetectionState.LookingForSize:
                    // The length is read from bytes 12 to 15 once 16 are buffered. A length of
                    // 1500 means the record ends when 1500 bytes, header included, are buffered.
                    if (receiveBuffer.Count >= 16)
                    {
                        var number = BitConverter.ToUInt32(receiveBuffer.ToArray(), 12);
                        expectedMsgLength = (int) number;
                        // A length above MaxBufferSize is treated as a false start.
                        if (number > MaxBufferSize)
                        {
                            receiveBuffer.Clear();
                            detectionState = DetectionState.LookingForHeader;
                            break;
                        }

                        detectionState = DetectionState.ReadToEnd;
                        break;
                    }

                    break;
                case DetectionState.ReadToEnd:
                    // Checked only when a new byte arrives. The whole buffer, header included,
                    // becomes the event data, and then the buffer is reset for the next record.
                    if (receiveBuffer.Count >= expectedMsgLength)
                    {
                        eventArgs.WithData(receiveBuffer.ToArray());
                        NotifyDataReceived(eventArgs);
                        ++RxMessageCount;
                        detectionState = DetectionState.LookingForHeader;
                        receiveBuffer.Clear();
                    }

                    break;
            }
        }
    }
}
