/*
 * Builds the LMPoutputRange write request from the header, two fixed bytes, and then the
 * resolution, start angle and stop angle as 32-bit values; its reply prefix is "sWA LMPoutputRange
 * ".
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetOutputRange : LMS1xxRequest
    {
        public static string CommandType = "sWN";
        public static string Command = "LMPoutputRange";

        public ScanRes ScanRes { get; set; }
        public int StartAngle { get; set; }
        public int StopAngle { get; set; }

        public override byte[] FormatPayload()
        {
            // The 19 header bytes, plus 2, plus 3 × 4 make 33, which fills the capacity exactly,
            // so GetBuffer returns the payload without spare bytes.
            using (var stream = new MemoryStream(33))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command);
                    writer.Write((byte)0);
                    writer.Write((byte)1);
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)ScanRes));
                    // A negative angle cast to uint keeps its two's-complement bits, which the
                    // (int) cast in the reply readers restores.
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)StartAngle));
                    writer.Write(SickUtilities.HostToSickByteOrder((uint)StopAngle));
                }
                return stream.GetBuffer();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetOutputRangeResponse.CommandType, SetOutputRangeResponse.Command);
        }
    }
}
