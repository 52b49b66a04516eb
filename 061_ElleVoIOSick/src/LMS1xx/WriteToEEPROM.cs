/*
 * Builds the mEEwriteall request and names the "sAN mEEwriteall " prefix of its reply.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class WriteToEEPROM : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "mEEwriteall";

        public override byte[] FormatPayload()
        {
            // Capacity 15 exactly matches "sMN mEEwriteall" (3 + 1 + 11), so GetBuffer returns
            // just the payload.
            using (var stream = new MemoryStream(15))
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
            return GenerateResponseSequence(WriteToEEPROMResponse.CommandType, WriteToEEPROMResponse.Command);
        }
    }
}
