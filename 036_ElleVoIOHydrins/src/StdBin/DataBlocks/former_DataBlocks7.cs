using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    /// <summary>
    /// Four big-endian singles, q0 to q3, 16 bytes in all; nothing here normalises them.
    /// </summary>
    internal class AttitudeQuaternion
    {
        public AttitudeQuaternion(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public AttitudeQuaternion(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// Components are read in the order q0 to q3, and any change of order changes the rotation.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            Q0 = br.ReadSingle();
            Q1 = br.ReadSingle();
            Q2 = br.ReadSingle();
            Q3 = br.ReadSingle();
        }

        /// <summary>
        /// Attitude quaternion component q0
        /// </summary>
        public float Q0 { get; private set; }

        /// <summary>
        /// Attitude quaternion component q1
        /// </summary>
        public float Q1 { get; private set; }

        /// <summary>
        /// Attitude quaternion component q2
        /// </summary>
        public float Q2 { get; private set; }

        /// <summary>
        /// Attitude quaternion component q3
        /// </summary>
        public float Q3 { get; private set; }
    }

    /// <summary>
    /// Three singles rather than four: the std dev is given on the three small-angle components,
    /// not on each quaternion term.
    /// </summary>
    internal class AttitudeQuaternionStdDev
    {
        public AttitudeQuaternionStdDev(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public AttitudeQuaternionStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The xi1 to xi3 order matches q1 to q3 of AttitudeQuaternion.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            SigmaXi1 = br.ReadSingle();
            SigmaXi2 = br.ReadSingle();
            SigmaXi3 = br.ReadSingle();
        }

        /// <summary>
        /// Small attitude angle std dev on xi1 component. Sigma of xi1 component at epoch t = xi1 component of the vectorial part of the quaternion est(t) = 2*Attitude quaternion component q1 norm.
        /// The angle increment between t and t+1 is: xi1(t)-xi1(t-1) = 2*(Attitude quaternion component q1(t)-Attitude quaternion component q1(t-1)) norm.
        /// It is a variation, not subject to wrap errors. 
        /// </summary>
        public float SigmaXi1 { get; private set; }

        /// <summary>
        /// Small attitude angle std dev on xi2 component
        /// </summary>
        public float SigmaXi2 { get; private set; }

        /// <summary>
        /// Small attitude angle std dev on xi3 component
        /// </summary>
        public float SigmaXi3 { get; private set; }
    }

    /// <summary>
    /// Three big-endian singles along XV1 to XV3, 12 bytes in all.
    /// </summary>
    internal class RawAccelerationsInVesselFrame
    {
        public RawAccelerationsInVesselFrame(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public RawAccelerationsInVesselFrame(BigEndianReader br)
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

    /// <summary>
    /// Three big-endian singles, 12 bytes, in the same axis order as RawAccelerationsInVesselFrame.
    /// </summary>
    internal class AccelerationsInVesselFrameStdDev
    {
        public AccelerationsInVesselFrameStdDev(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public AccelerationsInVesselFrameStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            AccelerationXV1StdDev = br.ReadSingle();
            AccelerationXV2StdDev = br.ReadSingle();
            AccelerationXV3StdDev = br.ReadSingle();
        }

        /// <summary>
        /// Acceleration component standard deviation, in XV1 direction
        /// </summary>
        public float AccelerationXV1StdDev { get; private set; }

        /// <summary>
        /// Acceleration component standard deviation, in XV2 direction
        /// </summary>
        public float AccelerationXV2StdDev { get; private set; }

        /// <summary>
        /// Acceleration component standard deviation, in XV3 direction
        /// </summary>
        public float AccelerationXV3StdDev { get; private set; }
    }

    /// <summary>
    /// Three big-endian singles, 12 bytes, giving one std dev per vessel axis.
    /// </summary>
    internal class RotationRateInVesselFrameStdDev
    {
        public RotationRateInVesselFrameStdDev(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public RotationRateInVesselFrameStdDev(BigEndianReader br)
        {
            ReadFrom(br);
        }

        private void ReadFrom(BigEndianReader br)
        {
            RotationRateXV1StdDev = br.ReadSingle();
            RotationRateXV2StdDev = br.ReadSingle();
            RotationRateXV3StdDev = br.ReadSingle();
        }

        /// <summary>
        /// Rotation rate standard deviation, in XV1 direction
        /// </summary>
        public float RotationRateXV1StdDev { get; private set; }

        /// <summary>
        /// Rotation rate standard deviation, in XV2 direction
        /// </summary>
        public float RotationRateXV2StdDev { get; private set; }

        /// <summary>
        /// Rotation rate standard deviation, in XV3 direction
        /// </summary>
        public float RotationRateXV3StdDev { get; private set; }
    }
}
