/*
 * Writes the mean filter setting. SetMeanFilter sends its command, an enable byte, the scan count
 * in device byte order and a reserved zero byte, which is the layout GetMeanFilterResponse reads
 * back. SetMeanFilterResponse only skips the acknowledgement header.
 */
using System;
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetMeanFilter : LMS1xxRequest
    {
        public static string CommandType = "sWN";
        public static string Command = "LFPmeanfilter";

        public bool IsEnabled { get; set; }
        public UInt16 NumberOfScans { get; set; }

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command, true);
                    bw.Write(IsEnabled);
                    // The count is converted to device byte order before writing, the inverse of
                    // the conversion used when reading it.
                    bw.Write(SickUtilities.HostToSickByteOrder(NumberOfScans));
                    bw.Write((byte) 0);     // Reserved
                    return memStream.ToArray();
                }
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetMeanFilterResponse.CommandType,
                                            SetMeanFilterResponse.Command);
        }
    }


    class SetMeanFilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sWA";
        public static string Command = "LFPmeanfilter";

        public SetMeanFilterResponse FromStream(Stream payloadStream)
        {
            // Skips 3 + 1 + 13 + 1 = 18 bytes past "sWA", "LFPmeanfilter" and the byte after each.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            return this;
        }
    }
}
