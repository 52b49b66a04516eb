using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Frames messages between a start sequence and an end sequence, both included in the published
    /// frame.
    /// </summary>
    public class BinaryDataTransportEndBytes : StreamDataTransport
    {
        public BinaryDataTransportEndBytes(StreamResource streamResource, byte[] startByte, byte[] endBytes)
            : base(streamResource)
        {
            startBytes = startByte;
            numStartBytes = startByte.Length;
            this.endBytes = endBytes;
            // A null startByte or endBytes throws here, so both sequences are required.
            numEndBytes = endBytes.Length;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int index = e.Offset; index < (e.Offset + e.Count); index++)
            {
                byte newByte = e.Data[index];

                // Takes a copy of the args without setting Sender, so listeners get the source's
                // original Sender.
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                // Add the new byte to the message buffer
                receiveBuffer.Add(newByte);

                // If we are not expecting a leading start tag check if have it now
                if (!startTagDetected && startBytes != null && (newByte == startBytes[startBytes.Length - 1]))
                {
                    if (TestStartBytes())
                    {
                        // Remove noise bytes that preceed the start tag
                        if (receiveBuffer.Count > startBytes.Length)
                        {
                            receiveBuffer.RemoveRange(0, receiveBuffer.Count - startBytes.Length);
                        }
                        startTagDetected = true;
                    }
                }

                // If we are expecting a leading start tag then only check for the end tag
                // once we have found the start tag
                if (startTagDetected && (newByte == endBytes[endBytes.Length - 1]))
                {
                    if (TestEndBytes())
                    {
                        RxMessageCount++;
                        eventArgs.WithData(receiveBuffer.ToArray());
                        NotifyDataReceived(eventArgs);
                        receiveBuffer.Clear();
                        // Look for another start tag next time as  we are expecting one
                        startTagDetected = endBytes == null;
                    }
                }

                // If no EndTag is specified we will never see the above test
                // successfully pass thus we need to check for buffer overflow here.
                if (receiveBuffer.Count > MaxBufferSize)
                {
                    receiveBuffer.Clear();
                    RxOverflowCount++;
                }
            }
        }

        protected bool TestStartBytes()
        {
            if (startBytes != null && startBytes.Length > 0 && (receiveBuffer.Count >= startBytes.Length))
            {
                var tail = receiveBuffer.GetRange(receiveBuffer.Count - startBytes.Length, startBytes.Length);
                if (tail.SequenceEqual(startBytes))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool TestEndBytes()
        {
            if (endBytes != null && (receiveBuffer.Count >= endBytes.Length))
            {
                var tail = receiveBuffer.GetRange(receiveBuffer.Count - endBytes.Length, endBytes.Length);
                if (tail.SequenceEqual(endBytes))
                {
                    return true;
                }
            }
            return false;
        }

        private List<byte> receiveBuffer = new List<byte>();
        private const int MaxBufferSize = 128 * 1024;

        private byte[] startBytes;
        private int numStartBytes;
        private byte[] endBytes;
        private int numEndBytes;
        private bool startTagDetected;
        private RawDataReceivedEventArgs eventArgs;
        private enum MessageDetectionStages
        {
            LookingForStartByte,
            LookingForEndByte,
            WaitForEnd
        }

    }
}
