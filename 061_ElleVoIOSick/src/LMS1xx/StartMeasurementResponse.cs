/*
 * Reads the result byte that follows the 17-byte "sAN LMCstartmeas " prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class StartMeasurementResponse : LMS1xxResponse
    {
        public static string CommandType = "sAN";
        public static string Command = "LMCstartmeas";

        public bool Success { get; set; }

        public StartMeasurementResponse()
        {
        }

        public StartMeasurementResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // Inverted as in StandbyResponse: a 0 byte sets Success, and any other byte clears
                // it.
                Success = !reader.ReadBoolean();
            }
            return this;
        }
    }
}
