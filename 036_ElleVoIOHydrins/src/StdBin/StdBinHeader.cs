/*
 * Recognises and parses the fixed leading header of StdBin binary telegrams, which begin with the
 * bytes 0x49 0x58 followed by a version byte. IsCrcValid checks a whole message by summing its
 * bytes against the trailing four-byte value. IsV2 and IsV3 look only at the version byte, so a
 * caller can choose which header class to build. Each header constructor reads from a big-endian
 * reader at the message start, throws ArgumentException on a wrong marker or version, and leaves
 * the reader just after the header fields.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin
{
    internal class StdBinHeader
    {
        ///<summary>
        /// Returns true if calculated crc equals given crc, else false.
        /// Crc is calculated as sum of data[offset] to data[offset+count-5], crc is then the last four bytes.
        ///</summary>
        public static bool IsCrcValid(byte[] data, int offset, int count)
        {

            // Count is the length of the message from offset, as callers pass it. The last four
            // bytes are the checksum itself and are not summed.
            int chars = count - CrcLength;

            // The sum is a uint, so in the default unchecked context it wraps modulo 2^32 instead
            // of throwing; for example, leading bytes 0x49, 0x58, 0x02 add up to 0xA3.
            uint crc = 0;
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                // Reads the summed bytes one at a time through the same reader, so afterwards it
                // sits exactly on the stored checksum.
                for (int i = 0; i < chars; i++)
                {
                    crc += br.ReadByte();
                }

                // The stored checksum is read big-endian, so the bytes 00 00 00 A3 give 163.
                var givenCrc = br.ReadUInt32();

                return (crc == givenCrc);
            }
        }

        internal const byte Hdr1 = 0x49; // 'I'
        internal const byte Hdr2 = 0x58; // 'X'
        /// <summary>
        /// Width of the trailing checksum, which IsCrcValid excludes from the sum.
        /// </summary>
        internal const short CrcLength = 4;
    }

    internal class StdBinV2OutputHeader : StdBinHeader
    {
        private const byte Version = 0x02;
        /// <summary>
        /// Bytes the constructor consumes: 3 for marker and version, 4 + 4 for flags, 2 for size
        /// and 4 + 4 for time and counter, 21 in all.
        /// </summary>
        private const short HeaderLength = 21;
        /// <summary>
        /// The header plus the four checksum bytes: 21 + 4 = 25.
        /// </summary>
        private const short MinMessageLength = 25;

        public static bool IsV2(byte[] data, int offset, int count)
        {
            // Below the minimum sentence size it cannot be a v2 message
            if (data == null || (count < MinMessageLength))
                return false;

            // Only the version byte at offset + 2 is tested here; the constructor checks the two
            // marker bytes.
            return (data[offset + 2] == Version);
        }

        public StdBinV2OutputHeader(BigEndianReader br)
        {
            byte hdr1 = br.ReadByte();
            byte hdr2 = br.ReadByte();
            byte version = br.ReadByte();
            // On any mismatch it throws after the reader has already moved three bytes.
            if ((hdr1 != Hdr1) || (hdr2 != Hdr2) || (version != Version))
            {
                throw new System.ArgumentException("Invalid version");
            }

            // The raw 32-bit words are cast straight to the flag enums, with no check for
            // undefined bits.
            NavigationDataBlockFlags = (NavigationDataBlockFlags)br.ReadUInt32();
            ExternalSensorDataBlockFlags = (SensorDataBlockFlags)br.ReadUInt32();

            TelegramSize = br.ReadUInt16();
            NavigationDataValidityTime = br.ReadUInt32();
            Counter = br.ReadUInt32();
        }

        public NavigationDataBlockFlags NavigationDataBlockFlags { get; private set; }
        public SensorDataBlockFlags ExternalSensorDataBlockFlags { get; private set; }
        public ushort TelegramSize { get; private set; }
        public uint NavigationDataValidityTime { get; private set; }
        public uint Counter { get; private set; }
    }
    /// <summary>
    /// Same layout as version 2, with one more 32-bit extended-flags word after the navigation
    /// flags, giving a 25-byte header.
    /// </summary>
    internal class StdBinV3OutputHeader : StdBinHeader
    {
        private const byte Version = 0x03;
        private const short HeaderLength = 25;
        /// <summary>
        /// 25 header bytes + 4 checksum bytes = 29.
        /// </summary>
        private const short MinMessageLength = 29;

        public static bool IsV3(byte[] data, int offset, int count)
        {
            // Below the minimum sentence size it cannot be a v3 message
            if (data == null || (count < MinMessageLength))
                return false;

            // As with IsV2, only the version byte is compared, at offset + 2.
            return (data[offset + 2] == Version);
        }

        public StdBinV3OutputHeader(BigEndianReader br)
        {
            byte hdr1 = br.ReadByte();
            byte hdr2 = br.ReadByte();
            byte version = br.ReadByte();
            if ((hdr1 != Hdr1) || (hdr2 != Hdr2) || (version != Version))
            {
                throw new System.ArgumentException("Invalid version");
            }

            NavigationDataBlockFlags = (NavigationDataBlockFlags) br.ReadUInt32();
            // This extra word is what separates the v3 layout from v2, so every later field sits
            // four bytes further on.
            ExtendedNavigationDataBlockFlags = (ExtendedNavigationDataBlockFlags) br.ReadUInt32();
            ExternalSensorDataBlockFlags = (SensorDataBlockFlags) br.ReadUInt32();

            TelegramSize = br.ReadUInt16();
            NavigationDataValidityTime = br.ReadUInt32();
            Counter = br.ReadUInt32();
        }

        public NavigationDataBlockFlags NavigationDataBlockFlags { get; private set; }
        public ExtendedNavigationDataBlockFlags ExtendedNavigationDataBlockFlags { get; private set; }
        public SensorDataBlockFlags ExternalSensorDataBlockFlags { get; private set; }
        public ushort TelegramSize { get; private set; }
        public uint NavigationDataValidityTime { get; private set; }
        public uint Counter { get; private set; }
    }
}
