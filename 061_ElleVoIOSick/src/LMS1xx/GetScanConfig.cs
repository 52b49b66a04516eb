/*
 * Builds the read request for LMPscancfg and names the "sRA LMPscancfg " prefix its reply is
 * matched against.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetScanConfig : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LMPscancfg";

        public override byte[] FormatPayload()
        {
            // Capacity 14 equals the bytes written ("sRN LMPscancfg" is 3 + 1 + 10), so GetBuffer
            // returns exactly the payload. A longer command would grow the buffer and bring unused
            // bytes along.
            using (var stream = new MemoryStream(14))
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
            return GenerateResponseSequence(GetScanConfigResponse.CommandType, GetScanConfigResponse.Command);
        }
    }
}
