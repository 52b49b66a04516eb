/*
 * Builds the LMCstopmeas request and names the "sAN LMCstopmeas " prefix its reply is matched
 * against.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class StopMeasurement : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "LMCstopmeas";

        public override byte[] FormatPayload()
        {
            // "sMN LMCstopmeas" is 3 + 1 + 11 = 15 bytes, which fills the capacity, so GetBuffer
            // returns no spare bytes.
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
            return GenerateResponseSequence(StopMeasurementResponse.CommandType, StopMeasurementResponse.Command);
        }
    }
}
