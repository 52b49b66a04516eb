using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.PosMv.Models
{
    /// <summary>
    /// A view over the time/distance block; as a ref struct it cannot outlive the span it wraps or
    /// be stored on the heap.
    /// </summary>
    public ref struct PosMVTime
    {
        private ReadOnlySpan<byte> _data;

        public PosMVTime(ReadOnlySpan<byte> data)
        {
            _data = data;
        }

        /// <summary>
        /// Time1 is the little-endian double at offset 0 of the block.
        /// </summary>
        public double Time1 => Helpers.ReadDoubleLittleEndian(_data);

        public DateTime UtcTime
        {
            get
            {
                // The UTC branches are tested before the GPS branches, so a UTC stamp in either
                // slot wins over a GPS stamp in the other.
                if (TimeType1 == TimeType.UTC)
                {
                    // For UTC time assume that once the first GRP1 message with UTC time
                    // we see sets the offset between UTC and PosMV time. If that offset
                    // is every changed due to PPS signal jitter or whatever we will still
                    // use the original.
                    if (Helpers.PosMvOffset.HasValue)
                    {
                        // Once an offset is set, UTC is that fixed base plus Time1 seconds, e.g.
                        // base 12:00:00 and Time1 30.5 give 12:00:30.5.
                        return Helpers.PosMvOffset.Value.Add(TimeSpan.FromSeconds(Time1));
                    }
                    else
                    {
                        // Without a stored offset, Time1 is read as UTC seconds of the week.
                        return TimeController.UtcDateTimeFromUtcTimeOfWeek(Time1);
                    }
                }
                else if (TimeType2 == TimeType.UTC)
                {
                    return TimeController.UtcDateTimeFromUtcTimeOfWeek(Time2);
                }
                else if (TimeType1 == TimeType.GPS)
                    return Time1.FromGpsTime();
                else if (TimeType2 == TimeType.GPS)
                    return Time2.FromGpsTime();
                else
                    return Time1.UnixTimestampToDateTime();
            }
        }
        // the rest of these are (for now) only exposed here for completeness
        public double Time2 => Helpers.ReadDoubleLittleEndian(_data.Slice(8));
        public double Distance => Helpers.ReadDoubleLittleEndian(_data.Slice(16));

        /// <summary>
        /// Byte 24 packs both time types: low nibble is Time1's type, high nibble is Time2's, e.g.
        /// 0x21 gives type 1 and type 2.
        /// </summary>
        private byte TimeTypeByte => _data[24];
        public TimeType TimeType1 => (TimeType)(TimeTypeByte & 0x0F);
        public TimeType TimeType2 => (TimeType)((TimeTypeByte >> 4) & 0x0F);

        private byte DistanceTypeByte => _data[25];
        public DistanceType DistanceType => (DistanceType)DistanceTypeByte;
    }

    public readonly ref partial struct Packet
    {
        /// <summary>
        /// Header 34 and footer 4 are byte counts; the time/distance block is 26 bytes starting at
        /// offset 8.
        /// </summary>
        private const ushort SizeOfHeader = 34; //bytes
        private const ushort SizeOfFooter = 4; //bytes
        private const ushort SizeOfTimeDistance = 26; //bytes

        private readonly ReadOnlySpan<byte> _data;
        public Packet(ReadOnlySpan<byte> packetData)
        {
            _data = packetData;
            // The time block is read from offset 8, after the 4-byte start marker, 2-byte group id
            // and 2-byte byte count.
            Time = new PosMVTime(_data.Slice(8));
        }

        public ReadOnlySpan<byte> GetRawData() => _data;

        /// <summary>
        /// PayloadLength subtracts the 26-byte time block and 4-byte footer from ByteCount, e.g. 80
        /// - 26 - 4 = 50.
        /// </summary>
        public ushort PayloadLength => (ushort) (ByteCount - SizeOfTimeDistance - SizeOfFooter); 
        public PosMVTime Time { get; }
        public DateTime MessageUtcTime => Time.UtcTime;

        //
        //   Checksum of the complete packet except checksum value.
        //   The checksum is obtained using the following algorithm.
        //   Sum the packet as signed 16 bit(WORD) pieces.
        //   If the packet is not even in number of bytes then append a NULL byte to the end to make it
        //   have an even number of bytes.
        //   Do not include the transport protocol header and its length information in the checksum
        //   calculation.
        // 
        private static short Sum(ReadOnlySpan<byte> data)
        {
            // The short sum wraps on overflow in unchecked context, which the zero test relies on.
            short sum = 0;
            for (int i = 0; i < data.Length; i+=2)
            {
                if (i + 1 < data.Length)
                    sum += BinaryPrimitives.ReadInt16LittleEndian(data.Slice(i));
                else
                    sum += data[i];
            }

            return sum;
        }

        /// <summary>
        /// A packet is valid only when the word sum, including the stored checksum, comes to zero.
        /// </summary>
        public bool IsValidChecksum() => Sum(_data) == 0;

        public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime) => new TimeDataSentence(systemTime)
        {
            MessageUtc = MessageUtcTime,
        };
    }

    public enum AlignmentStatus
    {
        FullNavigation = 0,
        FineAlignmentActive = 1,
        GC_CHI2 = 2,
        PC_CHI2 = 3,
        GC_CHI1 = 4,
        PC_CHI1 = 5,
        CorseLevellingActive = 6,
        InitialSolutionAssigned = 7,
        NoValidSolution = 8,
    }

    public enum DistanceType
    {
        NotApplicable = 0,
        Pos = 1,
        DMI = 2,
    }

    /// <summary>
    /// Tag and Navigation Solution status 
    /// </summary>
    [Flags]
    public enum ExtendedStatus : uint
    {
        None = 0x00000000,                          // No Extended Status Notification Reported
        PrimaryGPSInMarinestarHPMode = 0x00000001,  // GPS Receiver1s Marinestar Mode is HP
        PrimaryGPSInMarinestarXPMode = 0x00000002,  // GPS Receiver1s Marinestar Mode is XP
        PrimaryGPSInMarinestarVBSMode = 0x00000004, // GPS Receiver1s Marinestar VBS
        PrimaryGPSInPPPMode = 0x00000008,           // GPS Receiver1s PPP Mode
        AuxGPSInMarinestarHPMode = 0x00000010,      // GPS2 Marinestar Mode is HP
        AuxGPSInMarinestarXPMode = 0x00000020,      // GPS2 Marinestar Mode is XP
        AuxGPSInMarinestarVBSMode = 0x00000040,     // GPS2 Marinestar is in VBS
        AuxGPSInPPPMode = 0x00000080,               // GPS2s PPP Mode
        Reserved8 = 0x00000100,                     // Set to 0
        Reserved9 = 0x00000200,                     // Set to 0
        Reserved10 = 0x00000400,                    // Set to 0
        Reserved11 = 0x00000800,                    // Set to 0
        PrimaryGPSInMarinestarG2Mode = 0x00001000,  // Primary Marinestar Mode is G2
        PrimaryGNSSInTrimbleRTXMode = 0x00002000,   // Primary GNSS Receiver Trimble RTX
        PrimaryGPSInMarinestarHPXPMode = 0x00004000, // Primary Marinestar Mode is HP/XP
        PrimaryGPSInMarinestarHPG2Mode = 0x00008000, // Primary Marinestar Mode is HP/G2
        Reserved16 = 0x00010000,                    // Set to 0
        Reserved17 = 0x00020000,                    // Set to 0
        Reserved18 = 0x00040000,                    // Set to 0
        Reserved19 = 0x00080000,                    // Set to 0
        Reserved20 = 0x00100000,                    // Set to 0
        Reserved21 = 0x00200000,                    // Set to 0
        Reserved22 = 0x00400000,                    // Set to 0
        Reserved23 = 0x00800000,                    // Set to 0
        Reserved24 = 0x01000000,                    // Set to 0
        Reserved25 = 0x02000000,                    // Set to 0
        Reserved26 = 0x04000000,                    // Set to 0
        Reserved27 = 0x08000000,                    // Set to 0
        Reserved28 = 0x10000000,                    // Set to 0
        Reserved29 = 0x20000000,                    // Set to 0
        PrimaryGNSSInMarinestarG4Mode = 0x40000000, // Primary GNSS Receiver Marinestar G4 Mode
        Reserved31 = 0x80000000,                    // Set to 0
    }

    public enum EngineMode : byte
    {
        None = 0x00,
        HP = 0x01,
        XP = 0x02,
        G2 = 0x03,
        HPG2 = 0x04,
        HPXP = 0x05,
        Reserved = 0x06,
        G4 = 0x07,
        G2Plus = 0x08,
        G4Plus = 0x09,
    }
}
