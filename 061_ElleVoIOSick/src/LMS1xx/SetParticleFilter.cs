/*
 * Writes the particle filter setting. SetParticleFilter sends its command, an enable byte and a
 * two-byte threshold in device byte order, matching what GetParticleFilterResponse reads.
 * SetParticleFilterResponse only skips the acknowledgement header.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetParticleFilter : LMS1xxRequest
    {
        public static string CommandType = "sWN";
        public static string Command = "LFPparticle";

        /// <summary>
        /// The threshold is fixed at 500 here and its setter is private, so only IsEnabled can vary
        /// between requests.
        /// </summary>
        public SetParticleFilter()
        {
            Threshold = 500;
        }

        public bool IsEnabled { get; set; }
        public ushort Threshold { get; private set; }

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command, true);
                    bw.Write(IsEnabled);
                    bw.Write(SickUtilities.HostToSickByteOrder(Threshold));
                    return memStream.ToArray();
                }
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetParticleFilterResponse.CommandType,
                                            SetParticleFilterResponse.Command);
        }
    }


    class SetParticleFilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sWA";
        public static string Command = "LFPparticle";

        public SetParticleFilterResponse FromStream(Stream payloadStream)
        {
            // Skips 3 + 1 + 11 + 1 = 16 bytes past "sWA", "LFPparticle" and the byte after each.
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            return this;
        }
    }
}
