/*
 * Parses the mLMPsetscancfg reply. After the 19-byte "sAN mLMPsetscancfg " prefix come a status
 * byte and then the configuration, in the same layout GetScanConfigResponse reads.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetScanConfigResponse : LMS1xxResponse
    {
        public static string CommandType = "sAN";
        public static string Command = "mLMPsetscancfg";

        public ScanConfigStatusCode ScanConfigStatusCode { get; private set; }
        public ScanFreq ScanFreq { get; private set; }
        public ScanRes ScanRes { get; private set; }
        public int StartAngle { get; private set; }
        public int StopAngle { get; private set; }

        public SetScanConfigResponse()
        {
        }

        public SetScanConfigResponse FromStream(Stream payloadStream)
        {
            // The stream must be seekable and positioned at the command type.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (var reader = new BinaryReader(payloadStream))
            {
                // The status byte is cast straight to the enum, so unnamed values pass through.
                ScanConfigStatusCode = (ScanConfigStatusCode)reader.ReadByte();
                ScanFreq = (ScanFreq)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                // Two bytes are discarded here, at the spot where SetScanConfig writes 0 and 1.
                reader.ReadUInt16();
                ScanRes = (ScanRes)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                // Applying (int) to the converted uint restores negative angles.
                StartAngle = (int)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
                StopAngle = (int)SickUtilities.SickToHostByteOrder(reader.ReadUInt32());
            }
            return this;
        }
    }
}
