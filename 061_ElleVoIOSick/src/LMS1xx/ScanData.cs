/*
 * Parses a scan data telegram. ScanData.FromStream skips the header and reads the fixed device and
 * scan fields in wire order. It then builds one channel object per 16-bit channel and then per
 * 8-bit channel, and each constructor consumes its own bytes from the shared BinaryReader. It ends
 * with optional name and timestamp blocks. Because every step advances the same stream, a wrong
 * count anywhere shifts all later values. CreateObservation turns a 16-bit channel into a
 * ScanDataObservation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Sick.LMS1xx
{
    abstract class OutputChannelData
    {
        
        protected OutputChannelData(BinaryReader br)
        {
            // Only the first and fifth of these five bytes are checked. 'D' with '1' gives DIST1,
            // and 'D' with anything else gives DIST2; 'R' gives RSSI1 or RSSI2 in the same way.
            // Any other first byte leaves Content at its default.
            var contentTypeBytes = br.ReadBytes(5);
            // Read field for the type of content
            if (contentTypeBytes[0] == 'D')
            {
                if (contentTypeBytes[4] == '1')
                {
                    Content = OutputChannelContent.DIST1;
                }
                else
                {
                    Content = OutputChannelContent.DIST2;
                }
            } 
            else if (contentTypeBytes[0] == 'R')
            {
                if (contentTypeBytes[4] == '1')
                {
                    Content = OutputChannelContent.RSSI1;
                }
                else
                {
                    Content = OutputChannelContent.RSSI2;
                }
            }

            // Read field for the scale factor (0x3F800000 is the bit pattern of 1.0f)
            if (SickUtilities.SickToHostByteOrder(br.ReadUInt32()) == 0x3F800000u)
            {
                // Only the exact bit pattern of 1.0f maps to 1; every other scale factor value is
                // recorded as 2.
                ScaleFactor = 1;
            }
            else
            {
                ScaleFactor = 2;
            }

            // Read Context field for Scale Factor Offset - it's zero, so let's skip it
            var sfo = br.ReadSingle();
            // The four offset bytes above are consumed only to keep the reader aligned, and the
            // offset is set to 0 regardless of their value.
            ScaleFactorOffset = 0;

            // Read Context field for Start Angle
            StartAngle = (int)SickUtilities.SickToHostByteOrder(br.ReadUInt32());

            // Read Context field for Size of Single Angular Step width
            Steps = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
            
        }

        public OutputChannelContent Content { get; set; }     
        public float ScaleFactor { get; set; }
        public float ScaleFactorOffset { get; set; }
        /// <summary>
        /// The raw four-byte value is cast to int, so a value with the top bit set comes out
        /// negative unless the build uses checked arithmetic.
        /// </summary>
        public int StartAngle { get; set; }
        public ushort Steps { get; set; }
    }



    /// <summary>
    /// After the shared header comes a two-byte count in device byte order, then that many
    /// single-byte samples; a count of 0 gives an empty list.
    /// </summary>
    class OutputChannelData8Bit : OutputChannelData
    {
        public OutputChannelData8Bit(BinaryReader br)
            : base(br)
        {
            ushort number = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
            Data = new List<byte>(number);
            for(int i=0; i< number; i++)
            {
                Data.Add(br.ReadByte());
            }
        }
        public IList<byte> Data { get; set; }
    }

    class OutputChannelData16Bit : OutputChannelData
    {
        public OutputChannelData16Bit(BinaryReader br)
            : base(br)
        {
            ushort number = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
            Data = new List<UInt16>(number);
            for (int i = 0; i < number; i++)
            {
                Data.Add(SickUtilities.SickToHostByteOrder(br.ReadUInt16()));
            }
        }

        public IList<UInt16> Data { get; set; }

        /// <summary>
        /// Start angle and step width become degree Angles through FromSickAngleDouble. Distances
        /// are tagged as millimetres, the 1 or 2 scale factor becomes a Scale, and the caller's
        /// scan counter is set after construction.
        /// </summary>
        public ScanDataObservation CreateObservation(TimeSpan systemTime, int scanCounter)
        {
            return new ScanDataObservation(systemTime,
                Angle.FromDegrees(SickUtilities.FromSickAngleDouble(StartAngle)),
                Angle.FromDegrees(SickUtilities.FromSickAngleDouble(Steps)),
                LengthUnit.Millimetre,
                Scale.FromUnity(ScaleFactor), 
                Data) { ScanCounter = scanCounter };
        }
    }

    class ScanData : LMS1xxResponse
    {
        public static string CommandTypePoll = "sRA";
        public static string CommandTypeStream = "sSN";
        public static string Command = "LMDscandata";

        public ushort VersionNumber { get; private set; }
        public ushort DeviceNumber { get; private set; }
        public uint SerialNumber { get; private set; }
        public DeviceStatusCode DeviceStatusCode { get; private set; }
        public ushort TelegramCounter { get; private set; }
        public ushort ScanCounter { get; private set; }
        public uint TimeSinceStartUp { get; private set; }
        public uint TimeOfTransmission { get; private set; }
        public DigitalInputStatus DigitalInput1Status { get; private set; }
        public DigitalInputStatus DigitalInput2Status { get; private set; }
        public DigitalOutputStatus DigitalOutput1Status { get; private set; }
        public DigitalOutputStatus DigitalOutput2Status { get; private set; }
        
        public ScanFreq ScanFreq { get; private set; }
        public uint MeasurementFrequency { get; private set; }
        public ushort AmountOfEncoder { get; private set; }
        public ushort EncoderPosition { get; private set; }
        public ushort EncoderSpeed { get; private set; }
                
        public IList<OutputChannelData16Bit> ChannelData16Bit { get; private set; }
        public IList<OutputChannelData8Bit> ChannelData8Bit { get; private set; }
              
        public string DeviceName { get; private set; }
        public DateTime? TimeStamp { get; private set; }

        public ScanData()
        {
            
        }

        /// <summary>
        /// Seeks 3 + 1 + 11 + 1 = 16 bytes. The polled type "sRA" and the streamed type "sSN" both
        /// have three characters, so this offset serves either reply.
        /// </summary>
        public ScanData FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandTypePoll.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            using (var br = new BinaryReader(payloadStream))
            {
                VersionNumber = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                DeviceNumber = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                SerialNumber = SickUtilities.SickToHostByteOrder(br.ReadUInt32());
                // Reserved fields are read into unused locals only to keep the reader aligned with
                // the fields that follow.
                var reserved1 = br.ReadByte();
                DeviceStatusCode = (DeviceStatusCode)br.ReadByte();
                TelegramCounter = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                ScanCounter = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                TimeSinceStartUp = SickUtilities.SickToHostByteOrder(br.ReadUInt32());
                TimeOfTransmission = SickUtilities.SickToHostByteOrder(br.ReadUInt32());
                DigitalInput1Status = (DigitalInputStatus)br.ReadByte();
                DigitalInput2Status = (DigitalInputStatus)br.ReadByte();
                DigitalOutput1Status = (DigitalOutputStatus)br.ReadByte();
                DigitalOutput2Status = (DigitalOutputStatus)br.ReadByte();
                var reserved2 = br.ReadInt16();
                ScanFreq = (ScanFreq)SickUtilities.SickToHostByteOrder(br.ReadUInt32());
                MeasurementFrequency = SickUtilities.SickToHostByteOrder(br.ReadUInt32());
                AmountOfEncoder = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                // Position and speed are read only when the encoder count is nonzero. Otherwise
                // they stay 0 on a new instance, and the next bytes are the channel count.
                if (AmountOfEncoder != 0)
                {
                    EncoderPosition = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                    EncoderSpeed = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                }

                // Each constructor reads a whole channel, and all 16-bit channels come before the
                // 8-bit ones, so this order must hold.
                var amountOf16BitChannels = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                ChannelData16Bit = new List<OutputChannelData16Bit>(amountOf16BitChannels);
                for (int i = 0; i < amountOf16BitChannels; i++)
                {
                    ChannelData16Bit.Add(new OutputChannelData16Bit(br));
                }

                var amountOf8BitChannels = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                ChannelData8Bit = new List<OutputChannelData8Bit>(amountOf8BitChannels);
                for (int i = 0; i < amountOf8BitChannels; i++)
                {
                    ChannelData8Bit.Add(new OutputChannelData8Bit(br));
                }

                var position = br.ReadUInt16();
                // The flag is tested only against zero, which gives the same answer in either byte
                // order. When it is nonzero, one length byte precedes the ASCII name.
                if (br.ReadUInt16() == 0)
                {
                    DeviceName = String.Empty;
                }
                else
                {
                    var lengthId = br.ReadByte();
                    var nameData = br.ReadBytes(lengthId);
                    DeviceName = Encoding.ASCII.GetString(nameData);
                }

                var nic = br.ReadUInt16();
                // A nonzero flag introduces the timestamp; when it is 0, TimeStamp stays null. The
                // year and microseconds are converted from device byte order, and the other parts
                // are single bytes.
                if (br.ReadUInt16() != 0)
                {
                    var year = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                    var month = br.ReadByte();
                    var day = br.ReadByte();
                    var hour = br.ReadByte();
                    var min = br.ReadByte();
                    var sec = br.ReadByte();
                    var microsec = SickUtilities.SickToHostByteOrder(br.ReadUInt32());
                    // Microseconds are truncated to milliseconds, so 999600 µs gives 999.
                    TimeStamp = new DateTime(year, month, day, hour, min, sec, (int)(microsec / 1000));
                }

                // The last two bytes are read as reserved and discarded.
                var reserved3 = br.ReadUInt16();
            }

            return this;
        }
    }
}
