/*
 * Parses the standard deviations of a rotation-acceleration triple as three big-endian
 * single-precision floats, in XV1, XV2, XV3 order, into read-only properties. It reads either from
 * a byte-array slice or from a reader the caller has already positioned.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin
{
    internal class RotationAccelerationsInVesselFrameStdDev
    {
        public RotationAccelerationsInVesselFrameStdDev(byte[] data, int offset, int count)
        {
            // The slice is wrapped in its own reader, which the using block disposes after the
            // three floats are read.
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// Advances the caller's reader past the three floats, so calls on one reader must follow
        /// the field order of the telegram.
        /// </summary>
        public RotationAccelerationsInVesselFrameStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            RawRotationAccelerationXV1StdDev = br.ReadSingle();
            RawRotationAccelerationXV2StdDev = br.ReadSingle();
            RawRotationAccelerationXV3StdDev = br.ReadSingle();
        }

        public float RawRotationAccelerationXV1StdDev { get; private set; }
        public float RawRotationAccelerationXV2StdDev { get; private set; }
        public float RawRotationAccelerationXV3StdDev { get; private set; }
    }
}
