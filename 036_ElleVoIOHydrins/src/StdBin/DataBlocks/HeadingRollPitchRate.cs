/*
 * Decodes rotation rates about heading, roll and pitch as three floats read in that order, into
 * properties with private setters so the values stay fixed after construction.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class HeadingRollPitchRate
    {
        public HeadingRollPitchRate(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        public HeadingRollPitchRate(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The order of these reads is the wire order; reordering the lines would swap values
        /// between properties.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            HeadingRotationRate = br.ReadSingle();
            RollRotationRate = br.ReadSingle();
            PitchRotationRate = br.ReadSingle();
        }

        public float HeadingRotationRate { get; private set; }
        public float RollRotationRate { get; private set; }
        public float PitchRotationRate { get; private set; }
    }
}
