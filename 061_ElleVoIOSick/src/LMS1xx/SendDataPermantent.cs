/*
 * Builds the LMDscandata event request carrying the Start flag, and names the "sEA LMDscandata "
 * reply prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SendDataPermantent : LMS1xxRequest
    {
        public static string CommandType = "sEN";
        public static string Command = "LMDscandata";
        public bool Start { get; set; }

        public override byte[] FormatPayload()
        {
            // The 16 header bytes, including the trailing space, plus one byte for Start make 17,
            // which fills the capacity, so GetBuffer returns no spare bytes.
            using (var stream = new MemoryStream(17))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command);
                    // BinaryWriter writes a bool as one byte: 1 for true and 0 for false.
                    writer.Write(Start);
                }
                return stream.GetBuffer();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SendDataPermantentResponse.CommandType, SendDataPermantentResponse.Command);
        }
    }
}
