/*
 * Decodes fixed-layout motion blocks, each made of single-precision values read in declaration
 * order. Each class can take a byte slice, which it wraps in a MemoryStream and disposes once
 * read. It can also take a reader the caller owns and that reader keeps its advanced position, so
 * blocks can be chained. Three blocks carry three values, and course and speed carries two.
 */
using System.IO;

using ElleVo.IO.Hydrins.StdBin.Util;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
    /// <summary>
    /// Heave, surge and sway speeds, read in that order.
    /// </summary>
    internal class RealTimeHeaveSurgeSwaySpeed
    {
        /// <summary>
        /// The slice must hold at least 12 bytes, because three 4-byte floats are read. For
        /// example, offset 20 and count 12 reads bytes 20 to 31.
        /// </summary>
        public RealTimeHeaveSurgeSwaySpeed(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public RealTimeHeaveSurgeSwaySpeed(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The read order defines the layout; reordering these lines would assign each value to the
        /// wrong axis.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            HeaveSpeedAtLeverArm = br.ReadSingle();
            SurgeSpeedAtLeverArm = br.ReadSingle();
            SwaySpeedAtLeverArm = br.ReadSingle();
        }

        /// <summary>
        /// Heave speed at lever arm, m/s
        /// </summary>
        public float HeaveSpeedAtLeverArm { get; private set; }

        /// <summary>
        /// Surge speed at lever arm, m/s
        /// </summary>
        public float SurgeSpeedAtLeverArm { get; private set; }

        /// <summary>
        /// Sway speed at lever arm, m/s
        /// </summary>
        public float SwaySpeedAtLeverArm { get; private set; }
    }

    /// <summary>
    /// Three velocity components along the vessel axes XV1, XV2 and XV3, in that order.
    /// </summary>
    internal class SpeedInVesselFrame
    {
        public SpeedInVesselFrame(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public SpeedInVesselFrame(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// Reads XV1 first, then XV2 and XV3, with no check on the values.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            XV1Velocity = br.ReadSingle();
            XV2Velocity = br.ReadSingle();
            XV3Velocity = br.ReadSingle();
        }

        /// <summary>
        /// X velocity component in XV1 axis, m/s
        /// </summary>
        public float XV1Velocity { get; private set; }

        /// <summary>
        /// X velocity component in XV2 axis, m/s
        /// </summary>
        public float XV2Velocity { get; private set; }

        /// <summary>
        /// X velocity component in XV3 axis, m/s
        /// </summary>
        public float XV3Velocity { get; private set; }
    }

    /// <summary>
    /// North, east and vertical acceleration, read in that order; the values are stored as read,
    /// with no unit conversion.
    /// </summary>
    internal class AccelerationInGeographicalFrame
    {
        public AccelerationInGeographicalFrame(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public AccelerationInGeographicalFrame(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// The stored order is north, east, vertical, and any code that maps these to a frame must
        /// use the same order.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            NorthAcceleration = br.ReadSingle();
            EastAcceleration = br.ReadSingle();
            VerticalAcceleration = br.ReadSingle();
        }

        public float NorthAcceleration { get; private set; }
        public float EastAcceleration { get; private set; }
        public float VerticalAcceleration { get; private set; }
    }

    /// <summary>
    /// Two floats: course first, then speed.
    /// </summary>
    internal class CourseAndSpeedOverGround
    {
        public CourseAndSpeedOverGround(byte[] data, int offset, int count)
        {
            using (var reader = new BigEndianReader(new MemoryStream(data, offset, count)))
            {
                ReadFrom(reader);
            }
        }

        public CourseAndSpeedOverGround(BigEndianReader br)
        {
            ReadFrom(br);
        }

        /// <summary>
        /// Course is stored as read; nothing here wraps or clamps it into its stated range.
        /// </summary>
        private void ReadFrom(BigEndianReader br)
        {
            CourseOverGround = br.ReadSingle();
            SpeedOverGround = br.ReadSingle();
        }

        /// <summary>
        /// Course over ground, 0..2π, rad 
        /// </summary>
        public float CourseOverGround { get; private set; }

        /// <summary>
        /// Speed over ground, m/s. Horizontal absolute speed
        /// </summary>
        public float SpeedOverGround { get; private set; }
    }
}
