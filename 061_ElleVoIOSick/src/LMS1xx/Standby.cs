/*
 * Builds the LMCstandby request with no trailing space and names the "sAN LMCstandby " reply
 * prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class Standby : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "LMCstandby";

        public override byte[] FormatPayload()
        {
            // ToArray returns the 14 written bytes (3 + 1 + 10), and it still works after the
            // writer has closed the stream.
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command, false);
                }
                return stream.ToArray();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(StandbyResponse.CommandType, StandbyResponse.Command);
        }
    }
}
