/*
 * Consumes only the 19-byte "sWA LMPoutputRange " prefix; this reply carries no fields.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetOutputRangeResponse : LMS1xxResponse
    {
        public static string CommandType = "sWA";
        public static string Command = "LMPoutputRange";

        public SetOutputRangeResponse()
        {
        }

        public SetOutputRangeResponse FromStream(Stream payloadStream)
        {
            // No reader is created, so payloadStream stays open and is left positioned after the
            // prefix.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            return this;
        }
    }
}
