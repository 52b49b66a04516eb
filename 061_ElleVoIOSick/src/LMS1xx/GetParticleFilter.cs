/*
 * Reads the particle filter setting. GetParticleFilter sends its read command and names the reply
 * it expects. GetParticleFilterResponse skips the reply header and then reads an enable flag
 * followed by a two-byte threshold.
 */
using System.Linq;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetParticleFilter : LMS1xxRequest
    {
       public static string CommandType = "sRN";
        public static string Command = "LFPparticle";

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream())
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command);
                    return memStream.ToArray();
                }
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(GetParticleFilterResponse.CommandType,
                                            GetParticleFilterResponse.Command);
        }
    }

    class GetParticleFilterResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "LFPparticle";

        public bool IsEnabled { get; set; }
        public ushort Threshold { get; private set; }

        /// <summary>
        /// Seeks 3 + 1 + 11 + 1 = 16 bytes past "sRA", "LFPparticle" and the byte after each.
        /// </summary>
        public GetParticleFilterResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                IsEnabled = br.ReadBoolean();
                // The threshold is converted from device byte order. SetParticleFilter writes the
                // same field using HostToSickByteOrder.
                Threshold = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
            }
            return this;
        }
    }
}
