/*
 * Decodes 32-bit integers, floats and doubles from raw byte arrays in either byte order. The
 * integer readers take an offset; GetInt, GetFloat and GetDouble always start at the beginning of
 * the array.
 */
using System;

namespace ElleVo.Geodetics.Transforms
{
    internal static class Util
    {
        /// <summary>
        /// Reads four bytes from i with byte i least significant: bytes 01 02 03 04 give
        /// 0x04030201.
        /// </summary>
        public static int GetIntLE(byte[] b, int i)
        {
            return (b[i++] & 0xff) | ((b[i++] << 0x08) & 0xff00) |
              ((b[i++] << 0x10) & 0xff0000) | (b[i] << 0x18);
        }

        /// <summary>
        /// Reads four bytes from i with byte i most significant: bytes 01 02 03 04 give 0x01020304.
        /// </summary>
        public static int GetIntBE(byte[] b, int i)
        {
            return (b[i++] << 0x18) | ((b[i++] << 0x10) & 0xff0000) |
              ((b[i++] << 0x08) & 0xff00) | (b[i] & 0xff);
        }

        public static int GetInt(byte[] b, bool isBigEndian)
        {
            if (!isBigEndian)
                return GetIntLE(b, 0);
            else
                return GetIntBE(b, 0);
        }

        /// <summary>
        /// Joins two 32-bit words into one 64-bit pattern; casting lo to uint stops its sign bit
        /// from spreading into the high word. In little-endian data the high word sits at offset 4.
        /// </summary>
        public static double GetDouble(byte[] b, bool isBigEndian)
        {
            int hi = 0;
            int lo = 0;
            if (isBigEndian)
            {
                hi = GetIntBE(b, 0);
                lo = GetIntBE(b, 0x04);
            }
            else
            {
                hi = GetIntLE(b, 0x04);
                lo = GetIntLE(b, 0);
            }

            return BitConverter.Int64BitsToDouble((long)((ulong)hi << 32 | (uint)lo));
        }

        /// <summary>
        /// Reinterprets the decoded int's bits as a float; GetBytes and ToSingle share the
        /// machine's byte order, so the bits pass through unchanged.
        /// </summary>
        public static float GetFloat(byte[] b, bool isBigEndian)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(isBigEndian ? GetIntBE(b, 0) : GetIntLE(b, 0)), 0);
        }
    }
}
