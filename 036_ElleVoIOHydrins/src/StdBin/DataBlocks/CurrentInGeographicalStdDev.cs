/*
 * Decodes two single-precision standard deviations, north first and then east, from a byte slice
 * or from a reader positioned at the block.
 */
using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class CurrentInGeographicalStdDev
    {
        public CurrentInGeographicalStdDev(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        /// <summary>
        /// Does not dispose br, so the caller can keep reading later blocks from it.
        /// </summary>
        public CurrentInGeographicalStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            NorthCurrentStdDev = br.ReadSingle();
            EastCurrentStdDev = br.ReadSingle();
        }

        public float NorthCurrentStdDev { get; private set; }

        public float EastCurrentStdDev { get; private set; }
    }
}
