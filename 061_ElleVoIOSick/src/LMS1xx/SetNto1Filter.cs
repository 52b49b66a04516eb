/*
 * Writes the N-to-1 filter setting. SetNto1Filter sends its write command followed by one enable
 * byte and names the acknowledgement it expects, and SetNto1FilterResponse only moves past that
 * acknowledgement's header.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetNto1Filter : LMS1xxRequest
    {
        public static string CommandType = "sWN";
        public static string Command = "LFPnto1filter";

        public bool IsEnabled { get; set; }

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command, true);
                    // The flag is written as a single byte, 1 for true and 0 for false.
                    bw.Write(IsEnabled);
                    return memStream.ToArray();
                }
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetNto1FilterResponse.CommandType,
                                            SetNto1FilterResponse.Command);
        }
    }


    class SetNto1FilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sWA";
        public static string Command = "LFPnto1filter";

        public SetNto1FilterResponse FromStream(Stream payloadStream)
        {
            // Skips 3 + 1 + 13 + 1 = 18 bytes; nothing after the header is read.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            return this;
        }
    }
}
