/*
 * Parses one rotation-acceleration triple as three big-endian single-precision floats, in XV1,
 * XV2, XV3 order, into read-only properties. It reads either from a byte-array slice or from a
 * reader the caller has already positioned.
 */
using System.IO;
using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin
{
    internal class RotationAccelerationsInVesselFrame
    {
        public RotationAccelerationsInVesselFrame(byte[] data, int offset, int count)
        {
            // A reader private to this slice is created and disposed here, so nothing outside this
            // constructor sees its position.
            using (var br = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(br);
            }
        }

        /// <summary>
        /// Consumes three floats from the shared reader and leaves it positioned at whatever
        /// follows in the telegram.
        /// </summary>
        public RotationAccelerationsInVesselFrame(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            RawRotationAccelerationXV1 = br.ReadSingle();
            RawRotationAccelerationXV2 = br.ReadSingle();
            RawRotationAccelerationXV3 = br.ReadSingle();
        }

        public float RawRotationAccelerationXV1 { get; private set; }
        public float RawRotationAccelerationXV2 { get; private set; }
        public float RawRotationAccelerationXV3 { get; private set; }
    }
}
