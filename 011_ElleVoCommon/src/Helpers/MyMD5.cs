/*
 * Computes MD5 digests piece by piece through the HashAlgorithm calls. HashCore collects input
 * into 64-byte blocks and passes each full block to ProcessBlock, which folds it into the four
 * state words a to d. HashFinal pads the tail, adds the bit length and writes the state out
 * little-endian as 16 bytes. Initialize resets everything, and Create is the only way to get an
 * instance.
 */
using System;
using System.Security.Cryptography;

namespace ElleVo.Common.Helpers
{
    /// <summary>
    /// Managed MD5 (RFC 1321), for content hashes where the platform's MD5 may be refused (FIPS
    /// policy). Not for security.
    /// </summary>
    public sealed class MyMD5 : HashAlgorithm
    {
        /// <summary>
        /// Left-rotation amount for each of the 64 steps; four values repeat within each group of
        /// 16.
        /// </summary>
        private static readonly int[] Shifts =
        {
            7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
            5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
            4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
            6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21
        };

        private static readonly uint[] K = CreateConstants();

        /// <summary>
        /// Holds the bytes of an incomplete block between HashCore calls; bufferLength says how
        /// many are valid.
        /// </summary>
        private readonly byte[] buffer = new byte[64];
        private int bufferLength;
        private ulong totalLength;
        private uint a, b, c, d;

        private MyMD5()
        {
            HashSizeValue = 128;
            Initialize();
        }

        public static new MyMD5 Create() => new MyMD5();

        private static uint[] CreateConstants()
        {
            var k = new uint[64];
            // Constant i is the integer part of |sin(i + 1)| times 2^32.
            for (int i = 0; i < 64; i++)
                k[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
            return k;
        }

        public override void Initialize()
        {
            a = 0x67452301;
            b = 0xefcdab89;
            c = 0x98badcfe;
            d = 0x10325476;
            bufferLength = 0;
            totalLength = 0;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            totalLength += (ulong)cbSize;
            while (cbSize > 0)
            {
                // Fills the buffer only up to the block boundary. With 20 bytes buffered and 100
                // given, 44 complete a block and the loop runs again for the remaining 56.
                int n = Math.Min(64 - bufferLength, cbSize);
                Buffer.BlockCopy(array, ibStart, buffer, bufferLength, n);
                bufferLength += n;
                ibStart += n;
                cbSize -= n;
                if (bufferLength == 64)
                {
                    ProcessBlock(buffer);
                    bufferLength = 0;
                }
            }
        }

        protected override byte[] HashFinal()
        {
            ulong bitLength = totalLength * 8;
            // Padding brings the length to 56 mod 64 before the 8 length bytes. With 10 bytes
            // buffered this gives 54 padding bytes and one final block; with 60 buffered it gives
            // 68 and two.
            var padding = new byte[(bufferLength < 56 ? 56 : 120) - bufferLength + 8];
            padding[0] = 0x80;
            for (int i = 0; i < 8; i++)
                padding[padding.Length - 8 + i] = (byte)(bitLength >> (8 * i));
            // HashCore adds the padding to totalLength, so it is restored to count message bytes
            // only.
            var saved = totalLength;
            HashCore(padding, 0, padding.Length);
            totalLength = saved;

            var hash = new byte[16];
            WriteLittleEndian(hash, 0, a);
            WriteLittleEndian(hash, 4, b);
            WriteLittleEndian(hash, 8, c);
            WriteLittleEndian(hash, 12, d);
            return hash;
        }

        private void ProcessBlock(byte[] block)
        {
            var m = new uint[16];
            for (int i = 0; i < 16; i++)
                m[i] = BitConverter.ToUInt32(block, i * 4);
            // MD5 reads words little-endian, so on a big-endian host each word is byte-reversed.
            if (!BitConverter.IsLittleEndian)
                for (int i = 0; i < 16; i++)
                    m[i] = (m[i] >> 24) | ((m[i] >> 8) & 0xff00) | ((m[i] << 8) & 0xff0000) | (m[i] << 24);

            uint aa = a, bb = b, cc = c, dd = d;
            for (int i = 0; i < 64; i++)
            {
                uint f;
                int g;
                // Each group of 16 steps has its own mixing function and its own order g of
                // message words.
                if (i < 16) { f = (bb & cc) | (~bb & dd); g = i; }
                else if (i < 32) { f = (dd & bb) | (~dd & cc); g = (5 * i + 1) % 16; }
                else if (i < 48) { f = bb ^ cc ^ dd; g = (3 * i + 5) % 16; }
                else { f = cc ^ (bb | ~dd); g = (7 * i) % 16; }

                f = f + aa + K[i] + m[g];
                aa = dd;
                dd = cc;
                cc = bb;
                bb = bb + ((f << Shifts[i]) | (f >> (32 - Shifts[i])));
            }
            // The block's result is added to the state modulo 2^32.
            a += aa;
            b += bb;
            c += cc;
            d += dd;
        }

        private static void WriteLittleEndian(byte[] target, int offset, uint value)
        {
            target[offset] = (byte)value;
            target[offset + 1] = (byte)(value >> 8);
            target[offset + 2] = (byte)(value >> 16);
            target[offset + 3] = (byte)(value >> 24);
        }
    }
}
