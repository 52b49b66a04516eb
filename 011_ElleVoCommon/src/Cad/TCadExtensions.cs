/*
 * Writes and reads unsigned varints: seven value bits per byte, lowest group first, with the top
 * bit set on every byte except the last. Example: 300 is written as 0xAC then 0x02.
 */
using System;
using System.IO;

namespace ElleVo.Common.Cad
{
    public static class BinaryWriterExtensions
    {
        public static void Write7BitEncodedInt(this BinaryWriter br, uint value)
        {
            uint remaining;
            for (remaining = value; remaining >= 128U; remaining >>= 7)
            {
                br.Write((byte)(remaining | 128U));
            }
            br.Write((byte)remaining);
        }

        public static void Write7BitEncodedLong(this BinaryWriter br, ulong value)
        {
            ulong remaining;
            for (remaining = value; remaining >= 128UL; remaining >>= 7)
            {
                br.Write((byte)(remaining | 128UL));
            }
            br.Write((byte)remaining);
        }
    }

    public static class BinaryReaderExtensions
    {
        public static uint Read7BitEncodedInt(this BinaryReader br)
        {
            int result = 0;
            int shift = 0;
            byte b;
            do
            {
                // shift reaches 35 only after five bytes, so a fifth byte carrying a continuation
                // bit raises FormatException instead of reading on.
                if (shift == 35)
                {
                    throw new FormatException("Format_Bad7BitInt32");
                }

                b = br.ReadByte();
                result |= (b & 127) << shift;
                shift += 7;
            } while ((b & 128) != 0);

            return (uint)result;
        }

        public static ulong Read7BitEncodedLong(this BinaryReader br)
        {
            ulong result = 0UL;
            int shift = 0;
            byte b;
            do
            {
                // Allows nine bytes, at shifts 0 through 56; a continuation bit on the ninth
                // raises FormatException at shift 63.
                if (shift == 63)
                {
                    throw new FormatException("Format_Bad7BitInt64");
                }

                b = br.ReadByte();
                result += (b & 127UL) << shift;
                shift += 7;
            } while ((b & 128) != 0);

            return result;
        }
    }
}
