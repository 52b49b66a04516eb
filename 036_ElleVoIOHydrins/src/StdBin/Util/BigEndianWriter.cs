/*
 * On a little-endian machine, where BitConverter yields the least significant byte first, writes
 * multi-byte integers and floating-point values most significant byte first by reversing
 * BitConverter's bytes and writing them as a raw byte array; overloads not overridden keep
 * BinaryWriter's own encoding.
 */
using System;
using System.IO;

namespace ElleVo.IO.Hydrins.StdBin.Util
{
    public class BigEndianWriter : BinaryWriter
    {
        /// <summary>
        /// Each call replaces these arrays with the one GetBytes returns, so their first
        /// allocations matter only before the first write.
        /// </summary>
        private byte[] a16 = new byte[2];
        private byte[] a32 = new byte[4];
        private byte[] a64 = new byte[8];

        public BigEndianWriter(Stream output)
            : base(output)
        {
        }

        /// <summary>
        /// Example: 0x1234 gives 34 12 from GetBytes on a little-endian machine, reversed to 12 34
        /// before writing.
        /// </summary>
        public override void Write(short value)
        {
            a16 = System.BitConverter.GetBytes(value);
            Array.Reverse(a16);
            base.Write(a16);
        }

        public override void Write(int value)
        {
            a32 = System.BitConverter.GetBytes(value);
            Array.Reverse(a32);
            base.Write(a32);
        }

        public override void Write(long value)
        {
            a64 = BitConverter.GetBytes(value);
            Array.Reverse(a64);
            base.Write(a64);
        }

        public override void Write(ushort value)
        {
            a16 = System.BitConverter.GetBytes(value);
            Array.Reverse(a16);
            base.Write(a16);
        }

        public override void Write(uint value)
        {
            a32 = System.BitConverter.GetBytes(value);
            Array.Reverse(a32);
            base.Write(a32);
        }

        public override void Write(float value)
        {
            a32 = System.BitConverter.GetBytes(value);
            Array.Reverse(a32);
            base.Write(a32);
        }

        public override void Write(ulong value)
        {
            a64 = System.BitConverter.GetBytes(value);
            Array.Reverse(a64);
            base.Write(a64);
        }

        public override void Write(double value)
        {
            a64 = System.BitConverter.GetBytes(value);
            Array.Reverse(a64);
            base.Write(a64);
        }
    }
}
