using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class ErrorResponse : LMS1xxResponse
    {
        public static string CommandType = "sFA";

        /// <summary>
        /// Error answers have no command name, so only the type and one separator are skipped.
        /// </summary>
        public ErrorResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                // Only one byte is taken as the error code.
                ErrorCode = (ErrorCode) br.ReadByte();
            }
            

            return this;
        }

        public ErrorCode ErrorCode { get; private set; } 
    }
}
