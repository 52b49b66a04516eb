/*
 * Parses the reply to the output-range read. It skips the echoed prefix, then reads the
 * resolution, start angle and stop angle as 32-bit values, each converted with
 * SickUtilities.SickToHostByteOrder.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetOutputRangeResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LMPoutputRange";

        public ScanRes ScanRes { get; set; }
        public int StartAngle { get; set; }
        public int StopAngle { get; set; }

        public GetOutputRangeResponse FromStream(Stream payloadStream)
        {
            // Skips "sRA LMPoutputRange ", which is 3 + 1 + 14 + 1 = 19 bytes from the current
            // position, so the stream must be seekable and sit at the start of the command type.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            // Disposing the reader also closes payloadStream, so the caller cannot read from it
            // afterwards.
            using (var reader = new BinaryReader(payloadStream))
            {
                // Two bytes are discarded here, at the same offset where SetOutputRange writes its
                // fixed 0 and 1 bytes.
                reader.ReadUInt16();
                ScanRes = (ScanRes)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                // Casting the converted uint to int keeps the bits, so a negative angle comes back
                // negative.
                StartAngle = (int)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                StopAngle = (int)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
            }
            return this;
        }
    }
}
