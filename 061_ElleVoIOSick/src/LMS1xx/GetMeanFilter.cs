/*
 * Reads the mean filter setting. GetMeanFilter sends its read command and names the reply it
 * expects. GetMeanFilterResponse skips that reply's header and then reads, in order, an enable
 * flag, a scan count and one more byte.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetMeanFilter : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LFPmeanfilter";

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
            return GenerateResponseSequence(GetMeanFilterResponse.CommandType,
                                            GetMeanFilterResponse.Command);
        }
    }

    class GetMeanFilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LFPmeanfilter";

        public bool IsEnabled { get; set; }
        public ushort NumberOfScans { get; private set; }
        public byte Unknown { get; set; }

        /// <summary>
        /// Seeks 3 + 1 + 13 + 1 = 18 bytes past "sRA", "LFPmeanfilter" and the byte after each.
        /// </summary>
        public GetMeanFilterResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                IsEnabled = br.ReadBoolean();
                // The count arrives in device byte order and is converted here. SetMeanFilter
                // writes the same field back with the opposite conversion.
                NumberOfScans = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                // This trailing byte is kept as read; SetMeanFilter writes 0 in the same position.
                Unknown =  br.ReadByte();  
            }
            return this;
        }
    }
}
