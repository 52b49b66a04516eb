/*
 * Consumes only the 19-byte "sWA LMDscandatacfg " prefix of the reply.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetScanDataFormatResponse : LMS1xxResponse
    {
        public static string CommandType = "sWA";
        public static string Command = "LMDscandatacfg";

        public SetScanDataFormatResponse()
        {
        }

        public SetScanDataFormatResponse FromStream(Stream payloadStream)
        {
            // Without a reader the stream is left open and positioned past the prefix.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            return this;
        }
    }
}
