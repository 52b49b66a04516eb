using System;
using System.Linq;
using ElleVo.Common.Units;

namespace ElleVo.IO.Gnss.MHI
{
    /// <summary>
    /// Reads the fields of one MHI-NAV frame. Each field starts at its FieldOffsets value and runs
    /// up to the next offset; status fields are one character code, numbers are binary.
    /// </summary>
    internal static class MhiNavHelpers
    {
        private static readonly int[] Offsets = Enum.GetValues(typeof(FieldOffsets)).Cast<int>().Distinct().OrderBy(i => i).ToArray();

        /// <summary>
        /// The data block ends after its 139 bytes, which bounds the last field.
        /// </summary>
        private const int EndOfData = MhiNavDataTransport.SOHLength + MhiNavDataTransport.DataLength;

        private static int Width(int offset)
        {
            var next = Offsets.FirstOrDefault(i => i > offset);
            return (next == 0 ? EndOfData : next) - offset;
        }

        // Multi-byte numbers are read most significant byte first.
        private static long Unsigned(byte[] data, int offset, int width)
        {
            long value = 0;
            for (int i = 0; i < width; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        private static long Unsigned(byte[] data, int offset) => Unsigned(data, offset, Width(offset));

        private static long Signed(byte[] data, int offset, int bits)
        {
            long value = Unsigned(data, offset, (bits + 7) / 8) & ((1L << bits) - 1);
            return (value & (1L << (bits - 1))) != 0 ? value - (1L << bits) : value;
        }

        private static long Signed(byte[] data, int offset) => Signed(data, offset, Width(offset) * 8);

        public static Mode GetMode(byte[] data) => (Mode)data[(int)FieldOffsets.Mode];

        public static TimeStatus GetTimeStatus(byte[] data) => (TimeStatus)data[(int)FieldOffsets.TimeStatus];

        public static TimeCoordinationStatus GetTimeCoordinationStatus(byte[] data) => (TimeCoordinationStatus)data[(int)FieldOffsets.TimeCoordinationStatus];

        public static TimeSettingStatus GetTimeSettingStatus(byte[] data) => (TimeSettingStatus)data[(int)FieldOffsets.TimeSettingStatus];

        public static PositionDataStatus GetStatus(byte[] data) => (PositionDataStatus)data[(int)FieldOffsets.PositionDataStatus];

        public static VelocityDataStatus GetVelocityDataStatus(byte[] data) => (VelocityDataStatus)data[(int)FieldOffsets.VelocityDataStatus];

        public static SetAndDriftDataStatus GetSetAndDriftDataStatus(byte[] data) => (SetAndDriftDataStatus)data[(int)FieldOffsets.SetAndDriftStatus];

        public static GyroSelected GetGyroSelection(byte[] data) => (GyroSelected)data[(int)FieldOffsets.NumberOfGyro];

        public static CompassValueSelected GetCompassDataStatus(byte[] data) => (CompassValueSelected)data[(int)FieldOffsets.CompassDataStatus];

        public static WaterDepthDataStatus GetWaterDepthDataStatus(byte[] data) => (WaterDepthDataStatus)data[(int)FieldOffsets.WaterDepthDataStatus];

        public static OwnshipSpeedDataStatus GetOwnshipSpeedDataStatus(byte[] data) => (OwnshipSpeedDataStatus)data[(int)FieldOffsets.OwnShipSpeedDataStatus];

        public static UpdateStatus GetUpdateStatus(byte[] data, FieldOffsets offset) => (UpdateStatus)data[(int)offset];

        public static WindDataStatus GetWindDataStatus(byte[] data, FieldOffsets offset) => (WindDataStatus)data[(int)offset];

        public static DataStatus GetDataStatus(byte[] data, FieldOffsets offset) => (DataStatus)data[(int)offset];

        public static RudderType GetRudderType(byte[] data, FieldOffsets offset)
        {
            var type = (RudderType)data[(int)offset];
            return type == RudderType.Rudder || type == RudderType.Pod ? type : RudderType.Unknown;
        }

        /// <summary>
        /// Nine bytes: year (two bytes), month, day, hour, minute, second, milliseconds (two bytes).
        /// </summary>
        public static DateTime ToDateTime(byte[] data, int offset, DateTimeKind kind)
        {
            return new DateTime((int)Unsigned(data, offset, 2), data[offset + 2], data[offset + 3],
                data[offset + 4], data[offset + 5], data[offset + 6], (int)Unsigned(data, offset + 7, 2), kind);
        }

        // Time of data: milliseconds of the day, returned in seconds.
        public static double GetTimeOfPositionData(byte[] data) => Unsigned(data, (int)FieldOffsets.TimeOfPositionData) / 1000.0;

        public static double GetTimeOfCompassData(byte[] data) => Unsigned(data, (int)FieldOffsets.TimeOfCompassData) / 1000.0;

        // Latitude: two's complement over the whole field, full scale +-90 degrees.
        public static Latitude ToLatitude(byte[] data, int offset) =>
            Latitude.FromDegrees(Signed(data, offset) * 90.0 / Math.Pow(2, Width(offset) * 8 - 1));

        // Longitude: two's complement over the whole field, full scale +-180 degrees.
        public static Longitude ToLongitude(byte[] data, int offset) =>
            Longitude.FromDegrees(Signed(data, offset) * 180.0 / Math.Pow(2, Width(offset) * 8 - 1));

        // Velocities: two's complement, 0.01 knot a count.
        public static Speed ToVelocity(byte[] data, int offset) => Speed.FromKnots(Signed(data, offset) * 0.01);

        // Drift: unsigned, 0.01 knot a count.
        public static Speed ToDrift(byte[] data, int offset) => Speed.FromKnots(Unsigned(data, offset) * 0.01);

        public static Angle ToSet(byte[] data, int offset) => To23UnsignedAngle(data, offset);

        // A 23-bit unsigned value (the low 23 bits of three bytes) over 0 to 360 degrees.
        public static Angle To23UnsignedAngle(byte[] data, int offset) =>
            Angle.FromDegrees((Unsigned(data, offset, 3) & 0x7FFFFF) * 360.0 / (1 << 23));

        /// <summary>
        /// A 23-bit two's-complement value (the low 23 bits of three bytes) over +-180 degrees.
        /// </summary>
        public static Angle To23SignedAngle(byte[] data, int offset) =>
            Angle.FromDegrees(Signed(data, offset, 23) * 180.0 / (1 << 22));

        // Angle rates: 23-bit two's complement over +-180 degrees a second.
        public static AngularVelocity ToAngleRate(byte[] data, int offset) =>
            AngularVelocity.FromDegreesPerSecond(Signed(data, offset, 23) * 180.0 / (1 << 22));

        // Own ship speed: two's complement (astern negative), 0.01 knot a count.
        public static Speed ToOwnShipSpeed(byte[] data, int offset) => Speed.FromKnots(Signed(data, offset) * 0.01);

        // Distance run: unsigned, 0.01 nautical mile a count.
        public static Length ToDistance(byte[] data, int offset) => Length.FromMetres(Unsigned(data, offset) * 0.01 * 1852.0);

        // Water depth: unsigned, 0.1 m a count.
        public static Length ToWaterDepth(byte[] data, int offset) => Length.FromMetres(Unsigned(data, offset) * 0.1);

        // Wind direction: unsigned 16 bits over 0 to 360 degrees.
        public static Angle ToWindDirection(byte[] data, int offset) => Angle.FromDegrees(Unsigned(data, offset, 2) * 360.0 / 65536.0);

        // Wind speed: unsigned, 0.1 m/s a count.
        public static Speed ToWindSpeed(byte[] data, int offset) => Speed.FromMetersPerSecond(Unsigned(data, offset, 2) * 0.1);

        public static Angle GetRightAngle(byte[] data, RudderType rudderType) => ToSteeringAngle(data, (int)FieldOffsets.RightRudderAngle, rudderType);

        public static Angle GetLeftAngle(byte[] data, RudderType rudderType) => ToSteeringAngle(data, (int)FieldOffsets.LeftRudderAngle, rudderType);

        // A rudder angle is two's complement over +-180 degrees; a pod turns all round, unsigned over 0 to 360.
        private static Angle ToSteeringAngle(byte[] data, int offset, RudderType rudderType)
        {
            switch (rudderType)
            {
                case RudderType.Rudder:
                    return Angle.FromDegrees(Signed(data, offset, 16) * 180.0 / 32768.0);
                case RudderType.Pod:
                    return Angle.FromDegrees(Unsigned(data, offset, 2) * 360.0 / 65536.0);
                default:
                    return Angle.Invalid;
            }
        }
    }
}
