/*
 * Decodes a block of two single-precision values, north current first and then east current,
 * either from a byte slice or from a reader already positioned at the block.
 */
using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class CurrentInGeographical
    {
        /// <summary>
        /// The stream covers only count bytes starting at offset.
        /// </summary>
        public CurrentInGeographical(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public CurrentInGeographical(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            NorthCurrent = br.ReadSingle();
            EastCurrent = br.ReadSingle();
        }

        public float NorthCurrent { get; private set; }

        public float EastCurrent { get; private set; }
    }
}
