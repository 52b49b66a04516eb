/*
 * Decodes position uncertainty as four floats read in order: north and east standard deviations,
 * their correlation, and the altitude standard deviation, sixteen bytes in all.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class PositionStdDev
    {
        public PositionStdDev(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// Takes an open reader so this block can be read straight after earlier ones without
        /// slicing the array; the reader is not disposed here.
        /// </summary>
        public PositionStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            NorthStdDev = br.ReadSingle();
            EastStdDev = br.ReadSingle();
            NorthEastCorrelation = br.ReadSingle();
            AltitudeStdDev = br.ReadSingle();
        }

        public float NorthStdDev { get; private set; }
        public float EastStdDev { get; private set; }
        public float NorthEastCorrelation { get; private set; }
        public float AltitudeStdDev { get; private set; }
    }
}
