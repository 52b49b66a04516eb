/*
 * Requests the device's status and clock and parses the reply. GetTimeAndStatusResponse skips the
 * header and reads a status code, a temperature byte and a two-byte field. It then rebuilds a
 * DateTime from ASCII digits and finally reads three LED flags, each preceded by a byte that is
 * discarded.
 */
using System;
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetTimeAndStatus : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "STlms";

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command);
                    return memStream.ToArray();
                }
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(GetTimeAndStatusResponse.CommandType,
                                            GetTimeAndStatusResponse.Command);
        }
    }


    class GetTimeAndStatusResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "STlms";

        public DeviceStatus Status { get; private set; }
        public byte TempRange { get; private set; }
        public UInt16 Unknown { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public bool Led1 { get; private set; }
        public bool Led2 { get; private set; }
        public bool Led3 { get; private set; }

        /// <summary>
        /// Subtracts 48, the code of '0', so the digit '7' (55) becomes 7. A separator such as ':'
        /// (58) would give 10.
        /// </summary>
        private static byte AsciiToInt(byte value)
        {
            // Convert the ASCII value used by the Sick to Int for C# date/time
            return (byte)(value - 48);
        }
        /// <summary>
        /// Seeks 3 + 1 + 5 + 1 = 10 bytes past "sRA", "STlms" and the byte after each.
        /// </summary>
        public GetTimeAndStatusResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                // The status is read as a two-byte value in device byte order and only then cast
                // to the enum.
                Status = (DeviceStatus)SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                TempRange = br.ReadByte();
                Unknown = SickUtilities.SickToHostByteOrder(br.ReadUInt16());

                // Two digits make each time part, so the bytes '1' and '4' give 1 * 10 + 4 = 14.
                var hour = AsciiToInt(br.ReadByte()) * 10 + AsciiToInt(br.ReadByte());
                br.ReadByte(); // colon
                var min = AsciiToInt(br.ReadByte()) * 10 + AsciiToInt(br.ReadByte());
                // This is the separator between minutes and seconds; its converted value is
                // discarded.
                AsciiToInt(br.ReadByte());
                var sec = AsciiToInt(br.ReadByte()) * 10 + AsciiToInt(br.ReadByte());

                var reserved1 = br.ReadUInt16();
                
                var day = AsciiToInt(br.ReadByte()) * 10 + AsciiToInt(br.ReadByte());
                br.ReadByte(); // separator
                var month = AsciiToInt(br.ReadByte()) * 10 + AsciiToInt(br.ReadByte());
                br.ReadByte(); // separator
                                
                // The four year digits are weighted 1000, 100, 10 and 1, after the day and the
                // month.
                var year = AsciiToInt(br.ReadByte()) * 1000 + 
                           AsciiToInt(br.ReadByte()) * 100 + 
                           AsciiToInt(br.ReadByte()) * 10 + 
                           AsciiToInt(br.ReadByte());
                // DateTime throws ArgumentOutOfRangeException when any part is out of range, such
                // as month 13 or hour 24, so a malformed reply fails here.
                TimeStamp = new DateTime(year, month, day, hour, min, sec);


                // Each LED flag follows one discarded byte, and ReadBoolean reports true for any
                // nonzero value.
                var reserved2 = br.ReadByte();
                Led1 = br.ReadBoolean();
                 var reserved3 = br.ReadByte();
                Led2 = br.ReadBoolean();
                 var reserved4 = br.ReadByte();
                Led3 = br.ReadBoolean();
            }
            return this;
        }
    }
}
