/*
 * Reads the one status byte that follows the 13-byte "sRA LCMstate " prefix of a scan state reply.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetScanStateResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LCMstate";

        public ScanStateStatusCode ScanStateStatusCode { get; private set; }

        public GetScanStateResponse()
        {
        }

        public GetScanStateResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // The byte is cast straight to the enum, so a value with no named member passes
                // through unchanged.
                ScanStateStatusCode = (ScanStateStatusCode)reader.ReadByte();
            }
            return this;
        }
    }
}
