/*
 * Converts the unit-typed quantities from ElleVo.Common.Units, plus DateTime and TimeSpan, to and
 * from the plain double and DateTime values used for protobuf fields. Each quantity is written as
 * a double in one fixed base unit. A missing or invalid quantity is stored as the sentinel
 * double.MinValue. Reading goes back through HasValue: the sentinel becomes the type's Invalid
 * value, or null for the nullable readers. Every other double is passed to the matching From
 * factory.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Protobuf
{
    internal static class PrimitiveExtensions
    {
        /// <summary>
        /// The shared sentinel for a missing double. It is a getter, so each read returns
        /// double.MinValue directly rather than a stored field.
        /// </summary>
        public static double DefaultDouble => double.MinValue;

        /// <summary>
        /// The comparison is exact. NaN, infinities and every other double count as present and
        /// reach the unit factories unchanged. A genuine reading equal to double.MinValue reads
        /// back as missing.
        /// </summary>
        public static bool HasValue(this double value) => value != double.MinValue;

        /// <summary>
        /// Float fields use their own sentinel, float.MinValue. A float widened to double keeps
        /// that value, so it never equals double.MinValue and would not be caught by the double
        /// overload.
        /// </summary>
        public static bool HasValue(this float value) => value != float.MinValue;

        /// <summary>
        /// The quantity's own IsValid flag chooses the branch. For example, a valid 5 m length
        /// writes 5.0, while Length.Invalid writes double.MinValue.
        /// </summary>
        public static double ToProtobufValue(this Length value) => value.IsValid ? value.Metres : DefaultDouble;

        /// <summary>
        /// A null input and a present-but-invalid input both write the same sentinel. On the wire
        /// the two cases cannot be told apart.
        /// </summary>
        public static double ToNullableProtobufValue(this Length? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.Metres;

        /// <summary>
        /// Mirror of the writer above: 5.0 reads back as Length.FromMetres(5), and the sentinel
        /// reads back as Length.Invalid.
        /// </summary>
        public static Length ToLengthFromProtobufValue(this double value) => HasValue(value) ? Length.FromMetres(value) : Length.Invalid;

        /// <summary>
        /// Here the sentinel becomes null, not Length.Invalid. A round trip of an invalid Length
        /// through the nullable pair therefore returns null.
        /// </summary>
        public static Length? ToNullableLengthFromProtobufValue(this double value) => HasValue(value) ? Length.FromMetres(value) : null;

        /// <summary>
        /// Angles are written in decimal degrees. A right angle, for example, is stored as 90.0.
        /// </summary>
        public static double ToProtobufValue(this Angle value) => value.IsValid ? value.DecimalDegrees : DefaultDouble;

        /// <summary>
        /// Although the return type is nullable, both branches produce a double. A null input
        /// therefore gives the sentinel, not null.
        /// </summary>
        public static double? ToNullableProtobufValue(this Angle? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.DecimalDegrees;

        public static Angle ToAngleFromProtobufValue(this double value) => HasValue(value) ? Angle.FromDegrees(value) : Angle.Invalid;

        public static Angle? ToNullableAngleFromProtobufValue(this double value) => HasValue(value) ? Angle.FromDegrees(value) : null;

        /// <summary>
        /// Latitude and longitude follow the same degree encoding as Angle. Any range checks belong
        /// to the unit types' own factories.
        /// </summary>
        public static double ToProtobufValue(this Latitude value) => value.IsValid ? value.DecimalDegrees : DefaultDouble;

        public static double? ToNullableProtobufValue(this Latitude? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.DecimalDegrees;

        public static Latitude ToLatitudeFromProtobufValue(this double value) => HasValue(value) ? Latitude.FromDegrees(value) : Latitude.Invalid;

        public static Latitude? ToNullableLatitudeFromProtobufValue(this double value) => HasValue(value) ? Latitude.FromDegrees(value) : null;

        public static double ToProtobufValue(this Longitude value) => value.IsValid ? value.DecimalDegrees : DefaultDouble;

        public static double? ToNullableProtobufValue(this Longitude? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.DecimalDegrees;

        public static Longitude ToLongitudeFromProtobufValue(this double value) => HasValue(value) ? Longitude.FromDegrees(value) : Longitude.Invalid;

        public static Longitude? ToNullableLongitudeFromProtobufValue(this double value) => HasValue(value) ? Longitude.FromDegrees(value) : null;

        /// <summary>
        /// Speed is stored in metres per second. For example, 36 km/h is stored as 10.0.
        /// </summary>
        public static double ToProtobufValue(this Speed value) => value.IsValid ? value.MetresPerSecond : DefaultDouble;

        public static double? ToNullableProtobufValue(this Speed? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.MetresPerSecond;

        public static Speed ToSpeedFromProtobufValue(this double value) => HasValue(value) ? Speed.FromMetersPerSecond(value) : Speed.Invalid;

        public static Speed? ToNullableSpeedFromProtobufValue(this double value) => HasValue(value) ? Speed.FromMetersPerSecond(value) : null;

        public static double ToProtobufValue(this LinearAcceleration value) => value.IsValid ? value.MetresPerSecond2 : DefaultDouble;

        public static double? ToNullableProtobufValue(this LinearAcceleration? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.MetresPerSecond2;

        public static LinearAcceleration ToLinearAccelerationFromProtobufValue(this double value) => HasValue(value) ? LinearAcceleration.FromMetresPerSecond2(value) : LinearAcceleration.Invalid;

        public static LinearAcceleration? ToNullableLinearAccelerationFromProtobufValue(this double value) => HasValue(value) ? LinearAcceleration.FromMetresPerSecond2(value) : null;

        /// <summary>
        /// Rotation rates are stored in radians, unlike Angle, which uses degrees. A turn rate of
        /// 180 degrees per second is stored as about 3.1416.
        /// </summary>
        public static double ToProtobufValue(this AngularVelocity value) => value.IsValid ? value.RadiansPerSecond : DefaultDouble;

        public static double? ToNullableProtobufValue(this AngularVelocity? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.RadiansPerSecond;

        public static AngularVelocity ToAngularVelocityFromProtobufValue(this double value) => HasValue(value) ? AngularVelocity.FromRadiansPerSecond(value) : AngularVelocity.Invalid;

        public static AngularVelocity? ToNullableAngularVelocityFromProtobufValue(this double value) => HasValue(value) ? AngularVelocity.FromRadiansPerSecond(value) : null;

        public static double ToProtobufValue(this AngularAcceleration value) => value.IsValid ? value.RadiansPerSecond2 : DefaultDouble;

        public static double? ToNullableProtobufValue(this AngularAcceleration? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.RadiansPerSecond2;

        public static AngularAcceleration ToAngularAccelerationFromProtobufValue(this double value) => HasValue(value) ? AngularAcceleration.FromRadiansPerSecond2(value) : AngularAcceleration.Invalid;

        public static AngularAcceleration? ToNullableAngularAccelerationFromProtobufValue(this double value) => HasValue(value) ? AngularAcceleration.FromRadiansPerSecond2(value) : null;

        public static double ToProtobufValue(this Conductivity value) => value.IsValid ? value.SiemensPerMetre : DefaultDouble;

        public static double? ToNullableProtobufValue(this Conductivity? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.SiemensPerMetre;

        public static Conductivity ToConductivityFromProtobufValue(this double value) => HasValue(value) ? Conductivity.FromSiemensPerMetre(value) : Conductivity.Invalid;

        public static Conductivity? ToNullableConductivityFromProtobufValue(this double value) => HasValue(value) ? Conductivity.FromSiemensPerMetre(value) : null;

        public static double ToProtobufValue(this Torque value) => value.IsValid ? value.NewtonMetres : DefaultDouble;

        public static double? ToNullableProtobufValue(this Torque? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.NewtonMetres;

        public static Torque ToTorqueFromProtobufValue(this double value) => HasValue(value) ? Torque.FromNewtonMetres(value) : Torque.Invalid;

        public static Torque? ToNullableTorqueFromProtobufValue(this double value) => HasValue(value) ? Torque.FromNewtonMetres(value) : null;

        public static double ToProtobufValue(this Force value) => value.IsValid ? value.Newtons : DefaultDouble;

        public static double? ToNullableProtobufValue(this Force? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.Newtons;

        public static Force ToForceFromProtobufValue(this double value) => HasValue(value) ? Force.FromNewton(value) : Force.Invalid;

        public static Force? ToNullableForceFromProtobufValue(this double value) => HasValue(value) ? Force.FromNewton(value) : null;

        public static double ToProtobufValue(this Pressure value) => value.IsValid ? value.Pascals : DefaultDouble;

        public static double? ToNullableProtobufValue(this Pressure? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.Pascals;

        public static Pressure ToPressureFromProtobufValue(this double value) => HasValue(value) ? Pressure.FromPascals(value) : Pressure.Invalid;

        public static Pressure? ToNullablePressureFromProtobufValue(this double value) => HasValue(value) ? Pressure.FromPascals(value) : null;

        public static double ToProtobufValue(this Density value) => value.IsValid ? value.KilogramsPerCubicMetre : DefaultDouble;

        public static double? ToNullableProtobufValue(this Density? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.KilogramsPerCubicMetre;

        public static Density ToDensityFromProtobufValue(this double value) => HasValue(value) ? Density.FromKilogramsPerCubicMetre(value) : Density.Invalid;

        public static Density? ToNullableDensityFromProtobufValue(this double value) => HasValue(value) ? Density.FromKilogramsPerCubicMetre(value) : null;

        /// <summary>
        /// Temperature is stored in kelvin. For example, 20 °C is stored as 293.15.
        /// </summary>
        public static double ToProtobufValue(this Temperature value) => value.IsValid ? value.Kelvin : DefaultDouble;

        public static double? ToNullableProtobufValue(this Temperature? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.Kelvin;

        public static Temperature ToTemperatureFromProtobufValue(this double value) => HasValue(value) ? Temperature.FromKelvin(value) : Temperature.Invalid;

        public static Temperature? ToNullableTemperatureFromProtobufValue(this double value) => HasValue(value) ? Temperature.FromKelvin(value) : null;

        public static double ToProtobufValue(this Area value) => value.IsValid ? value.SquareMetres : DefaultDouble;

        public static double? ToNullableProtobufValue(this Area? value) => value == null || !value.Value.IsValid ? DefaultDouble : value.Value.SquareMetres;

        public static Area ToAreaFromProtobufValue(this double value) => HasValue(value) ? Area.FromSquareMetres(value) : Area.Invalid;

        public static Area? ToNullableAreaFromProtobufValue(this double value) => HasValue(value) ? Area.FromSquareMetres(value) : null;

        /// <summary>
        /// Built anew on each read, with Kind Unspecified.
        /// </summary>
        public static DateTime MinProtobufDateTime => new DateTime(1, 1, 1, 0, 0, 0);

        /// <summary>
        /// The upper bound is 23:59:59.999 on the last day of year 9999, also with Kind
        /// Unspecified.
        /// </summary>
        public static DateTime MaxProtobufDateTime => new DateTime(9999, 12, 31, 23, 59, 59, 999);

        /// <summary>
        /// ToUniversalTime leaves a Utc value unchanged. It shifts a Local value by the local
        /// offset, and it treats an Unspecified value as local time before shifting it.
        /// </summary>
        public static DateTime ToProtobufValue(this DateTime value) => value.ToUniversalTime();

        /// <summary>
        /// Null passes through unchanged. Otherwise the non-nullable overload does the UTC
        /// conversion.
        /// </summary>
        public static DateTime? ToNullableProtobufValue(this DateTime? value) => value == null ? value : value.Value.ToProtobufValue();

        /// <summary>
        /// SpecifyKind only relabels the value as Utc. The ticks are not shifted, so 12:00 read
        /// from a field stays 12:00, now marked as UTC.
        /// </summary>
        public static DateTime ToDateTimeFromProtobufValue(this DateTime value) => DateTime.SpecifyKind(value, DateTimeKind.Utc);

        /// <summary>
        /// Null stays null. A present value is relabelled as Utc by the overload above.
        /// </summary>
        public static DateTime? ToDateTimeFromProtobufValue(this DateTime? value) => value == null ? value : value.Value.ToDateTimeFromProtobufValue();

        /// <summary>
        /// Written as whole and fractional seconds. For example, 1.5 seconds is stored as 1.5.
        /// </summary>
        public static double ToProtobufValue(this TimeSpan value) => value.TotalSeconds;

        /// <summary>
        /// Durations have no sentinel check, so every double is converted. A value outside
        /// TimeSpan's range makes FromSeconds throw OverflowException.
        /// </summary>
        public static TimeSpan ToTimeSpanFromProtobufValue(this double value) => TimeSpan.FromSeconds(value);
    }
}
