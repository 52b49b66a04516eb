/*
 * Reads the one result byte that follows the 18-byte "sAN SetAccessMode " reply prefix.
 */
using System.IO;

namespace ElleVo.IO.Sick.LMS1xx
{
    class SetAccessModeResponse : LMS1xxResponse
    {
        public static string CommandType = "sAN";
        public static string Command = "SetAccessMode";

        public bool LevelChanged { get; private set; }

        public SetAccessModeResponse()
        {
        }

        public SetAccessModeResponse FromStream(Stream payloadStream)
        {
            payloadStream.Seek(CommandType.Length + 1 + Command.Length + 1, SeekOrigin.Current);
            using (BinaryReader reader = new BinaryReader(payloadStream))
            {
                // Only a byte equal to 1 sets LevelChanged; 0 and every other value leave it
                // false.
                LevelChanged = reader.ReadByte() == 1;
            }
            return this;
        }
    }
}
