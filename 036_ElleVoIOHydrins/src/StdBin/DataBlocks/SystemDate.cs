using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    /// <summary>
    /// Four bytes: day, month, then a big-endian 16-bit year.
    /// </summary>
    internal class SystemDate
    {
        public SystemDate(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public SystemDate(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// Day comes before month on the wire; the year follows as two bytes, so 0x07 0xE8 reads as
        /// 2024.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            Day = br.ReadByte();
            Month = br.ReadByte();
            Year = br.ReadUInt16();
        }

        /// <summary>
        /// UTF Day of the month (1..31).
        /// </summary>
        public byte Day { get; private set; }
        /// <summary>
        /// UTF Month of the year (1..12) in case of changes in a day offset of the +minus 1 hour.
        /// </summary>
        public byte Month { get; private set; }
        /// <summary>
        /// UTF year since beginning of the UTF year 0000.
        /// </summary>
        public ushort Year { get; private set; }
    }
}
