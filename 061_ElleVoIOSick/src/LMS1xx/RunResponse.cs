/*
 * Reads the single flag byte that follows the 8-byte "sAN Run " prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class RunResponse : LMS1xxResponse
    {
        public static string CommandType = "sAN";
        public static string Command = "Run";
        public bool Success { get; set; }

        public RunResponse()
        {
        }

        public RunResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // Here any nonzero byte counts as success, whereas the measurement and standby
                // replies invert the byte.
                Success = reader.ReadBoolean();
            }
            return this;
        }
    }
}
