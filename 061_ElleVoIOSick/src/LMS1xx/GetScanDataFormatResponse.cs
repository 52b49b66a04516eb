/*
 * Parses the scan data format reply byte by byte after the 19-byte "sRA LMDscandatacfg " prefix.
 * It follows the order in which SetScanDataFormat writes its fields, including the three single
 * bytes it skips, and ends with the two-byte rate.
 */
using System;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetScanDataFormatResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LMDscandatacfg";

        public OutputChannels OutputChannels { get; set; }
        public bool OutputRemission { get; set; }
        public RemisionResolution RemisionResolution { get; set; }
        public Encoder Encoder { get; set; }
        public bool OutputPosition { get; set; }
        public bool OutputDeviceName { get; set; }
        public bool OutputComment { get; set; }
        public bool OutputTime { get; set; }
        public UInt16 OutputRate { get; set; }

        public GetScanDataFormatResponse FromStream(Stream payloadStream)
        {
            // Skips 3 + 1 + 14 + 1 = 19 bytes from the current position, which must be the start
            // of the command type.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // An enum cast from a byte never fails, so an unknown value from the device lands
                // in the property as an unnamed enum value.
                OutputChannels = (OutputChannels)reader.ReadByte();
                // Each discarded byte lines up with a 0 that SetScanDataFormat writes at the same
                // offset.
                reader.ReadByte();
                // ReadBoolean treats any nonzero byte as true.
                OutputRemission = reader.ReadBoolean();
                RemisionResolution = (RemisionResolution)reader.ReadByte();
                reader.ReadByte();
                Encoder = (Encoder)reader.ReadByte();
                reader.ReadByte();
                OutputPosition = reader.ReadBoolean();
                OutputDeviceName = reader.ReadBoolean();
                OutputComment = reader.ReadBoolean();
                OutputTime = reader.ReadBoolean();
                // The rate occupies the last two bytes, so 13 bytes in total are read after the
                // prefix.
                OutputRate = SickUtilities.SickToHostByteOrder(reader.ReadUInt16());
            }
            return this;
        }
    }
}
