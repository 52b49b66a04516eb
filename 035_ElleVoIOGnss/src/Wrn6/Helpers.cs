/*
 * Extension helpers for the WRN6 decoder that pair bytes into DataWords, read 16-bit integers,
 * flags and two-word floats from them, compute a word checksum and parse hex strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElleVo.IO.Gnss.Wrn6
{
    public static class Helpers
    {
        /// <summary>
        /// Adds every word but the last, which is the checksum slot in HeaderMessage3, and returns
        /// the two's complement of the 16-bit sum: a sum of 0x0003 gives 0xFFFD, so sum plus check
        /// wraps to zero.
        /// </summary>
        public static DataWord CalculatedCheckSum(this DataWord[] words)
        {
            ushort sumOfWords = 0;
            for (int i = 0; i < words.Length - 1; i++)
            {
                sumOfWords += words[i].Sum();
            }

            var check = (ushort) ((sumOfWords ^ 0xFFFF) + 1);
            return new DataWord(BitConverter.GetBytes(check));
        }

        public static byte[] Combine2WordBytes(this DataWord[] words)
        {
            // The second word's bytes come first, so on a little-endian machine the first word
            // holds the high half of the float.
            return new[] {words[1].Byte1, words[1].Byte2, words[0].Byte1, words[0].Byte2};
        }
        public static float GetFloat(this DataWord[] words)
        {
            return BitConverter.ToSingle(words.Combine2WordBytes(), 0);
        }

        public static ushort GetUShort(this DataWord word)
        {
            return BitConverter.ToUInt16(word.Bytes, 0);
        }
        public static Message3Flags Message3FlagsFromDataWord(this DataWord word)
        {
            return (Message3Flags) BitConverter.ToUInt16(new[] {word.Byte1, word.Byte2}, 0);
        }

        public static int DataWordToInteger(this DataWord word)
        {
            return BitConverter.ToInt16(new[] {word.Byte1, word.Byte2}, 0);
        }

        public static byte[] StringToByteArray(this string hex)
        {
            // Two hex digits per byte: "0A1B" gives {0x0A, 0x1B}; an odd length makes the final
            // Substring call throw.
            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
            {
                var val = hex.Substring(i, 2);
                bytes[i / 2] = Convert.ToByte(val, 16);
            }

            return bytes;
        }

        public static DataWord[] ByteArrayToDataWordArray(this byte[] bytes)
        {
            var pairs = new List<DataWord>();
            // An odd trailing byte is dropped: five bytes give two words.
            for (var i = 0; i < bytes.Length - 1; i += 2)
            {
                pairs.Add(new DataWord(bytes[i], bytes[i + 1]));
            }
            return pairs.ToArray();
        }
    }
}
