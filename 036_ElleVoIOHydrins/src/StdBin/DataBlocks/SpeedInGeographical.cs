/*
 * Decodes velocity in the geographic frame as three floats read in the order north, east, up, from
 * a byte-array slice or an open reader.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class SpeedInGeographical
    {
        /// <summary>
        /// Only bytes from offset to offset+count are visible to the reader, so reads cannot run
        /// into neighbouring data in the array.
        /// </summary>
        public SpeedInGeographical(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        public SpeedInGeographical(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            NorthVelocity = br.ReadSingle();
            EastVelocity = br.ReadSingle();
            UpVelocity = br.ReadSingle();
        }

        public float NorthVelocity { get; private set; }
        public float EastVelocity { get; private set; }
        public float UpVelocity { get; private set; }
    }
}
