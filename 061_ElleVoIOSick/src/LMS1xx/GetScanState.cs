/*
 * Builds the LCMstate read request and names the "sRA LCMstate " prefix of its reply.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetScanState : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LCMstate";

        public override byte[] FormatPayload()
        {
            // Capacity 12 exactly matches "sRN LCMstate" (3 + 1 + 8), so GetBuffer hands back the
            // payload with no spare bytes.
            using (var stream = new MemoryStream(12))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command, false);
                }
                return stream.GetBuffer();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(GetScanStateResponse.CommandType, GetScanStateResponse.Command);
        }
    }
}
