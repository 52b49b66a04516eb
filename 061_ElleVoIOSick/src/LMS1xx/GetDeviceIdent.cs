/*
 * Builds the read request for the device identity and parses its reply. GetDeviceIdent writes its
 * command through LMS1xxTelegram.WriteCommand and names the reply it expects.
 * GetDeviceIdentResponse skips that reply's header and reads two length-prefixed ASCII strings
 * into DeviceName and Version.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class GetDeviceIdent : LMS1xxRequest
    {
        public static string CommandType = "sRN";
        public static string Command = "DeviceIdent";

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
            return GenerateResponseSequence(GetDeviceIdentResponse.CommandType,
                                            GetDeviceIdentResponse.Command);
        }
    }

    class GetDeviceIdentResponse : LMS1xxResponse
    {
        public static string CommandType = "sRA";
        public static string Command = "DeviceIdent";

        public string DeviceName { get; private set; } 
        public string Version { get; private set; } 

        /// <summary>
        /// Seeks past "sRA", "DeviceIdent" and one byte after each: 3 + 1 + 11 + 1 = 16 bytes from
        /// the current position.
        /// </summary>
        public GetDeviceIdentResponse FromStream(Stream payloadStream)
        {            
            // Skip to the beginning of the message header
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);

            // Read the message data
            using (var br = new BinaryReader(payloadStream))
            {
                // Each string is a ushort length, converted from device byte order, followed by
                // that many bytes. A length of 0 gives an empty string, and a stream that ends
                // early gives fewer bytes and so a shorter string.
                var count = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                var data = br.ReadBytes(count);
                DeviceName = Encoding.ASCII.GetString(data);

                // The version is read straight after the name, so this read lines up only if the
                // name's length was right.
                count = SickUtilities.SickToHostByteOrder(br.ReadUInt16());
                data = br.ReadBytes(count);
                Version = Encoding.ASCII.GetString(data);
            }


            return this;
        }
    }
}
