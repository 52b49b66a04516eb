/*
 * Decodes a GNSS receiver status payload in the constructor, copying each value into a property so
 * the object outlives the packet buffer. The layout is variable: a 2-byte count at offset 2 gives
 * the length of a channel-status block, which is skipped, and each later field sits at a fixed
 * distance from the end of that block. The name constants label the decoded fields as text, and
 * GroupId holds the group number 3.
 */
using ElleVo.Common.Time;
using System;
using System.Buffers;
using System.Buffers.Binary;

namespace ElleVo.IO.PosMv.Models
{
    public class Group3
    {
        public const string NavigationSolutionStatusName = "GNSS Navigation Solution Status";
        public const string NumSvsTrackedName            = "Number of SVs Tracked";
        public const string HdopName                     = "HDOP";
        public const string VdopName                     = "VDOP";
        public const string DgpsLatencyName              = "DGPS Latency";
        public const string DgpsRefIdName                = "DGPS Reference ID";
        public const string GpsUtcWeekNumberName         = "GPS UTC Week Number";
        public const string GpsUtcTimeOffsetName         = "GPS UTC Time Offset";
        public const string GnssNavMessageLatencyName    = "GNSS Navigation Message Latency";
        public const string GeoidSeparationName          = "Geoidal Separation";
        public const string GnssReceiverTypeName         = "GNSS Receiver Type";

        #region Constructors

        public Group3(Packet packet)
        {
            var payloadSpan = packet.Payload;

            MessageUtcTime = packet.MessageUtcTime;

            NavigationSolutionStatusByte = payloadSpan[0];
            // The raw byte and the enum hold the same value; an enum cast does no range check, so
            // an unknown status keeps its number.
            NavigationSolutionStatus     = (NavigationSolutionStatus)NavigationSolutionStatusByte;

            NumSvsTracked                =                       payloadSpan[1];

            ChannelStatusByteCount       = BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(2));

            // Worked example: a count of 20 puts HDOP at 24, VDOP at 28, DGPS latency at 32,
            // reference ID at 36, week number at 38, time offset at 42, message latency at 50,
            // geoid separation at 54, receiver type at 58 and status at 60, so the payload needs
            // 64 bytes. A count of 0 needs 44 bytes. Adding a ushort to 4 as an int cannot
            // overflow.
            var index = 4 + ChannelStatusByteCount;

            HDOP                         = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(index+0));
            VDOP                         = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(index+4));
            DgpsLatency                  = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(index+8));

            DgpsRefId                    = BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(index+12));
            // The week number is read as 4 bytes, so the time offset starts 18 bytes past the end
            // of the block.
            GpsUtcWeekNumber             = BinaryPrimitives.ReadUInt32LittleEndian(payloadSpan.Slice(index+14));

            GpsUtcTimeOffset             = Helpers.ReadDoubleLittleEndian(payloadSpan.Slice(index+18));

            GnssNavMessageLatency        = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(index+26));
            GeoidSeparation              = Helpers.ReadFloatLittleEndian(payloadSpan.Slice(index+30));

            // As with the solution status, a receiver type outside the enum is kept as its number.
            GnssReceiverType             = (GnssReceiverType)BinaryPrimitives.ReadUInt16LittleEndian(payloadSpan.Slice(index+34));
            GnssReceiverStatus           = BinaryPrimitives.ReadUInt32LittleEndian(payloadSpan.Slice(index+36));
        }

        #endregion

        #region Properties

        public DateTime MessageUtcTime { get; }

        internal byte NavigationSolutionStatusByte { get; }

        public NavigationSolutionStatus NavigationSolutionStatus { get; }

        public byte NumSvsTracked { get; }

        internal ushort ChannelStatusByteCount { get; }

        public float    HDOP                 { get; }
        public float    VDOP                 { get; }

        public float    DgpsLatency          { get; }

        public ushort    DgpsRefId            { get; }

        public uint     GpsUtcWeekNumber     { get; }

        public double   GpsUtcTimeOffset     { get; }

        public float    GnssNavMessageLatency { get; }
        public float    GeoidSeparation       { get; }

        public GnssReceiverType GnssReceiverType { get; }

        public uint GnssReceiverStatus { get; }

        // Note: Group-3 describes the GNSS Receiver that primarily provides data input to the PosMV Inertial Navigation
        // System (INS).  Other receivers may be in use, such as a receiver to support an RTK Moving Base.

        public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime)
        {
            // Only the message time reaches the sentence; none of the GNSS fields do.
            return new TimeDataSentence(systemTime)
            {
              MessageUtc = MessageUtcTime
            };
        }

        #endregion
        

        internal static readonly int GroupId   = 3;
    }
}
