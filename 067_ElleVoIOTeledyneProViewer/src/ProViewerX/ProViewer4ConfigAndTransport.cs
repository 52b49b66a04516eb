/*
 * Holds the filter limits for the image converters and frames the raw stream into whole telegrams.
 * ProViewer4Config carries angle and range windows and an intensity threshold, round-trips through
 * XML and compares by value. ProViewer4DataTransport scans incoming chunks for a frame start and
 * copies the announced number of bytes into a new buffer across as many chunks as needed. It
 * raises one data event per completed telegram.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.TeledyneProViewer.ProViewerX
{
    internal class ProViewer4Config : IEquatable<ProViewer4Config>
    {
        public ProViewer4Config()
        {
            // Defaults: beams from -65 to 65 degrees, ranges from 0.5 to 15 m, and cells must
            // exceed intensity 5000.
            MinAngle = Angle.FromDegrees(-65);
            MaxAngle = Angle.FromDegrees(65);
            MinRange = Length.FromMetres(0.5);
            MaxRange = Length.FromMetres(15);
            MinIntensity = 5000;
        }

        /// <summary>
        /// Copies every setting, so the dialog can edit a copy while the live config changes only
        /// on save.
        /// </summary>
        public ProViewer4Config(ProViewer4Config other)
        {
            MinAngle = other.MinAngle;
            MaxAngle = other.MaxAngle;
            MinRange = other.MinRange;
            MaxRange = other.MaxRange;
            MinIntensity = other.MinIntensity;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
               MinAngle.ToXElement("MinAngle"),
               MaxAngle.ToXElement("MaxAngle"),
               MinRange.ToXElement("MinRange"),
               MaxRange.ToXElement("MaxRange"),
               new XElement("MinIntensity", MinIntensity));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A setting keeps its current value when its conversion yields null. MinIntensity is
            // read through the standard int? conversion, which gives null for an absent element,
            // and is then narrowed to ushort.
            MinAngle = (Angle?) element.Element("MinAngle") ?? MinAngle;
            MaxAngle = (Angle?) element.Element("MaxAngle") ?? MaxAngle;
            MinRange = (Length?) element.Element("MinRange") ?? MinRange;
            MaxRange = (Length?) element.Element("MaxRange") ?? MaxRange;
            MinIntensity = (ushort?) (int?) element.Element("MinIntensity") ?? MinIntensity;
        }

      public Angle MinAngle { get; set; }

      public Angle MaxAngle { get; set; }

      public Length MinRange { get; set; }

      public Length MaxRange { get; set; }

      public ushort MinIntensity { get; set; }

      public bool Equals(ProViewer4Config other)
      {
         if (other == null)
         {
            return false;
         }

         return MinAngle == other.MinAngle
            && MaxAngle == other.MaxAngle
            && MinRange == other.MinRange
            && MaxRange == other.MaxRange
            && MinIntensity == other.MinIntensity;
      }
   }

    internal class ProViewer4DataTransport : StreamDataTransport
    {
        private enum MessageDetectionStages
        {
            LookingForSync,
            WaitForEnd
        }

        /// <summary>
        /// receivedArgs is the latest chunk. transmittedArgs is cloned from it at a frame start,
        /// carries the buffer being filled, and is what subscribers receive.
        /// </summary>
        private RawDataReceivedEventArgs receivedArgs;
        private RawDataReceivedEventArgs transmittedArgs;

        private byte[] receiveBuffer;
        private int messageLength;
        private int bytesSoFar;
        private const int MinMessageLength = 14;
        /// <summary>
        /// A frame, header included, must be between 14 and 0xA00000 (10485760) bytes long.
        /// </summary>
        private const int MaxMessageLength = 0xA00000;

        private MessageDetectionStages detectionState;

        internal ProViewer4DataTransport(StreamResource streamResource)
           : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            receivedArgs = e;
            HandleData(e.Data, e.Offset, e.Count);
        }

        private void HandleData(byte[] data, int offset, int count)
        {
            for (var i = offset; i < offset + count; i++)
            {
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForSync:
                        // A frame start is only tested where bytes i through i+15 all fall inside
                        // the current chunk.
                        if (i >= offset + count - 15)
                            break;

                        // Bytes 4 and 5 must be the ping message type 0x1200, and bytes 14 and 15
                        // the ASCII characters '{' and '"' that open the JSON payload.
                        if (data[i + 4] != 0x12 || data[i + 5] != 0x00 || data[i + 14] != 0x7B || data[i+15] != 0x22)
                            break;

                        // Bytes 0 to 3, read big-endian, give the total frame length, header
                        // included.
                        messageLength = (data[i] << 24) | (data[i + 1] << 16) | (data[i + 2] << 8) | (data[i + 3]);
                        if (messageLength < MinMessageLength || messageLength > MaxMessageLength)
                            break;

                        receiveBuffer = new byte[messageLength];
                        bytesSoFar = 0;
                        transmittedArgs = receivedArgs.Clone() as RawDataReceivedEventArgs;
                        transmittedArgs.WithData(receiveBuffer);
                        detectionState = MessageDetectionStages.WaitForEnd;
                        i = AcceptData(data, i, offset + count);
                        break;
                    case MessageDetectionStages.WaitForEnd:
                        i = AcceptData(data, i, offset + count);
                        break;
                }
            }
        }

        /// <summary>
        /// Here count is the chunk's end index, not a length. Copies the bytes left in the chunk or
        /// in the frame, whichever is fewer, and returns the last index consumed so the caller's
        /// i++ lands on the next byte. Example: a 50-byte frame found at 20 in a 100-byte chunk
        /// copies 20 to 69 and returns 69. A 200-byte frame copies 80 bytes and finishes in the
        /// next chunk.
        /// </summary>
        private int AcceptData(byte[] data, int offset, int count)
        {
            var bytesToGo = messageLength - bytesSoFar;
            var countToCopy = Math.Min(count - offset, bytesToGo);

            System.Buffer.BlockCopy(data, offset, receiveBuffer, bytesSoFar, countToCopy);
            bytesSoFar += countToCopy;

            if (bytesSoFar == messageLength)
            {
               NotifyDataReceived(transmittedArgs);
               RxMessageCount++;
                detectionState = MessageDetectionStages.LookingForSync;
            }

            return offset + countToCopy - 1; // return last position.
        }
    }


}
