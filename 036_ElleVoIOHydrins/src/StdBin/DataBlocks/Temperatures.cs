/*
 * Decodes three single-precision temperatures in a fixed order, either from a byte slice that it
 * wraps in a MemoryStream and disposes after reading, or from a reader that the caller owns.
 */
using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class Temperatures
    {
        public Temperatures(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public Temperatures(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The order is the two mean temperatures first, then the single temperature; the values
        /// are stored as read, with no range check.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            MeanTemperatureFog = br.ReadSingle();
            MeanTemperatureAcc = br.ReadSingle();
            Temperature = br.ReadSingle();
        }

        /// <summary>
        /// Mean temperature Fog, Kelvin (K)
        /// </summary>
        public float MeanTemperatureFog { get; private set; }

        /// <summary>
        /// Mean temperature Acc, Kelvin (K)
        /// </summary>
        public float MeanTemperatureAcc { get; private set; }

        /// <summary>
        /// Temperature, Kelvin (K)
        /// </summary>
        public float Temperature { get; private set; }

    }
}
