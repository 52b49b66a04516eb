/*
 * Builds the LMDscandata poll request; the prefix of its reply comes from ScanData's poll fields.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class PollLastScanData : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LMDscandata";

        public override byte[] FormatPayload()
        {
            // Capacity 15 is exactly "sRN LMDscandata" (3 + 1 + 11), so GetBuffer returns the
            // payload with no spare bytes.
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
            return GenerateResponseSequence(ScanData.CommandTypePoll, ScanData.Command);
        }
    }
}
