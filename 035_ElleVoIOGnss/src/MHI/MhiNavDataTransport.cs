/*
 * Splits an incoming byte stream into fixed-size MHI-NAV frames and passes each whole frame on
 * through NotifyDataReceived. OnDataReceived walks every received byte through a small state
 * machine that must see four consecutive 0xAD bytes before it collects the rest of the frame. A
 * frame is complete when the buffer holds exactly MessageLength bytes. The buffer, the detection
 * state and a snapshot of the event arguments persist between calls, so a frame may span several
 * packets and one packet may hold several frames.
 */
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Gnss.MHI
{
    public class MhiNavDataTransport : StreamDataTransport
    {
        public const int SOHLength = 4;
        public const int DataLength = 139;
        public const int EOTLength = 4;
        public const int BCCLength = 1;

        /// <summary>
        /// 4 + 139 + 4 + 1 = 148 bytes, so the checksum byte is the last one, at index 147.
        /// </summary>
        public const int MessageLength = SOHLength + DataLength + EOTLength + BCCLength;

        enum MessageDetectionStages
        {
            LookingSOH0,
            LookingSOH1,
            LookingSOH2,
            LookingSOH3,
            WaitForEnd,
        }

        /// <summary>
        /// Holds the bytes of the frame being assembled, starting with its SOH bytes; its capacity
        /// is preset to one full frame.
        /// </summary>
        List<byte> receiveBuffer = new List<byte>(MessageLength);
        byte SOH = 0xAD;
        byte EOT = 0xAA;
        /// <summary>
        /// Snapshot of the arguments from the packet in which the current frame began; its data is
        /// replaced by the frame bytes before publishing.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        MessageDetectionStages detectionState
            = MessageDetectionStages.LookingSOH0;

        internal MhiNavDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        /// <summary>
        /// Drops any partial frame and restarts the SOH search. RxOverflowCount rises on every
        /// call, so it also counts each stray byte rejected while hunting for the start marker, not
        /// only oversize buffers.
        /// </summary>
        void ResetParser()
        {
            this.receiveBuffer.Clear();
            RxOverflowCount++;
            detectionState = MessageDetectionStages.LookingSOH0;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            // Bytes are consumed one at a time from Offset to Offset + Count - 1, and the state
            // carries over to the next call when a frame is split across packets.
            for (int i = e.Offset; i < e.Offset + e.Count; i++)
            {
                var b = e.Data[i];

                if (receiveBuffer.Count == 0)
                {
                    // Keep a copy of the parameters in case there are more than 1 messages in a packet received.
                    this.eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }
                receiveBuffer.Add(b);
                // Guard that keeps the buffer from growing past one frame.
                if (receiveBuffer.Count > MessageLength)
                {
                    ResetParser();
                }

                // Each SOH stage needs the next byte to be 0xAD. Any other byte clears the buffer
                // and falls back to LookingSOH0 without rechecking that byte. For example, AD AD
                // 00 AD restarts the search at the final AD as a fresh first marker.
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingSOH0:
                        if (b == this.SOH)
                        {
                            detectionState = MessageDetectionStages.LookingSOH1;
                        }
                        else
                        {
                            ResetParser();
                        }
                        break;
                    case MessageDetectionStages.LookingSOH1:
                        if (b == this.SOH)
                        {
                            detectionState = MessageDetectionStages.LookingSOH2;
                        }
                        else
                        {
                            ResetParser();
                        }
                        break;
                    case MessageDetectionStages.LookingSOH2:
                        if (b == this.SOH)
                        {
                            detectionState = MessageDetectionStages.LookingSOH3;
                        }
                        else
                        {
                            ResetParser();
                        }
                        break;
                    case MessageDetectionStages.LookingSOH3:
                        if (b == this.SOH)
                        {
                            detectionState = MessageDetectionStages.WaitForEnd;
                        }
                        else
                        {
                            ResetParser();
                        }
                        break;

                    // Completion is decided by the byte count alone: the frame is published when
                    // the buffer reaches 148 bytes, counting the four SOH bytes already stored.
                    case MessageDetectionStages.WaitForEnd:
                        if (receiveBuffer.Count == MessageLength)
                        {
                            // The frame is copied out with ToArray before the buffer is cleared,
                            // so subscribers get their own array.
                            this.eventArgs.WithData(receiveBuffer.ToArray());
                            NotifyDataReceived(this.eventArgs);
                            RxMessageCount++;
                            this.receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingSOH0;
                        }
                        break;

                    default:
                        ResetParser();
                        break;
                }
            }
        }
    }
}
