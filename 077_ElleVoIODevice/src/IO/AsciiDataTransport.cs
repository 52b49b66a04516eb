using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Splits a byte stream into messages framed by an optional start tag and a required end tag. A
    /// completed message includes both tags; bytes before a start tag are dropped.
    /// </summary>
    public class AsciiDataTransport : StreamDataTransport
    {
        /// <summary>
        /// Only the low byte of the delimiter char is used, so a char above 0xFF does not match
        /// what was passed.
        /// </summary>
        public AsciiDataTransport(StreamResource streamResource, char delimiter = '\n')
            : base(streamResource)
        {
            // No start tag is expected, so it is treated as already detected
            startTag = null;
            startTagDetected = true;
            // set the delimiter to the default
            endTag = new byte[] { (byte)delimiter };
            DisplayName = "ASCII Transport";
        }

        /// <summary>
        /// Copies both tag arrays, so later changes to the caller's arrays do not affect framing.
        /// </summary>
        public AsciiDataTransport(StreamResource streamResource, byte[] startTag, byte[] endTag)
            : base(streamResource)
        {
            SetDelimiters(startTag, endTag);
            DisplayName = "ASCII Transport";
        }

        public void SetDelimiters(byte[] startTag, byte[] endTag)
        {
            // A null or empty start tag turns start detection off, so every byte counts as message
            // content.
            if (startTag != null && startTag.Length > 0)
            {
                this.startTag = new byte[startTag.Length];
                startTag.CopyTo(this.startTag, 0);
                startTagDetected = false;
            }
            else
            {
                this.startTag = null;
                startTagDetected = true;
            }

            if (endTag != null && endTag.Length > 0)
            {
                this.endTag = new byte[endTag.Length];
                endTag.CopyTo(this.endTag, 0);
            }
            else
            {
                // An empty or null end tag falls back to a single 0x10 byte rather than leaving
                // framing without an end marker.
                this.endTag = new byte[] { 0x10 };  // Data Link escape character
            }
        }

        #region Data Received Overrides
        /// <summary>
        /// Buffers bytes until the start tag is seen and trims anything before it. It does not set
        /// startTagDetected, so a later call scans for the start tag again.
        /// </summary>
        public bool FindStartTag(RawDataReceivedEventArgs e)
        {
            for (int index = e.Offset; index < (e.Offset + e.Count); index++)
            {
                byte newByte = e.Data[index];

                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                receiveBuffer.Add(newByte);

                // The tail is compared only when the newest byte equals the tag's last byte, which
                // skips the range copy for most bytes.
                if (!startTagDetected && startTag != null && (newByte == startTag[startTag.Length - 1]))
                {
                    if (TestStartTag())
                    {
                        // Remove possible noise sent before the start of the message
                        if (receiveBuffer.Count > startTag.Length)
                        {
                            // Keeps only the tag bytes. With a tag AB and a buffer xyAB, xy is
                            // removed and AB stays.
                            receiveBuffer.RemoveRange(0, receiveBuffer.Count - startTag.Length);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans for a complete message without publishing it or clearing the buffer, so the caller
        /// must consume or reset it. It also adds to RxByteCount, so calling it together with
        /// OnDataReceived counts the bytes twice.
        /// </summary>
        public bool FindEndTag(RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;

            for (int index = e.Offset; index < (e.Offset + e.Count); index++)
            {
                byte newByte = e.Data[index];

                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    eventArgs.Sender = this;
                }

                // Add the new byte to the message buffer
                receiveBuffer.Add(newByte);

                // If we are not expecting a leading start tag check if have it now
                if (!startTagDetected && startTag != null && (newByte == startTag[startTag.Length - 1]))
                {
                    if (TestStartTag())
                    {
                        // Remove noise bytes that preceed the start tag
                        if (receiveBuffer.Count > startTag.Length)
                        {
                            receiveBuffer.RemoveRange(0, receiveBuffer.Count - startTag.Length);
                        }
                        startTagDetected = true;
                    }
                }

                // If we are expecting a leading start tag then only check for the end tag
                // once we have found the start tag
                if (startTagDetected && (newByte == endTag[endTag.Length - 1]))
                {
                    if (TestEndTag())
                    {
                        return true;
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
            return false;
        }

        /// <summary>
        /// Publishes each completed frame separately, so one chunk can raise several notifications
        /// and a frame can span several chunks.
        /// </summary>
        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int index = e.Offset; index < (e.Offset + e.Count); index++)
            {
                byte newByte = e.Data[index];

                // The first byte of a frame captures a copy of the event args, so a frame that
                // spans chunks keeps the metadata of the chunk it began in.
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    eventArgs.Sender = this;
                }

                // Add the new byte to the message buffer
                receiveBuffer.Add(newByte);

                // If we are not expecting a leading start tag check if have it now
                if (!startTagDetected && startTag != null && (newByte == startTag[startTag.Length - 1]))
                {
                    if (TestStartTag())
                    {
                        // Remove noise bytes that preceed the start tag
                        if (receiveBuffer.Count > startTag.Length)
                        {
                            receiveBuffer.RemoveRange(0, receiveBuffer.Count - startTag.Length);
                        }
                        startTagDetected = true;
                    }
                }

                // If we are expecting a leading start tag then only check for the end tag
                // once we have found the start tag
                if (startTagDetected && (newByte == endTag[endTag.Length - 1]))
                {
                    if (TestEndTag())
                    {
                        RxMessageCount++;
                        // The event args are filled with a copy of the buffer before it is
                        // cleared, so listeners never see the buffer change later.
                        eventArgs.WithData(receiveBuffer.ToArray());
                        NotifyDataReceived(eventArgs);
                        receiveBuffer.Clear();
                        // Look for another start tag next time as  we are expecting one
                        startTagDetected = startTag == null;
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
        #endregion

        #region Tag Testing
        protected bool TestStartTag()
        {
            if (startTag != null && startTag.Length > 0 && (receiveBuffer.Count >= startTag.Length))
            {
                // The end of the buffer is compared, so a tag split across two chunks is still
                // found.
                var tail = receiveBuffer.GetRange(receiveBuffer.Count - startTag.Length, startTag.Length);
                if (tail.SequenceEqual(startTag))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool TestEndTag()
        {
            if (endTag != null && (receiveBuffer.Count >= endTag.Length))
            {
                var tail = receiveBuffer.GetRange(receiveBuffer.Count - endTag.Length, endTag.Length);
                if (tail.SequenceEqual(endTag))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        private readonly List<byte> receiveBuffer = new List<byte>();
        private byte[] startTag;
        private byte[] endTag;
        private bool startTagDetected;
        private RawDataReceivedEventArgs eventArgs;
        private const int MaxBufferSize = 128 * 1024;
    }
}
