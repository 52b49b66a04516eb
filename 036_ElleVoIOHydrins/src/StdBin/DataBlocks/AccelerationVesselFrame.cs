/*
 * Decodes three single-precision floats, XV1 then XV2 then XV3, through BigEndianReader, either
 * from a byte-array slice or from a reader the caller already holds.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    internal class AccelerationVesselFrame
    {
        /// <summary>
        /// Wraps only the bytes from offset to offset+count, so reading starts at offset; the
        /// reader made here is disposed once the three values are read.
        /// </summary>
        public AccelerationVesselFrame(byte[] data, int offset, int count)
        {
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        public AccelerationVesselFrame(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            AccelerationXV1 = br.ReadSingle();
            AccelerationXV2 = br.ReadSingle();
            AccelerationXV3 = br.ReadSingle();
        }

        public float AccelerationXV1 { get; private set; }
        public float AccelerationXV2 { get; private set; }
        public float AccelerationXV3 { get; private set; }
    }
}
