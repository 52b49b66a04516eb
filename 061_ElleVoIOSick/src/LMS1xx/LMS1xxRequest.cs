/*
 * Shared helpers for encoding telegrams. LMS1xxTelegram writes the "type command" header and
 * converts values to bytes, and LMS1xxRequest adds the contract each request implements and wraps
 * the payload in a binary LMS1xxMessage.
 */
using System.IO;
using System.Text;

namespace ElleVo.IO.Sick.LMS1xx
{
    class LMS1xxTelegram
    {
        public static void WriteCommand(BinaryWriter br, string commandType, string command, bool hasPayload = true)
        {
            // The type must be exactly 3 characters and the command at most 14; otherwise
            // ArgumentException is thrown before anything is written.
            if (commandType.Length != 3 || command.Length > 14)
                throw new System.ArgumentException();
            byte[] data1 = Encoding.ASCII.GetBytes(commandType);
            br.Write(data1);
            br.Write((byte)32);
            byte[] data2 = Encoding.ASCII.GetBytes(command);
            br.Write(data2);
            // With hasPayload false the header ends right after the command: ("sRN", "LCMstate",
            // false) gives 12 bytes, while true gives 13 bytes with a trailing space.
            if (!hasPayload)
                return;
            br.Write((byte)32);
        }

        public static byte[] ToSickBytes(string value)
        {
            return Encoding.ASCII.GetBytes(value);
        }

        public static byte[] ToSickBytes(ushort value)
        {
            return System.BitConverter.GetBytes(SickUtilities.HostToSickByteOrder(value));
        }

        public static byte[] ToSickBytes(uint value)
        {
            return System.BitConverter.GetBytes(SickUtilities.HostToSickByteOrder(value));
        }
    }

    abstract class LMS1xxRequest : LMS1xxTelegram
    {
        public abstract byte[] FormatPayload();

        public abstract byte[] ExpectedResponseSequence();

        public static byte[] GenerateResponseSequence(string commandType, string command)
        {
            // The trailing space matches the prefix that every FromStream skips; for example,
            // ("sRA", "LCMstate") gives the 13 bytes "sRA LCMstate ".
            return Encoding.ASCII.GetBytes(string.Format("{0} {1} ", commandType, command));
        }

        public LMS1xxMessage ToMessage()
        {
            // The payload goes into the binary framing, not into LMS1xxMessageAscii.
            byte[] payload = FormatPayload();
            return new LMS1xxMessage().FromPayload(payload);
        }
    }
}
