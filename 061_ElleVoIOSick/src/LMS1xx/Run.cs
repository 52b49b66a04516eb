/*
 * Builds the Run request and names the "sAN Run " prefix its reply is matched against.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class Run : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "Run";

        public override byte[] FormatPayload()
        {
            // "sMN Run" is 3 + 1 + 3 = 7 bytes, which fills the capacity, so GetBuffer returns
            // exactly the payload.
            using (var stream = new MemoryStream(7))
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
            return GenerateResponseSequence(RunResponse.CommandType, RunResponse.Command);
        }
    }
}
