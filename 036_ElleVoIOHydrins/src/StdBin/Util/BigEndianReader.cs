using System;
using System.IO;

namespace ElleVo.IO.Hydrins.StdBin.Util
{
    /// <summary>
    /// BinaryReader that reads multi-byte numbers with the most significant byte first, the
    /// counterpart of BigEndianWriter. For example, 0x01 0x2C reads as (ushort)300.
    /// </summary>
    public class BigEndianReader : BinaryReader
    {
        public BigEndianReader(Stream input)
            : base(input)
        {
        }

        private byte[] ReadReversed(int count)
        {
            var bytes = ReadBytes(count);
            if (bytes.Length < count)
            {
                throw new EndOfStreamException();
            }
            Array.Reverse(bytes);
            return bytes;
        }

        public override ushort ReadUInt16() => BitConverter.ToUInt16(ReadReversed(2), 0);

        public override uint ReadUInt32() => BitConverter.ToUInt32(ReadReversed(4), 0);

        public override float ReadSingle() => BitConverter.ToSingle(ReadReversed(4), 0);

        public override double ReadDouble() => BitConverter.ToDouble(ReadReversed(8), 0);
    }
}
