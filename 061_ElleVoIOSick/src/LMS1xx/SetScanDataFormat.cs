/*
 * Builds the LMDscandatacfg write request, laying out the channels, remission settings, encoder,
 * four output flags and the rate one field at a time. GetScanDataFormatResponse reads the fields
 * back in the same order.
 */
using System;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetScanDataFormat : LMS1xxRequest
    {
        public static string CommandType = "sWN";
        public static string Command = "LMDscandatacfg";

        public OutputChannels OutputChannels { get; set; }
        public bool OutputRemission { get; set; }
        public RemisionResolution RemisionResolution { get; set; }
        public Encoder Encoder { get; set; }
        public bool OutputPosition { get; set; }
        public bool OutputDeviceName { get; set; }
        public bool OutputComment { get; set; }
        public bool OutputTime { get; set; }
        public UInt16 OutputRate { get; set; }

        public override byte[] FormatPayload()
        {
            // The 19 header bytes, eleven single bytes and the two-byte rate make 32, which fills
            // the capacity, so GetBuffer returns no spare bytes.
            using (var stream = new MemoryStream(32))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command);
                    // Enums are truncated to a single byte, so their values must fit in 0 to 255.
                    writer.Write((byte)OutputChannels);
                    // Fixed zero bytes sit after the channels, after the resolution and after the
                    // encoder, and the reply reader skips each of them.
                    writer.Write((byte)0);
                    writer.Write(OutputRemission);
                    writer.Write((byte)RemisionResolution);
                    writer.Write((byte)0);
                    writer.Write((byte)Encoder);
                    writer.Write((byte)0);
                    // Each bool becomes one byte, 1 or 0.
                    writer.Write(OutputPosition);
                    writer.Write(OutputDeviceName);
                    writer.Write(OutputComment);
                    writer.Write(OutputTime);
                    // Only the rate is converted with HostToSickByteOrder; the single bytes need
                    // no conversion.
                    writer.Write(SickUtilities.HostToSickByteOrder(OutputRate));
                }
                return stream.GetBuffer();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetScanDataFormatResponse.CommandType, SetScanDataFormatResponse.Command);
        }
    }
}
