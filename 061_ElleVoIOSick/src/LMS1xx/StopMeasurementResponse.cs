/*
 * Reads the result byte that follows the 16-byte "sAN LMCstopmeas " prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class StopMeasurementResponse : LMS1xxResponse
    {
        public static string CommandType = "sAN";
        public static string Command = "LMCstopmeas";

        public bool Success { get; set; }

        public StopMeasurementResponse()
        {
        }

        public StopMeasurementResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // A 0 byte means success; any nonzero byte clears Success.
                Success = !reader.ReadBoolean();
            }
            return this;
        }
    }
}
