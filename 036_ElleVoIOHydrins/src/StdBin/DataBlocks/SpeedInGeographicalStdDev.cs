/*
 * Decodes three single-precision standard deviations of velocity, north, east and up in that
 * order, from a byte slice or from a reader the caller positions and keeps ownership of.
 */
using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class SpeedInGeographicalStdDev
    {
        public SpeedInGeographicalStdDev(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        /// <summary>
        /// Advances br by the three reads and leaves it open for the next block.
        /// </summary>
        public SpeedInGeographicalStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            NorthVelocityStdDev = br.ReadSingle();
            EastVelocityStdDev = br.ReadSingle();
            UpVelocityStdDev = br.ReadSingle();
        }

        public float NorthVelocityStdDev { get; private set; }

        public float EastVelocityStdDev { get; private set; }

        public float UpVelocityStdDev { get; private set; }
    }
}
