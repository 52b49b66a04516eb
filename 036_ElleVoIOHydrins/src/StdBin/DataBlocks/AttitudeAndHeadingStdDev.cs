/*
 * Decodes standard deviations for heading, roll and pitch as three floats read in that order, the
 * same layout that AttitudeAndHeading reads.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class AttitudeAndHeadingStdDev
    {
        /// <summary>
        /// Each float takes four bytes, so the three reads span twelve bytes starting at offset.
        /// </summary>
        public AttitudeAndHeadingStdDev(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        public AttitudeAndHeadingStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            Heading = br.ReadSingle();
            Roll = br.ReadSingle();
            Pitch = br.ReadSingle();
        }

        public float Heading { get; private set; }
        public float Roll { get; private set; }
        public float Pitch { get; private set; }
    }
}
