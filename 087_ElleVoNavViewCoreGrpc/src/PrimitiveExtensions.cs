#pragma warning disable 0105 // Restate of global uisngs, which some editors report a problem with
using ElleVo.Common.Units;
using System;
#pragma warning restore 0105
namespace ElleVo.NavViewCore.Grpc
{
    /// <summary>
    /// Each quantity type passes through the same unit in both directions, so a value written out
    /// as metres is read back with FromMetres, and a round trip keeps the number unchanged.
    /// </summary>
    internal static class PrimitiveExtensions
    {
        // ReSharper disable MemberHidesStaticFromOuterClass

        #region Types from the units domain

        #region Lengths

        public static double ToDoubleValue(this Length value) => value.Metres;

        /// <summary>
        /// Invalid maps to null, so Length.Invalid gives null while a valid 12 m gives 12.0.
        /// </summary>
        public static double? ToNullableDoubleValue(this Length value)
        {
            return !value.IsValid ? null : value.Metres;
        }

        /// <summary>
        /// HasValue is tested first because reading Value on an empty Nullable throws; both an
        /// absent and an invalid Length give null.
        /// </summary>
        public static double? ToNullableDoubleValue(this Length? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.Metres;
        }

        public static Length ToLength(this double value) => Length.FromMetres(value);

        /// <summary>
        /// Null maps to Length.Invalid rather than to a zero length, so ToNullableDoubleValue turns
        /// the result back into null and a missing value survives a round trip.
        /// </summary>
        public static Length ToLength(this double? value)
        {
            return !value.HasValue ? Length.Invalid : Length.FromMetres(value);
        }

        /// <summary>
        /// Unlike ToLength, null stays null here, so the caller chooses between "absent" (null) and
        /// "present but invalid" (Length.Invalid).
        /// </summary>
        public static Length? ToNullableLength(this double? value)
        {
            return !value.HasValue ? null : Length.FromMetres(value);
        }

        #endregion Lengths

        #region Angles

        /// <summary>
        /// Returns decimal degrees, not radians, and skips the IsValid check, in the same way as
        /// the Length overload.
        /// </summary>
        public static double ToDoubleValue(this Angle value) => value.DecimalDegrees;

        /// <summary>
        /// For example, Angle.Invalid gives null, and a valid angle of 90 degrees gives 90.0.
        /// </summary>
        public static double? ToNullableDoubleValue(this Angle value)
        {
            return !value.IsValid ? null : value.DecimalDegrees;
        }

        public static double? ToNullableDoubleValue(this Angle? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.DecimalDegrees;
        }

        public static Angle ToAngle(this double value) => Angle.FromDegrees(value);

        /// <summary>
        /// Null becomes Angle.Invalid; any number, including values outside 0 to 360, is passed
        /// unchanged to Angle.FromDegrees.
        /// </summary>
        public static Angle ToAngle(this double? value)
        {
            return !value.HasValue ? Angle.Invalid : Angle.FromDegrees(value.Value);
        }

        /// <summary>
        /// Null stays null, so ToNullableAngle(null) gives null while ToAngle(null) gives
        /// Angle.Invalid.
        /// </summary>
        public static Angle? ToNullableAngle(this double? value)
        {
            return !value.HasValue ? null : Angle.FromDegrees(value.Value);
        }

        #endregion Angles

        #region Latitude

        /// <summary>
        /// Works like the Angle converter and gives signed decimal degrees with no validity check.
        /// </summary>
        public static double ToDoubleValue(this Latitude value) => value.DecimalDegrees;

        /// <summary>
        /// Takes only a nullable Latitude, and null and invalid both become null.
        /// </summary>
        public static double? ToNullableDoubleValue(this Latitude? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.DecimalDegrees;
        }

        /// <summary>
        /// The (double) cast is reached only after HasValue is checked, so it cannot throw on null.
        /// </summary>
        public static Latitude ToLatitude(this double? value)
        {
            return !value.HasValue ? Latitude.Invalid : Latitude.FromDegrees((double)value);
        }

        public static Latitude? ToNullableLatitude(this double? value)
        {
            return !value.HasValue ? null : Latitude.FromDegrees((double)value);
        }

        #endregion Latitude

        #region Longitude

        /// <summary>
        /// Gives signed decimal degrees with no validity check, in the same way as Latitude.
        /// </summary>
        public static double ToDoubleValue(this Longitude value) => value.DecimalDegrees;

        public static double? ToNullableDoubleValue(this Longitude value)
        {
            return !value.IsValid ? null : value.DecimalDegrees;
        }

        public static double? ToNullableDoubleValue(this Longitude? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.DecimalDegrees;
        }

        /// <summary>
        /// Null becomes Longitude.Invalid; otherwise the degrees go straight to
        /// Longitude.FromDegrees.
        /// </summary>
        public static Longitude ToLongitude(this double? value)
        {
            return !value.HasValue ? Longitude.Invalid : Longitude.FromDegrees((double)value);
        }

        /// <summary>
        /// Null stays null, and the cast runs only when a value is present.
        /// </summary>
        public static Longitude? ToNullableLongitude(this double? value)
        {
            return !value.HasValue ? null : Longitude.FromDegrees((double)value);
        }

        #endregion Longitude

        #region Velocities

        /// <summary>
        /// The wire unit is metres per second; for example, a speed of 10 m/s gives 10.0.
        /// </summary>
        public static double ToDoubleValue(this Speed value) => value.MetresPerSecond;

        public static double? ToNullableDoubleValue(this Speed value)
        {
            return !value.IsValid ? null : value.MetresPerSecond;
        }

        public static double? ToNullableDoubleValue(this Speed? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.MetresPerSecond;
        }

        public static Speed ToSpeed(this double value) => Speed.FromMetersPerSecond(value);

        /// <summary>
        /// Null maps to Speed.Invalid, so that reading an unset field yields a quantity that
        /// ToNullableDoubleValue turns back into null.
        /// </summary>
        public static Speed ToSpeed(this double? value)
        {
            return !value.HasValue ? Speed.Invalid : Speed.FromMetersPerSecond(value.Value);
        }

        public static Speed? ToNullableSpeed(this double? value)
        {
            return !value.HasValue ? null : Speed.FromMetersPerSecond(value.Value);
        }

        #endregion Velocities

        #region AccelerationTypes

        /// <summary>
        /// The wire unit is metres per second squared, read without a validity check.
        /// </summary>
        public static double ToDoubleValue(this LinearAcceleration value) => value.MetresPerSecond2;

        public static double? ToNullableDoubleValue(this LinearAcceleration value)
        {
            return !value.IsValid ? null : value.MetresPerSecond2;
        }

        public static double? ToNullableDoubleValue(this LinearAcceleration? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.MetresPerSecond2;
        }

        /// <summary>
        /// Null becomes LinearAcceleration.Invalid, and any other number is taken as metres per
        /// second squared.
        /// </summary>
        public static LinearAcceleration ToLinearAcceleration(this double? value)
        {
            return !value.HasValue ? LinearAcceleration.Invalid : LinearAcceleration.FromMetresPerSecond2(value.Value);
        }

        /// <summary>
        /// The ternary is reversed compared with the earlier regions but behaves the same: null in
        /// gives null out.
        /// </summary>
        public static LinearAcceleration? ToNullableLinearAcceleration(this double? value)
        {
            return value.HasValue ? LinearAcceleration.FromMetresPerSecond2(value.Value) : null;
        }

        #endregion AccelerationTypes

        #region Angular/Radial Velocities

        /// <summary>
        /// The wire unit is radians per second, unlike Angle, which uses degrees; mixing the two
        /// would scale a value by about 57.3.
        /// </summary>
        public static double ToDoubleValue(this AngularVelocity value) => value.RadiansPerSecond;

        public static double? ToNullableDoubleValue(this AngularVelocity value)
        {
            return !value.IsValid ? null : value.RadiansPerSecond;
        }

        public static double? ToNullableDoubleValue(this AngularVelocity? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.RadiansPerSecond;
        }

        /// <summary>
        /// Null becomes AngularVelocity.Invalid, and a number is read as radians per second.
        /// </summary>
        public static AngularVelocity ToAngularVelocity(this double? value)
        {
            return !value.HasValue ? AngularVelocity.Invalid : AngularVelocity.FromRadiansPerSecond(value.Value);
        }

        public static AngularVelocity? ToNullableAngularVelocity(this double? value)
        {
            return value.HasValue ? AngularVelocity.FromRadiansPerSecond(value.Value) : null;
        }

        #endregion Angular/Radial Velocities

        #region Angular/Radial Accelerations

        /// <summary>
        /// The wire unit is radians per second squared, read without a validity check.
        /// </summary>
        public static double ToDoubleValue(this AngularAcceleration value) => value.RadiansPerSecond2;

        public static double? ToNullableDoubleValue(this AngularAcceleration value)
        {
            return !value.IsValid ? null : value.RadiansPerSecond2;
        }

        public static double? ToNullableDoubleValue(this AngularAcceleration? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.RadiansPerSecond2;
        }

        /// <summary>
        /// Null becomes AngularAcceleration.Invalid, and a number is read as radians per second
        /// squared.
        /// </summary>
        public static AngularAcceleration ToAngularAcceleration(this double? value)
        {
            return !value.HasValue ? AngularAcceleration.Invalid : AngularAcceleration.FromRadiansPerSecond2(value.Value);
        }

        public static AngularAcceleration? ToNullableAngularAcceleration(this double? value)
        {
            return value.HasValue ? AngularAcceleration.FromRadiansPerSecond2(value.Value) : null;
        }

        #endregion Angular/Radial Accelerations

        #region Electrical Conductivity

        /// <summary>
        /// The wire unit is siemens per metre.
        /// </summary>
        public static double ToDoubleValue(this Conductivity value) => value.SiemensPerMetre;

        public static double? ToNullableDoubleValue(this Conductivity value)
        {
            return !value.IsValid ? null : value.SiemensPerMetre;
        }

        public static double? ToNullableDoubleValue(this Conductivity? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.SiemensPerMetre;
        }

        public static Conductivity ToConductivity(this double value) => Conductivity.FromSiemensPerMetre(value);

        /// <summary>
        /// Null becomes Conductivity.Invalid, so an unset field is not mistaken for zero
        /// conductivity.
        /// </summary>
        public static Conductivity ToConductivity(this double? value)
        {
            return !value.HasValue ? Conductivity.Invalid : Conductivity.FromSiemensPerMetre(value.Value);
        }

        public static Conductivity? ToNullableConductivity(this double? value)
        {
            return value.HasValue ? Conductivity.FromSiemensPerMetre(value.Value) : null;
        }

        #endregion Electrical Conductivity

        #region Torque

        /// <summary>
        /// The wire unit is newton metres.
        /// </summary>
        public static double ToDoubleValue(this Torque value) => value.NewtonMetres;

        public static double? ToNullableDoubleValue(this Torque value)
        {
            return !value.IsValid ? null : value.NewtonMetres;
        }

        public static double? ToNullableDoubleValue(this Torque? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.NewtonMetres;
        }

        public static Torque ToTorque(this double value) => Torque.FromNewtonMetres(value);

        /// <summary>
        /// Null becomes Torque.Invalid, and a number is read as newton metres.
        /// </summary>
        public static Torque ToTorque(this double? value)
        {
            return !value.HasValue ? Torque.Invalid : Torque.FromNewtonMetres(value.Value);
        }

        public static Torque? ToNullableTorque(this double? value)
        {
            return value.HasValue ? Torque.FromNewtonMetres(value.Value) : null;
        }

        #endregion Torque

        #region Force

        /// <summary>
        /// The wire unit is newtons, and the reverse methods below use Force.FromNewton.
        /// </summary>
        public static double ToDoubleValue(this Force value) => value.Newtons;

        public static double? ToNullableDoubleValue(this Force value)
        {
            return !value.IsValid ? null : value.Newtons;
        }

        public static double? ToNullableDoubleValue(this Force? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.Newtons;
        }

        public static Force ToForce(this double value) => Force.FromNewton(value);

        /// <summary>
        /// Null becomes Force.Invalid, and a number is read as newtons.
        /// </summary>
        public static Force ToForce(this double? value)
        {
            return !value.HasValue ? Force.Invalid : Force.FromNewton(value.Value);
        }

        public static Force? ToNullableForce(this double? value)
        {
            return value.HasValue ? Force.FromNewton(value.Value) : null;
        }

        #endregion Force

        #region Pressure

        /// <summary>
        /// The wire unit is pascals, not kilopascals or bar; for example, 101325 Pa gives 101325.0.
        /// </summary>
        public static double ToDoubleValue(this Pressure value) => value.Pascals;

        public static double? ToNullableDoubleValue(this Pressure value)
        {
            return !value.IsValid ? null : value.Pascals;
        }

        public static double? ToNullableDoubleValue(this Pressure? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.Pascals;
        }

        public static Pressure ToPressure(this double value) => Pressure.FromPascals(value);

        /// <summary>
        /// Null becomes Pressure.Invalid, and a number is read as pascals.
        /// </summary>
        public static Pressure ToPressure(this double? value)
        {
            return !value.HasValue ? Pressure.Invalid : Pressure.FromPascals(value.Value);
        }

        public static Pressure? ToNullablePressure(this double? value)
        {
            return value.HasValue ? Pressure.FromPascals(value.Value) : null;
        }

        #endregion Pressure

        #region Density

        /// <summary>
        /// The wire unit is kilograms per cubic metre.
        /// </summary>
        public static double ToDoubleValue(this Density value) => value.KilogramsPerCubicMetre;

        public static double? ToNullableDoubleValue(this Density value)
        {
            return !value.IsValid ? null : value.KilogramsPerCubicMetre;
        }

        public static double? ToNullableDoubleValue(this Density? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.KilogramsPerCubicMetre;
        }

        public static Density ToDensity(this double value) => Density.FromKilogramsPerCubicMetre(value);

        /// <summary>
        /// Null becomes Density.Invalid, and a number is read as kilograms per cubic metre.
        /// </summary>
        public static Density ToDensity(this double? value)
        {
            return !value.HasValue ? Density.Invalid : Density.FromKilogramsPerCubicMetre(value.Value);
        }

        public static Density? ToNullableDensity(this double? value)
        {
            return value.HasValue ? Density.FromKilogramsPerCubicMetre(value.Value) : null;
        }

        #endregion Density

        #region Temperature

        /// <summary>
        /// The wire unit is kelvin, so 20 °C goes out as 293.15.
        /// </summary>
        public static double ToDoubleValue(this Temperature value) => value.Kelvin;

        public static double? ToNullableDoubleValue(this Temperature value)
        {
            return !value.IsValid ? null : value.Kelvin;
        }

        public static double? ToNullableDoubleValue(this Temperature? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.Kelvin;
        }

        public static Temperature ToTemperature(this double value) => Temperature.FromKelvin(value);

        /// <summary>
        /// Null becomes Temperature.Invalid, and a number is read as kelvin, not Celsius.
        /// </summary>
        public static Temperature ToTemperature(this double? value)
        {
            return !value.HasValue ? Temperature.Invalid : Temperature.FromKelvin(value.Value);
        }

        public static Temperature? ToNullableTemperature(this double? value)
        {
            return value.HasValue ? Temperature.FromKelvin(value.Value) : null;
        }

        #endregion Temperature

        #region Area

        /// <summary>
        /// The wire unit is square metres.
        /// </summary>
        public static double ToDoubleValue(this Area value) => value.SquareMetres;

        public static double? ToNullableDoubleValue(this Area value)
        {
            return !value.IsValid ? null : value.SquareMetres;
        }

        public static double? ToNullableDoubleValue(this Area? value)
        {
            return !value.HasValue || !value.Value.IsValid ? null : value.Value.SquareMetres;
        }

        /// <summary>
        /// Null becomes Area.Invalid, and a number is read as square metres.
        /// </summary>
        public static Area ToArea(this double? value)
        {
            return !value.HasValue ? Area.Invalid : Area.FromSquareMetres(value.Value);
        }

        public static Area? ToNullableArea(this double? value)
        {
            return value.HasValue ? Area.FromSquareMetres(value.Value) : null;
        }

        #endregion Area

        #endregion Types from the units domain

        #region Types from the global namespace

        #region DateTime

        /// <summary>
        /// gets the minimum value for a datetime, this is used to work out
        /// of the datetime has been initialised with a value to avoid null as null is required for empty numerics
        /// </summary>
        public static DateTime MinDateTime => new DateTime(0001, 1, 1, 0, 0, 0);

        /// <summary>
        /// gets the maximum value for a datetime, this is used to work out
        /// if the datetime has been initialised with a value to avoid null as null is required for empty numerics
        /// </summary>
        public static DateTime MaxDateTime => new DateTime(9999, 12, 31, 23, 59, 59, 999);

        /// <summary>
        /// Despite the name, this returns a DateTime converted to UTC, not a double. A Local value
        /// is shifted by the machine's offset, and an Unspecified value is treated as local and
        /// shifted too. For example, 10:00 Local at UTC+2 gives 08:00 Utc.
        /// </summary>
        public static DateTime ToDoubleValue(this DateTime value) => value.ToUniversalTime();

        public static DateTime? ToNullableDoubleValue(this DateTime? value)
        {
            return value == null ? value : value.Value.ToDoubleValue();
        }

        public static DateTime ToDateTime(this DateTime value) => DateTime.SpecifyKind(value, DateTimeKind.Utc);

        /// <summary>
        /// Null passes through; otherwise the value is relabelled as Utc without any shift.
        /// </summary>
        public static DateTime? ToDateTime(this DateTime? value)
        {
            return value == null ? value : value.Value.ToDateTime();
        }

        #endregion DateTime

        #region TimeSpan

        /// <summary>
        /// Returns total seconds, including the fraction, and is never null despite the nullable
        /// return type; for example, 1 minute 30.5 seconds gives 90.5.
        /// </summary>
        public static double? ToNullableDoubleValue(this TimeSpan value) => value.TotalSeconds;

        /// <summary>
        /// The reverse of the seconds encoding: 90.5 gives 00:01:30.5, and null stays null. As with
        /// TimeSpan.FromSeconds, NaN or out-of-range numbers throw.
        /// </summary>
        public static TimeSpan? ToTimeSpan(this double? value)
        {
            return value == null ? null : TimeSpan.FromSeconds((double)value);
        }

        #endregion TimeSpan

        #endregion Types from the global namespace

        // ReSharper restore MemberHidesStaticFromOuterClass
    }
}
