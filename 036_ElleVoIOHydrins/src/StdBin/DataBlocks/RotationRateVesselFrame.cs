/*
 * Decodes rotation rates along the vessel axes XV1, XV2 and XV3 as three floats read in that
 * order, from a byte-array slice or an open reader.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class RotationRateVesselFrame
    {
        public RotationRateVesselFrame(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// Does not dispose the reader, so ownership stays with the caller.
        /// </summary>
        public RotationRateVesselFrame(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            RotationRateXV1 = br.ReadSingle();
            RotationRateXV2 = br.ReadSingle();
            RotationRateXV3 = br.ReadSingle();
        }

        public float RotationRateXV1 { get; private set; }
        public float RotationRateXV2 { get; private set; }
        public float RotationRateXV3 { get; private set; }
    }
}
