/*
 * Sends the "MSPreFilt" read request and recognises its reply. GetHardwareGating formats the
 * command and names the expected reply, while GetHardwareGatingResponse parses no fields and only
 * moves the stream past the reply header.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetHardwareGating : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "MSPreFilt";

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
            return GenerateResponseSequence(GetHardwareGatingResponse.CommandType,
                                            GetHardwareGatingResponse.Command);
        }
    }

    class GetHardwareGatingResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "MSPreFilt";

        /// <summary>
        /// Seeks 3 + 1 + 9 + 1 = 14 bytes. Nothing is read after that, so the caller gets back a
        /// response object that holds no data from the payload.
        /// </summary>
        public GetHardwareGatingResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {

            }
            return this;
        }
    }
}
