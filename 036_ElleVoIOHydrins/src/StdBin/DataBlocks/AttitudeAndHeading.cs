/*
 * Decodes an attitude block of three single-precision floats read in the order heading, roll,
 * pitch, from either a byte-array slice or an open reader.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class AttitudeAndHeading
    {
        public AttitudeAndHeading(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// Leaves the caller's reader undisposed, so the caller keeps ownership and can go on
        /// reading the fields that follow.
        /// </summary>
        public AttitudeAndHeading(BigEndianReader br)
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
