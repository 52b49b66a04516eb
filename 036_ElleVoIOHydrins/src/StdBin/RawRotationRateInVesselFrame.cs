/*
 * Parses one rotation-rate triple as three big-endian single-precision floats, in XV1, XV2, XV3
 * order, into read-only properties. It reads either from a slice of a byte array or from a reader
 * the caller has already positioned.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin
{
    internal class RawRotationRateInVesselFrame
    {
        public RawRotationRateInVesselFrame(byte[] data, int offset, int count)
        {
            // The slice gets its own reader, and the using block disposes it once the three floats
            // are read.
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// Reads from the caller's reader, so it advances that reader past the three floats and the
        /// next field starts right after them.
        /// </summary>
        public RawRotationRateInVesselFrame(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            RawRotationRateXV1 = br.ReadSingle();
            RawRotationRateXV2 = br.ReadSingle();
            RawRotationRateXV3 = br.ReadSingle();
        }

        public float RawRotationRateXV1 { get; private set; }
        public float RawRotationRateXV2 { get; private set; }
        public float RawRotationRateXV3 { get; private set; }
    }
}
