/*
 * Builds the SetAccessMode request from the header, one byte for UserLevel and a 32-bit Password.
 * The With methods set both values together from the class constants and return the instance for
 * chaining, before FormatPayload or ToMessage is called.
 */
using System;
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetAccessMode : LMS1xxRequest
    {
        public static string CommandType = "sMN";
        public static string Command = "SetAccessMode";

        public UserLevel UserLevel { get; set; }
        public UInt32 Password { get; set; }

        const UInt32 MaintenancePasswordHash = 2988101158;
        const UInt32 ClientPasswordHash = 4101130052;
        const UInt32 ServicePasswordHash = 2176721834;

        public override byte[] FormatPayload()
        {
            // The 18 header bytes, one level byte and four password bytes give 23, which fills the
            // capacity, so GetBuffer returns no spare bytes.
            using (var stream = new MemoryStream(23))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    WriteCommand(writer, CommandType, Command);
                    // The level is truncated to its low byte, so it must fit in 0 to 255.
                    writer.Write((byte)UserLevel);
                    // Password is passed through HostToSickByteOrder before the writer lays it
                    // out.
                    writer.Write(SickUtilities.HostToSickByteOrder(Password));
                }
                return stream.GetBuffer();
            }
        }

        public override byte[] ExpectedResponseSequence()
        {
            return GenerateResponseSequence(SetAccessModeResponse.CommandType, SetAccessModeResponse.Command);
        }

        public SetAccessMode WithMaintenance()
        {
            UserLevel = UserLevel.Maintenance;
            Password = MaintenancePasswordHash;
            return this;
        }

        public SetAccessMode WithClient()
        {
            UserLevel = UserLevel.AuthorizedClient;
            Password = ClientPasswordHash;
            return this;
        }

        public SetAccessMode WithService()
        {
            UserLevel = UserLevel.Service;
            Password = ServicePasswordHash;
            return this;
        }
    }
}
