/*
 * Builds the read request for LMDscandatacfg and names the "sRA LMDscandatacfg " reply prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetScanDataFormat : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "LMDscandatacfg";

        public override byte[] FormatPayload()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // hasPayload is left at its default of true, so a trailing space follows the
                    // command and the payload is 19 bytes, unlike the other read requests.
                    WriteCommand(writer, CommandType, Command);
                }
                return stream.ToArray();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(GetScanDataFormatResponse.CommandType, GetScanDataFormatResponse.Command);
        }
    }
}
