/*
 * Parses the scan configuration reply. After the 15-byte "sRA LMPscancfg " prefix it reads the
 * frequency, two ignored bytes, the resolution, and the start and stop angles, in the same order
 * SetScanConfig writes them.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetScanConfigResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LMPscancfg";

        public ScanFreq ScanFreq { get; private set; }
        public ScanRes ScanRes { get; private set; }
        public int StartAngle { get; private set; }
        public int StopAngle { get; private set; }

        public GetScanConfigResponse()
        {
        }

        public GetScanConfigResponse FromStream(Stream payloadStream)
        {
            // The stream must be seekable and positioned at the command type; 3 + 1 + 10 + 1 = 15
            // bytes are skipped.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            // From here the reader owns payloadStream and closes it on dispose.
            using (var reader = new BinaryReader(payloadStream))
            {
                ScanFreq = (ScanFreq)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                reader.ReadUInt16();
                ScanRes = (ScanRes)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                StartAngle = (int)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                // The angles pass through an int cast of the converted uint, so negative values
                // survive.
                StopAngle = (int)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
            }
            return this;
        }
    }
}
