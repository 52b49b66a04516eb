/*
 * Reads the N-to-1 filter setting. GetNto1Filter sends its read command and names the expected
 * reply, and GetNto1FilterResponse skips the reply header and reads a single enable flag.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetNto1Filter : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LFPnto1filter";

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
            return GenerateResponseSequence(GetNto1FilterResponse.CommandType,
                                            GetNto1FilterResponse.Command);
        }
    }

    class GetNto1FilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LFPnto1filter";

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Seeks 3 + 1 + 13 + 1 = 18 bytes past "sRA", "LFPnto1filter" and the byte after each.
        /// </summary>
        public GetNto1FilterResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                // This flag is the only payload that is read. ReadBoolean returns true for any
                // nonzero byte and false only for 0.
                IsEnabled = br.ReadBoolean();
            }
            return this;
        }
    }
}
