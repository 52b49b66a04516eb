/*
 * Sends the reboot method call and recognises its acknowledgement. RebootDevice writes "sMN" with
 * "mSCreboot" and expects a reply of a different type, "sAN", with the same command.
 * RebootDeviceResponse parses nothing from that reply beyond skipping its header.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class RebootDevice : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "mSCreboot";

        public override byte[] FormatPayload()
        {
            using (var memStream = new MemoryStream(CommandType.Length + 1 + Command.Length))
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command);
                }

                // As with GetDeviceState, only the written telegram is returned.
                return memStream.ToArray();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(RebootDeviceResponse.CommandType,
                                            RebootDeviceResponse.Command);
        }
    }

    class RebootDeviceResponse : LMS1xxResponse
    {
        public RebootDeviceResponse()
        {
        }

        /// <summary>
        /// Seeks 3 + 1 + 9 + 1 = 14 bytes past "sAN", "mSCreboot" and the byte after each; no
        /// payload fields follow.
        /// </summary>
        public RebootDeviceResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {

            }
            return this;
        }

        /// <summary>
        /// These are declared after FromStream, but static field initializers run before the fields
        /// are first used, so FromStream sees these values.
        /// </summary>
        public static string CommandType = "sAN";
        public static string Command = "mSCreboot";
    }
}
