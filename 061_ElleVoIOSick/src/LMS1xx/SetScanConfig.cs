/*
 * Builds the mLMPsetscancfg request from the header, the frequency, two fixed bytes, the
 * resolution, and the start and stop angles. GetScanConfigResponse and SetScanConfigResponse read
 * the values back in the same order.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetScanConfig : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "mLMPsetscancfg";
        public ScanFreq ScanFreq { get; set; }
        public ScanRes ScanRes { get; set; }
        public int StartAngle { get; set; }
        public int StopAngle { get; set; }

        public override byte[] FormatPayload()
        {
            // 19 + 4 + 2 + 12 = 37 bytes are written, exactly the capacity, so GetBuffer returns
            // no spare bytes; adding a field means raising the capacity.
            using (var stream = new MemoryStream(37))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command);
                    // Each 32-bit value goes through HostToSickByteOrder, and the angles are cast
                    // to uint, which keeps the bits of negative values.
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)ScanFreq));
                    writer.Write((byte)0);
                    writer.Write((byte)1);
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)ScanRes));
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)StartAngle));
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)StopAngle));
                }
                return stream.GetBuffer();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetScanConfigResponse.CommandType, SetScanConfigResponse.Command);
        }
    }
}
