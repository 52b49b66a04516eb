/*
 * Writes the fog filter setting. SetFogFilter writes its command with the extra true argument,
 * then the enable flag, and names the acknowledgement it expects. SetFogFilterResponse only skips
 * that acknowledgement's header.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetFogFilter : LMS1xxRequest
    {
        public static string CommandType = "sWN";
        public static string Command = "MSsuppmode";

        public bool IsEnabled { get; set; }

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command, true);
                    // BinaryWriter writes a bool as one byte, 1 for true and 0 for false.
                    bw.Write(IsEnabled);
                    return memStream.ToArray();
                }
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetFogFilterResponse.CommandType,
                                            SetFogFilterResponse.Command);
        }
    }


    class SetFogFilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sWA";
        public static string Command = "MSsuppmode";

        public SetFogFilterResponse FromStream(Stream payloadStream)
        {
            // Skips 3 + 1 + 10 + 1 = 15 bytes; the acknowledgement carries no fields that this
            // code reads.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            return this;
        }
    }
}
