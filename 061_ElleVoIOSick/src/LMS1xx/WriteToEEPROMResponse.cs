/*
 * Reads the result byte that follows the 16-byte "sAN mEEwriteall " prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class WriteToEEPROMResponse : LMS1xxResponse
    {
        public static string CommandType = "sAN";
        public static string Command = "mEEwriteall";
        public bool Success { get; set; }

        public WriteToEEPROMResponse()
        {
        }

        public WriteToEEPROMResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // Unlike the measurement replies, a nonzero byte means success here; disposing the
                // reader then closes payloadStream.
                Success = reader.ReadBoolean();
            }
            return this;
        }
    }
}
