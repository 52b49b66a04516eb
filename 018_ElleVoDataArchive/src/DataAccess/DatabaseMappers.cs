/*
 * Converts unit-bearing quantities (lengths, angles, coordinates, speeds, accelerations,
 * conductivity, torque, force, pressure, density, temperature) to and from plain double columns in
 * one fixed unit each. It also moves DateTime values to UTC on write and marks them UTC on read,
 * stores TimeSpan as seconds, and maps between database observation entity types, core observation
 * types and DbObservationType values. Each quantity has a write side and a read side. On write,
 * ToDbValue returns the raw number and ToNullableDbValue turns an invalid or missing quantity into
 * null. On read, the From methods rebuild the quantity, and a null column becomes the type's
 * Invalid value or, in the ToNullable variants, stays null. A value round-trips only because each
 * write and read pair uses the same unit, so changing one side means changing its partner. The
 * observation helpers all search one static table.
 */
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Data.Entity.Spatial;
using System.Linq;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.DataArchive.DataAccess
{
    /// <summary>
    /// Every member is a static extension or lookup with no shared mutable state. The only static
    /// data are the read-only table and the two DateTime bounds, all set once at type
    /// initialisation.
    /// </summary>
    public static class DatabaseMappers
    {
        #region Length mappers

        /// <summary>
        /// Writes the length in metres. ToLengthFromDbValue reads it back with FromMetres, so 1.5 m
        /// is stored as 1.5 and rebuilt as 1.5 m.
        /// </summary>
        public static double ToDbValue(this Length value)
        {
            return value.Metres;
        }

        /// <summary>
        /// An invalid Length is written as null rather than as whatever number Metres would give,
        /// so a nullable column never holds a meaningless number for it.
        /// </summary>
        public static double? ToNullableDbValue(this Length value)
        {
            return value.IsValid ? (double?)value.Metres : default;
        }

        /// <summary>
        /// The null-conditional gives null for a missing value, and comparing with true makes that
        /// case false without throwing. So both a null Length? and one whose IsValid is false are
        /// written as null.
        /// </summary>
        public static double? ToNullableDbValue(this Length? value)
        {
            return value?.IsValid == true ? (double?)value.Value.Metres : default;
        }

        /// <summary>
        /// No validity check is made on read: any stored number is passed straight to FromMetres.
        /// </summary>
        public static Length ToLengthFromDbValue(this double value)
        {
            return Length.FromMetres(value);
        }

        /// <summary>
        /// Counterpart of ToNullableDbValue(Length). A null column reads back as Length.Invalid, so
        /// callers get a non-nullable Length instead of a null.
        /// </summary>
        public static Length ToLengthFromDbValue(this double? value)
        {
            return value.HasValue ? Length.FromMetres(value.Value) : Length.Invalid;
        }

        /// <summary>
        /// Counterpart of ToNullableDbValue(Length?). A null column stays null here instead of
        /// becoming Length.Invalid.
        /// </summary>
        public static Length? ToNullableLengthFromDbValue(this double? value)
        {
            return value.HasValue ? Length.FromMetres(value.Value) : new Length?();
        }

        #endregion //Length mappers

        #region Angle mappers

        /// <summary>
        /// Angles are stored in decimal degrees and rebuilt with FromDegrees, so 90 degrees is
        /// stored as 90.0. Angular velocity and acceleration below use radians instead, so the two
        /// kinds of column do not share a unit.
        /// </summary>
        public static double ToDbValue(this Angle value)
        {
            return value.DecimalDegrees;
        }

        /// <summary>
        /// As with Length, an invalid angle is written as null.
        /// </summary>
        public static double? ToNullableDbValue(this Angle value)
        {
            return value.IsValid ? (double?)value.DecimalDegrees : default;
        }

        public static Angle ToAngleFromDbValue(this double value)
        {
            return Angle.FromDegrees(value);
        }

        /// <summary>
        /// A null column becomes Angle.Invalid, matching what the nullable writer produced for an
        /// invalid angle.
        /// </summary>
        public static Angle ToAngleFromDbValue(this double? value)
        {
            return value.HasValue ? Angle.FromDegrees(value.Value) : Angle.Invalid;
        }

        #endregion //Angle mappers

        #region Latitude mappers

        /// <summary>
        /// Latitude uses decimal degrees like Angle. These separate overloads keep the Latitude
        /// type on read instead of returning a generic Angle.
        /// </summary>
        public static double ToDbValue(this Latitude value)
        {
            return value.DecimalDegrees;
        }

        public static double? ToNullableDbValue(this Latitude value)
        {
            return value.IsValid ? (double?)value.DecimalDegrees : default;
        }

        public static Latitude ToLatitudeFromDbValue(this double value)
        {
            return Latitude.FromDegrees(value);
        }

        /// <summary>
        /// A null column reads back as Latitude.Invalid.
        /// </summary>
        public static Latitude ToLatitudeFromDbValue(this double? value)
        {
            return value.HasValue ? Latitude.FromDegrees(value.Value) : Latitude.Invalid;
        }

        #endregion //Latitude mappers

        #region Longitude mappers

        /// <summary>
        /// Longitude is also stored in decimal degrees and rebuilt through FromDegrees on Longitude
        /// itself.
        /// </summary>
        public static double ToDbValue(this Longitude value)
        {
            return value.DecimalDegrees;
        }

        public static double? ToNullableDbValue(this Longitude value)
        {
            return value.IsValid ? (double?)value.DecimalDegrees : default;
        }

        public static Longitude ToLongitudeFromDbValue(this double value)
        {
            return Longitude.FromDegrees(value);
        }

        /// <summary>
        /// A null column reads back as Longitude.Invalid.
        /// </summary>
        public static Longitude ToLongitudeFromDbValue(this double? value)
        {
            return value.HasValue ? Longitude.FromDegrees(value.Value) : Longitude.Invalid;
        }

        #endregion //Longitude mappers

        #region Speed mappers

        /// <summary>
        /// Speed is stored in metres per second and rebuilt with FromMetersPerSecond. Both sides
        /// must stay in that unit for the value to round-trip.
        /// </summary>
        public static double ToDbValue(this Speed value)
        {
            return value.MetresPerSecond;
        }

        public static double? ToNullableDbValue(this Speed value)
        {
            return value.IsValid ? (double?)value.MetresPerSecond : default;
        }

        /// <summary>
        /// A null Speed? and an invalid Speed both become null, as with the Length? overload.
        /// </summary>
        public static double? ToNullableDbValue( this Speed? value )
        {
            return value?.IsValid == true ? (double?)value.Value.MetresPerSecond : default;
        }

        public static Speed ToSpeedFromDbValue( this double value )
        {
            return Speed.FromMetersPerSecond( value );
        }

        public static Speed ToSpeedFromDbValue( this double? value )
        {
            // A null column becomes Speed.Invalid, giving a non-nullable result.
            return value.HasValue ? Speed.FromMetersPerSecond( value.Value ) : Speed.Invalid;
        }

        /// <summary>
        /// A null column stays null, pairing with the Speed? writer above.
        /// </summary>
        public static Speed ? ToNullableSpeedFromDbValue( this double? value )
        {
            return value.HasValue ? Speed.FromMetersPerSecond( value.Value ) : new Speed?();
        }

        #endregion //Speed mappers

        #region LinearAcceleration

        /// <summary>
        /// Linear acceleration is stored in metres per second squared.
        /// </summary>
        public static double ToDbValue( this LinearAcceleration value )
        {
            return value.MetresPerSecond2;
        }

        public static double? ToNullableDbValue( this LinearAcceleration value )
        {
            return value.IsValid ? (double?)value.MetresPerSecond2 : default;
        }

        /// <summary>
        /// A null LinearAcceleration? and an invalid one are both written as null.
        /// </summary>
        public static double? ToNullableDbValue( this LinearAcceleration ? value )
        {
            return value?.IsValid == true ? (double?)value.Value.MetresPerSecond2 : default;
        }

        public static LinearAcceleration ToLinearAccelerationFromDbValue( this double value )
        {
            return LinearAcceleration.FromMetresPerSecond2( value );
        }

        public static LinearAcceleration ToLinearAccelerationFromDbValue( this double? value )
        {
            // A null column becomes LinearAcceleration.Invalid.
            return value.HasValue ? LinearAcceleration.FromMetresPerSecond2( value.Value ) : LinearAcceleration.Invalid;
        }

        public static LinearAcceleration? ToNullableLinearAccelerationFromDbValue( this double? value )
        {
            // A null column stays null, pairing with the nullable writer.
            return value.HasValue ? LinearAcceleration.FromMetresPerSecond2( value.Value ) : new LinearAcceleration?();
        }

        #endregion //LinearAcceleration

        #region AngularVelocity

        /// <summary>
        /// Angular velocity is stored in radians per second, not degrees. Reading with
        /// FromRadiansPerSecond keeps the unit consistent.
        /// </summary>
        public static double ToDbValue( this AngularVelocity value )
        {
            return value.RadiansPerSecond;
        }

        public static double? ToNullableDbValue( this AngularVelocity value )
        {
            return value.IsValid ? (double?)value.RadiansPerSecond : default;
        }

        /// <summary>
        /// A missing value and an invalid one both give null.
        /// </summary>
        public static double? ToNullableDbValue( this AngularVelocity? value )
        {
            return value?.IsValid == true ? (double?)value.Value.RadiansPerSecond : default;
        }


        public static AngularVelocity ToAngularVelocityFromDbValue( this double value )
        {
            return AngularVelocity.FromRadiansPerSecond( value );
        }

        public static AngularVelocity ToAngularVelocityFromDbValue( this double? value )
        {
            // A null column becomes AngularVelocity.Invalid.
            return value.HasValue ? AngularVelocity.FromRadiansPerSecond( value.Value ) : AngularVelocity.Invalid;
        }

        public static AngularVelocity? ToNullableAngularVelocityFromDbValue( this double? value )
        {
            // A null column stays null.
            return value.HasValue ? AngularVelocity.FromRadiansPerSecond( value.Value ) : new AngularVelocity?();
        }


        #endregion //AngularVelocity

        #region AngularAcceleration

        /// <summary>
        /// Angular acceleration is stored in radians per second squared.
        /// </summary>
        public static double ToDbValue( this AngularAcceleration value )
        {
            return value.RadiansPerSecond2;
        }

        public static double? ToNullableDbValue( this AngularAcceleration value )
        {
            return value.IsValid ? (double?)value.RadiansPerSecond2 : default;
        }

        /// <summary>
        /// A missing value and an invalid one both give null.
        /// </summary>
        public static double? ToNullableDbValue( this AngularAcceleration? value )
        {
            return value?.IsValid == true ? (double?)value.Value.RadiansPerSecond2 : default;
        }

        public static AngularAcceleration ToAngularAccelerationFromDbValue( this double value )
        {
            return AngularAcceleration.FromRadiansPerSecond2( value );
        }

        public static AngularAcceleration ToAngularAccelerationFromDbValue( this double? value )
        {
            // A null column becomes AngularAcceleration.Invalid.
            return value.HasValue ? AngularAcceleration.FromRadiansPerSecond2( value.Value ) : AngularAcceleration.Invalid;
        }

        public static AngularAcceleration? ToNullableAngularAccelerationFromDbValue( this double? value )
        {
            // A null column stays null.
            return value.HasValue ? AngularAcceleration.FromRadiansPerSecond2( value.Value ) : new AngularAcceleration?();
        }

        #endregion //AngularAcceleration

        #region Conductivity

        /// <summary>
        /// Conductivity is stored in siemens per metre and rebuilt with FromSiemensPerMetre.
        /// </summary>
        public static double ToDbValue( this Conductivity value )
        {
            return value.SiemensPerMetre;
        }

        public static double? ToNullableDbValue( this Conductivity value )
        {
            return value.IsValid ? (double?)value.SiemensPerMetre : default;
        }

        public static Conductivity ToConductivityFromDbValue( this double value )
        {
            return Conductivity.FromSiemensPerMetre( value );
        }

        /// <summary>
        /// A null column becomes Conductivity.Invalid.
        /// </summary>
        public static Conductivity ToConductivityFromDbValue( this double? value )
        {
            return value.HasValue ? Conductivity.FromSiemensPerMetre( value.Value ) : Conductivity.Invalid;
        }

        #endregion //Conductivity

        #region Torque

        /// <summary>
        /// Torque is stored in newton metres and rebuilt with TorqueUnit.Nm on read.
        /// </summary>
        public static double ToDbValue( this Torque value )
        {
            return value.NewtonMetres;
        }

        public static double? ToNullableDbValue( this Torque value )
        {
            // An invalid torque becomes null instead of a number in newton metres.
            return value.IsValid ? (double?)value.NewtonMetres : default;
        }

        public static Torque ToTorqueFromDbValue( this double value )
        {
            return new Torque( value, TorqueUnit.Nm );
        }

        public static Torque ToTorqueFromDbValue( this double? value )
        {
            // A null column becomes Torque.Invalid. Otherwise the number is taken as newton
            // metres, to match what ToDbValue wrote.
            return value.HasValue ? new Torque( value.Value, TorqueUnit.Nm ) : Torque.Invalid;
        }

        #endregion //Torque

        #region Force

        /// <summary>
        /// Force is stored in newtons and rebuilt through the constructor with ForceUnit.N, so both
        /// sides agree on the unit.
        /// </summary>
        public static double ToDbValue( this Force value )
        {
            return value.Newtons;
        }

        public static double? ToNullableDbValue( this Force value )
        {
            return value.IsValid ? (double?)value.Newtons : default;
        }

        public static Force ToForceFromDbValue( this double value )
        {
            return new Force( value, ForceUnit.N );
        }

        public static Force ToForceFromDbValue( this double? value )
        {
            // A null column becomes Force.Invalid.
            return value.HasValue ? new Force( value.Value, ForceUnit.N ) : Force.Invalid;
        }

        #endregion //Force

        #region Pressure

        /// <summary>
        /// Pressure is stored in pascals and rebuilt with PressureUnit.PA.
        /// </summary>
        public static double ToDbValue( this Pressure value )
        {
            return value.Pascals;
        }

        public static double? ToNullableDbValue( this Pressure value )
        {
            return value.IsValid ? (double?)value.Pascals : default;
        }

        public static Pressure ToPressureFromDbValue( this double value )
        {
            return new Pressure( value, PressureUnit.PA );
        }

        public static Pressure ToPressureFromDbValue( this double? value )
        {
            // A null column becomes Pressure.Invalid.
            return value.HasValue ? new Pressure( value.Value, PressureUnit.PA ) : Pressure.Invalid;
        }

        #endregion //Pressure

        #region Density

        /// <summary>
        /// Density is stored in kilograms per cubic metre.
        /// </summary>
        public static double ToDbValue( this Density value )
        {
            return value.KilogramsPerCubicMetre;
        }

        public static double? ToNullableDbValue( this Density value )
        {
            return value.IsValid ? (double?)value.KilogramsPerCubicMetre : default;
        }

        /// <summary>
        /// A null Density? and an invalid one are both written as null.
        /// </summary>
        public static double? ToNullableDbValue( this Density? value )
        {
            return value?.IsValid == true ? (double?)value.Value.KilogramsPerCubicMetre : default;
        }


        public static Density ToDensityFromDbValue( this double value )
        {
            return Density.FromKilogramsPerCubicMetre( value );
        }

        public static Density ToDensityFromDbValue( this double? value )
        {
            // A null column becomes Density.Invalid.
            return value.HasValue ? Density.FromKilogramsPerCubicMetre( value.Value ) : Density.Invalid;
        }

        public static Density? ToNullableDensityFromDbValue( this double? value )
        {
            // A null column stays null.
            return value.HasValue ? Density.FromKilogramsPerCubicMetre( value.Value ) : new Density?();
        }

        #endregion //Density

        #region Temperature

        /// <summary>
        /// Temperature is stored in kelvin and rebuilt with TemperatureUnit.K, so the column holds
        /// absolute temperatures whatever unit the value was created in.
        /// </summary>
        public static double ToDbValue( this Temperature value )
        {
            return value.Kelvin;
        }

        public static double? ToNullableDbValue( this Temperature value )
        {
            return value.IsValid ? (double?)value.Kelvin : default;
        }

        public static Temperature ToTemperatureFromDbValue( this double value )
        {
            return new Temperature( value, TemperatureUnit.K );
        }

        public static Temperature ToTemperatureFromDbValue( this double? value )
        {
            // A null column becomes Temperature.Invalid.
            return value.HasValue ? new Temperature( value.Value, TemperatureUnit.K ) : Temperature.Invalid;
        }

        #endregion //Temperature

        #region DateTime

        /// <summary>
        /// The lower bound is the first instant of year 1. The upper bound ends at millisecond 999
        /// of the last second of year 9999, so it lies just below DateTime.MaxValue, which carries
        /// further ticks. Both bounds are built without a kind, so their Kind is Unspecified.
        /// </summary>
        public static DateTime MinDbDateTime { get; } = new DateTime( 1, 1, 1, 0, 0, 0 );
        public static DateTime MaxDbDateTime { get; } = new DateTime( 9999, 12, 31, 23, 59, 59, 999 );

        /// <summary>
        /// ToUniversalTime converts Local values, leaves Utc values unchanged and treats
        /// Unspecified values as local. So a Local 10:00 on a machine at UTC+2 is written as 08:00
        /// Utc.
        /// </summary>
        public static DateTime ToDbValue( this DateTime value )
        {
            return value.ToUniversalTime();
        }

        /// <summary>
        /// A null stays null. Otherwise the value goes through the same UTC conversion as the
        /// non-nullable overload.
        /// </summary>
        public static DateTime? ToNullableDbValue( this DateTime? value )
        {
            return value.HasValue ? (DateTime?)value.Value.ToDbValue() : default;
        }

        /// <summary>
        /// SpecifyKind only relabels the Kind and does not shift the clock. It relies on the stored
        /// value already being UTC, as ToDbValue writes it, so 08:00 read back stays 08:00 with
        /// Kind Utc.
        /// </summary>
        public static DateTime ToDateTimeFromDbValue( this DateTime value )
        {
            return DateTime.SpecifyKind( value, DateTimeKind.Utc );
        }

        /// <summary>
        /// A null stays null. Otherwise the value is relabelled as UTC like the non-nullable
        /// overload.
        /// </summary>
        public static DateTime? ToDateTimeFromDbValue( this DateTime? value )
        {
            return value.HasValue ? (DateTime?)value.Value.ToDateTimeFromDbValue() : default;
        }

        #endregion //DateTime

        #region TimeSpan

        /// <summary>
        /// A TimeSpan is stored as a double count of seconds: 1 minute 30 seconds is stored as
        /// 90.0, and FromSeconds rebuilds it.
        /// </summary>
        public static double ToDbValue( this TimeSpan value )
        {
            return value.TotalSeconds;
        }

        public static TimeSpan ToTimeSpanFromDbValue( this double value )
        {
            return TimeSpan.FromSeconds( value );
        }

        #endregion //TimeSpan

        #region Helper Model Mappings

        /// <summary>
        /// One row of the observation map, linking an enum value to its database entity type and
        /// its core observation type. All three are fixed at construction.
        /// </summary>
        private class DbObservationEntry
        {
            public DbObservationEntry(DbObservationType dbObservationType, Type databaseObsType, Type coreObsType)
            {
                DbObservationType = dbObservationType;
                DatabaseObsType = databaseObsType;
                CoreObsType = coreObsType;
            }

            public DbObservationType DbObservationType { get; }
            public Type DatabaseObsType { get; }
            public Type CoreObsType { get; }
        }

        /// <summary>
        /// Each enum value and each type appears in exactly one row, so every FirstOrDefault lookup
        /// below finds at most one match. An observation kind with no row here makes all three
        /// lookups return null.
        /// </summary>
        private static readonly DbObservationEntry[] DbObservationMap = new DbObservationEntry[]
        {
            new DbObservationEntry(DbObservationType.Geographic2DObs, typeof(Geographic2DObs), typeof(Geographic2DObservation)),
            new DbObservationEntry(DbObservationType.ElevationObs, typeof(ElevationObs), typeof(ElevationObservation)),
            new DbObservationEntry(DbObservationType.HeadingObs, typeof(HeadingObs), typeof(HeadingObservation)),
            new DbObservationEntry(DbObservationType.PitchRollObs, typeof(PitchRollObs), typeof(PitchRollObservation)),
            new DbObservationEntry(DbObservationType.VelocityHorizontalObs, typeof(VelocityHorizontalObs), typeof(VelocityHorizontalObservation)),
            new DbObservationEntry(DbObservationType.VelocityVerticalObs, typeof(VelocityVerticalObs), typeof(VelocityVerticalObservation)),
            new DbObservationEntry(DbObservationType.SurgeSwayObs, typeof(SurgeSwayObs), typeof(SurgeSwayObservation)),
            new DbObservationEntry(DbObservationType.HeaveObs, typeof(HeaveObs), typeof(HeaveObservation)),
            new DbObservationEntry(DbObservationType.ForceObs, typeof(ForceObs), typeof(ForceObservation)),
            new DbObservationEntry(DbObservationType.OnePpsObs, typeof(OnePpsObs), typeof(OnePpsObservation)),
            new DbObservationEntry(DbObservationType.DistanceObs, typeof(DistanceObs), typeof(DistanceObservation)),
            new DbObservationEntry(DbObservationType.AngleObs, typeof(AngleObs), typeof(AngleObservation)),
            new DbObservationEntry(DbObservationType.PressureObs, typeof(PressureObs), typeof(PressureObservation)),
            new DbObservationEntry(DbObservationType.YawObs, typeof(YawObs), typeof(YawObservation)),
            new DbObservationEntry(DbObservationType.TemperatureObs, typeof(TemperatureObs), typeof(TemperatureObservation)),
            new DbObservationEntry(DbObservationType.IntegerObs, typeof(IntegerObs), typeof(IntegerObservation)),
            new DbObservationEntry(DbObservationType.DoubleObs, typeof(DoubleObs), typeof(DoubleObservation)),
            new DbObservationEntry(DbObservationType.UsblObs, typeof(UsblObs), typeof(UsblObservation)),
            new DbObservationEntry(DbObservationType.TotalStationObs, typeof(TotalStationObs), typeof(TotalStationObservation)),
            new DbObservationEntry(DbObservationType.SpeedObs, typeof(SpeedObs), typeof(SpeedObservation)),
            new DbObservationEntry(DbObservationType.ConductivityObs, typeof(ConductivityObs), typeof(ConductivityObservation)),
            new DbObservationEntry(DbObservationType.RelativePositionObs, typeof(RelativePositionObs), typeof(RelativePositionObservation)),
            new DbObservationEntry(DbObservationType.TorqueObs, typeof(TorqueObs), typeof(TorqueObservation)),
            new DbObservationEntry(DbObservationType.BooleanObs, typeof(BooleanObs), typeof(BooleanObservation)),
            new DbObservationEntry(DbObservationType.LinearVelocityObs, typeof(LinearVelocityObs), typeof(LinearVelocityObservation)),
            new DbObservationEntry(DbObservationType.LinearAccelerationObs, typeof(LinearAccelerationObs), typeof(LinearAccelerationObservation)),
            new DbObservationEntry(DbObservationType.AngularVelocityObs, typeof(AngularVelocityObs), typeof(AngularVelocityObservation)),
            new DbObservationEntry(DbObservationType.AngularAccelerationObs, typeof(AngularAccelerationObs), typeof(AngularAccelerationObservation)),
            new DbObservationEntry(DbObservationType.LeverArmObs, typeof(LeverArmObs), typeof(LeverArmObservation)),
            new DbObservationEntry(DbObservationType.DensityObs, typeof(DensityObs), typeof(DensityObservation)),
            new DbObservationEntry(DbObservationType.StringObs, typeof(StringObs), typeof(StringObservation)),
            new DbObservationEntry(DbObservationType.TimeSpanObs, typeof(TimeSpanObs), typeof(TimeSpanObservation)),
            new DbObservationEntry(DbObservationType.DistanceAngleObs, typeof(DistanceAngleObs), typeof(DistanceAngleObservation)),
            new DbObservationEntry(DbObservationType.EventObs, typeof(EventObs), typeof(EventObservation)),
        };

        /// <summary>
        /// Compares Type objects for exact equality. So a DataSource whose ObservationType is a
        /// subclass of a listed core type finds no row and yields null, as does any unlisted type.
        /// </summary>
        public static DbObservationType? GetDbObservationType(this DataSource dataSource)
        {
            return DbObservationMap.FirstOrDefault(i => i.CoreObsType == dataSource.ObservationType)?.DbObservationType;
        }

        /// <summary>
        /// Comparing the non-nullable enum in each row with a null argument is always false. So a
        /// null input, like an unlisted value, returns null.
        /// </summary>
        public static Type GetCoreObservationType(DbObservationType? dbObservationType)
        {
            return DbObservationMap.FirstOrDefault(i => i.DbObservationType == dbObservationType)?.CoreObsType;
        }

        /// <summary>
        /// Shares its name with the DataSource extension above but returns the database entity
        /// Type, not the enum. The overload chosen depends on the argument type. A null or unlisted
        /// value returns null.
        /// </summary>
        public static Type GetDbObservationType(DbObservationType? dbObservationType)
        {
            return DbObservationMap.FirstOrDefault(i => i.DbObservationType == dbObservationType)?.DatabaseObsType;
        }

        #endregion //Helper Model Mappings
    }
}
