/*
 * Builds the read request for LMPoutputRange as a bare "sRN LMPoutputRange" payload with no
 * trailing space, and names the "sRA LMPoutputRange " prefix its reply is matched against.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetOutputRange : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LMPoutputRange";

        public override byte[] FormatPayload()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command, false);
                }
                // ToArray returns the 18 written bytes (3 + 1 + 14), and it still works after
                // disposing the writer has closed the stream.
                return stream.ToArray();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(GetOutputRangeResponse.CommandType, GetOutputRangeResponse.Command);
        }
    }
}
