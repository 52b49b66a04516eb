/*
 * Builds the LMCstartmeas request and names the "sAN LMCstartmeas " prefix its reply is matched
 * against.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class StartMeasurement : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "LMCstartmeas";

        public override byte[] FormatPayload()
        {
            // ToArray returns only the written bytes, with no zero padding after the command.
            using (var stream = new MemoryStream(16))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // With hasPayload false there is no trailing space, so the payload is the 16
                    // bytes "sMN LMCstartmeas", matching the capacity.
                    WriteCommand(writer, CommandType, Command, false);
                }
                return stream.ToArray();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(StartMeasurementResponse.CommandType, StartMeasurementResponse.Command);
        }
    }
}
