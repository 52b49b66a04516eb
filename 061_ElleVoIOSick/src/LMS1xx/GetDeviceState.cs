using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    /// <summary>
    /// Asks the device for its current state; the reply is parsed by GetDeviceStateResponse.
    /// </summary>
    class GetDeviceState : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "SCdevicestate";

        public override byte[] FormatPayload()
        {
            // The capacity is only a starting size; ToArray returns just the written bytes.
            using (var memStream = new MemoryStream(CommandType.Length + 1 + Command.Length))
            {
                using (var bw = new BinaryWriter(memStream))
                {
                    LMS1xxTelegram.WriteCommand(bw, CommandType, Command);
                }

                // ToArray stays valid after the writer disposes the stream.
                return memStream.ToArray();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(GetDeviceStateResponse.CommandType,
                                            GetDeviceStateResponse.Command);
        }
    }

    class GetDeviceStateResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "SCdevicestate";
        public DeviceState DeviceState { get; set; }

        public GetDeviceStateResponse()
        {
        }

        /// <summary>
        /// One byte of state follows the "sRA SCdevicestate " prefix that is skipped here.
        /// </summary>
        public GetDeviceStateResponse FromStream(Stream payloadStream)
        {
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                DeviceState = (DeviceState)br.ReadByte();
            }
            return this;
        }

    }
}
