/*
 * Reads the flag byte that follows the 16-byte "sEA LMDscandata " prefix of the reply.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SendDataPermantentResponse : LMS1xxResponse
    {
        public static string CommandType = "sEA";
        public static string Command = "LMDscandata";
        public bool Started { get; set; }

        public SendDataPermantentResponse()
        {
        }

        public SendDataPermantentResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // Any nonzero byte sets Started; disposing the reader then closes payloadStream.
                Started = reader.ReadBoolean();
            }
            return this;
        }
    }
}
