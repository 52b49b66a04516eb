/*
 * Maps measurement types (angles, lengths, forces, times and plain int, double and bool) to their
 * unit lists, display unit, invalid sentinel and format strings. It also builds pairs of
 * delegates: one reads a value as a double in a given Unit, the other builds a value from a double
 * in that Unit. The dispatchers compare the Type by exact equality in a chain of ifs, so a derived
 * or Nullable type matches nothing and falls through to the method's last return. A consumer can
 * check HasUnits, pick a Unit from GetUnits or GetDisplayUnit, then get its delegates from
 * GetUnitConverter<T> and GetValueConverter<T>. Switch-based converters read unit.Code when the
 * delegate is built; cast-based ones read it on each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ElleVo.Common.Time;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Stateless apart from the lazily resolved assembly below, so every member can be called from
    /// any thread without setup.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Resolved on the first GetUnitType call. Lazy&lt;T&gt; built with only a factory is
        /// thread-safe by default, so concurrent first calls all see the same Assembly.
        /// </summary>
        static readonly Lazy<Assembly> lazyUnitsAssembly = new Lazy<Assembly>(() => typeof(Unit).Assembly);

        /// <summary>
        /// Returns null when neither lookup finds the name.
        /// </summary>
        public static Type GetUnitType(string unitTypeName)
        {
            // Searches the assembly that defines Unit first. Type.GetType without an
            // assembly-qualified name searches only the calling assembly and the core library, so
            // types in other assemblies need an assembly-qualified name.
            return lazyUnitsAssembly.Value.GetType(unitTypeName) ?? Type.GetType(unitTypeName);
        }

        /// <summary>
        /// Uses TypeDescriptor instead of plain reflection so that a property marked
        /// Browsable(false) is left out. Each remaining descriptor is turned back into a
        /// PropertyInfo by looking up its name on its ComponentType. Only properties whose declared
        /// type passes HasUnits are kept, and that list includes int, double, bool, string and
        /// TimeSpan. The query is lazy and runs again on each enumeration.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            return TypeDescriptor.GetProperties(type)
                .Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable)
                .Where(p => HasUnits(p.PropertyType))
                .Select(p => p.ComponentType.GetProperty(p.Name));
        }

        /// <summary>
        /// Latitude and Longitude share the Angle unit list. Any type not matched, including int,
        /// double, bool and string, gets the one-entry scalar list, so the result is never empty or
        /// null.
        /// </summary>
        public static IEnumerable<Unit> GetUnits(Type type)
        {
            if (type == typeof(Angle)) return AngleUnits.Units;
            if (type == typeof(Latitude)) return AngleUnits.Units;
            if (type == typeof(Longitude)) return AngleUnits.Units;
            if (type == typeof(Length)) return LengthUnits.Units;
            if (type == typeof(Force)) return ForceUnits.Units;
            if (type == typeof(Torque)) return TorqueUnits.Units;
            if (type == typeof(Speed)) return SpeedUnits.Units;
            if (type == typeof(Pressure)) return PressureUnits.Units;
            if (type == typeof(Density)) return DensityUnits.Units;
            if (type == typeof(Temperature)) return TemperatureUnits.Units;
            if (type == typeof(Conductivity)) return ConductivityUnits.Units;
            if (type == typeof(DateTime)) return DateTimeUnits.Units;
            if (type == typeof(TimeSpan)) return TimeSpanUnits.Units;
            if (type == typeof(AngularVelocity)) return AngularVelocityUnits.Units;
            if (type == typeof(LinearAcceleration)) return LinearAccelerationUnits.Units;
            if (type == typeof(AngularAcceleration)) return AngularAccelerationUnits.Units;
            if (type == typeof(Mass)) return MassUnits.Units;
            if (type == typeof(Area)) return AreaUnits.Units;
            if (type == typeof(MagneticField)) return MagneticFieldUnits.Units;

            // ScalarUnits.Units holds exactly one Unit, the scalar one.
            return ScalarUnits.Units;
        }

        /// <summary>
        /// Draws the result from four kinds of source: a fixed Angle unit, a Length lookup by code,
        /// per-quantity Preferences classes, and static DisplayUnit members on the quantity types.
        /// Nothing is cached here; each call reads those members again.
        /// </summary>
        public static Unit GetDisplayUnit(Type type)
        {
            if (type == typeof(Angle)) return AngleUnits.DecimalDegrees;
            if (type == typeof(Latitude)) return AngleUnits.DecimalDegrees;
            if (type == typeof(Longitude)) return AngleUnits.DecimalDegrees;
            // LengthUnits.GetUnit resolves a Unit from a numeric code, here the code held by
            // Length.Projected2DUnitOfMeasureCode.
            if (type == typeof(Length)) return LengthUnits.GetUnit(Length.Projected2DUnitOfMeasureCode);
            if (type == typeof(Force)) return ForcePreferences.DisplayUnit;
            if (type == typeof(Torque)) return TorquePreferences.DisplayUnit;
            if (type == typeof(Speed)) return SpeedPreferences.DisplayUnit;
            if (type == typeof(Pressure)) return PressurePreferences.DisplayUnit;
            if (type == typeof(Density)) return DensityPreferences.DisplayUnit;
            if (type == typeof(Temperature)) return TemperaturePreferences.DisplayUnit;
            if (type == typeof(Conductivity)) return ConductivityPreferences.DisplayUnit;
            // First with a predicate throws InvalidOperationException when no element matches. The
            // DateTime list must therefore keep a unit with code 7, and the TimeSpan list one with
            // code 3.
            if (type == typeof(DateTime)) return DateTimeUnits.Units.First(s => s.Code == 7);
            if (type == typeof(TimeSpan)) return TimeSpanUnits.Units.First(s => s.Code == 3);
            if (type == typeof(AngularVelocity)) return AngularVelocity.DisplayUnit;
            if (type == typeof(LinearAcceleration)) return LinearAcceleration.DisplayUnit;
            if (type == typeof(AngularAcceleration)) return AngularAcceleration.DisplayUnit;
            if (type == typeof(Mass)) return Mass.DisplayUnit;
            if (type == typeof(Area)) return Area.DisplayUnit;
            if (type == typeof(MagneticField)) return MagneticField.DisplayUnit;

            // Any unmatched type gets the single scalar unit.
            return ScalarUnits.Units.First();
        }

        /// <summary>
        /// Returns the type's sentinel boxed as object. DateTime and TimeSpan use MinValue and
        /// double uses NaN. int, bool, string and any unmatched type get null, meaning no sentinel
        /// is defined for them here.
        /// </summary>
        public static object GetInvalidValue(Type type)
        {
            if (type == typeof(Angle)) return Angle.Invalid;
            if (type == typeof(Latitude)) return Latitude.Invalid;
            if (type == typeof(Longitude)) return Longitude.Invalid;
            if (type == typeof(Length)) return Length.Invalid;
            if (type == typeof(Force)) return Force.Invalid;
            if (type == typeof(Torque)) return Torque.Invalid;
            if (type == typeof(Speed)) return Speed.Invalid;
            if (type == typeof(Pressure)) return Pressure.Invalid;
            if (type == typeof(Density)) return Density.Invalid;
            if (type == typeof(Temperature)) return Temperature.Invalid;
            if (type == typeof(Conductivity)) return Conductivity.Invalid;
            if (type == typeof(DateTime)) return DateTime.MinValue;
            if (type == typeof(TimeSpan)) return TimeSpan.MinValue;
            if (type == typeof(AngularVelocity)) return AngularVelocity.Invalid;
            if (type == typeof(LinearAcceleration)) return LinearAcceleration.Invalid;
            if (type == typeof(AngularAcceleration)) return AngularAcceleration.Invalid;
            if (type == typeof(Mass)) return Mass.Invalid;
            if (type == typeof(Area)) return Area.Invalid;
            // MagneticField names its sentinel InvalidValue, not Invalid like the other quantity
            // types.
            if (type == typeof(MagneticField)) return MagneticField.InvalidValue;
            if (type == typeof(double)) return double.NaN;

            return null;
        }

        /// <summary>
        /// Each branch matches T exactly, so the as cast turns the concrete delegate into
        /// Func&lt;T, double&gt; without failing. Any other T, string included, gets null rather
        /// than an exception. For Angle, Latitude, Longitude, DateTime and TimeSpan the unit.Code
        /// switch runs now and throws ArgumentOutOfRangeException for an unsupported code. The
        /// other quantities defer the code cast until the delegate is invoked.
        /// </summary>
        public static Func<T, double> GetUnitConverter<T>(Unit unit)
        {
            var type = typeof(T);

            if (type == typeof(Angle)) return AngleUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Latitude)) return LatitudeUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Longitude)) return LongitudeUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Length)) return LengthUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Force)) return ForceUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Torque)) return TorqueUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Speed)) return SpeedUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Pressure)) return PressureUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Density)) return DensityUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Temperature)) return TemperatureUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Conductivity)) return ConductivityUnitConverter(unit) as Func<T, double>;
            if (type == typeof(DateTime)) return DateTimeUnitConverter(unit) as Func<T, double>;
            if (type == typeof(LinearAcceleration)) return LinearAccelerationUnitConverter(unit) as Func<T, double>;
            if (type == typeof(AngularVelocity)) return AngularVelocityUnitConverter(unit) as Func<T, double>;
            if (type == typeof(AngularAcceleration)) return AngularAccelerationUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Mass)) return MassUnitConverter(unit) as Func<T, double>;
            // int, double and bool ignore the unit, so a null unit is accepted for these three
            // types.
            if (type == typeof(int)) return IntToDoubleConverter() as Func<T, double>;
            if (type == typeof(double)) return DoubleConverter() as Func<T, double>;
            if (type == typeof(bool)) return BoolConverter() as Func<T, double>;
            if (type == typeof(TimeSpan)) return TimeSpanUnitConverter(unit) as Func<T, double>;
            if (type == typeof(Area)) return AreaUnitConverter(unit) as Func<T, double>;
            if (type == typeof(MagneticField)) return MagneticFieldUnitConverter(unit) as Func<T, double>;

            return null;
        }

        /// <summary>
        /// Extension on Unit that builds the reverse of GetUnitConverter: a double in this unit
        /// becomes a T. There is no DateTime branch, so GetValueConverter&lt;DateTime&gt; returns
        /// null. Calling it on a null Unit is allowed by the extension syntax; only branches that
        /// read unit.Code then throw.
        /// </summary>
        public static Func<double, T> GetValueConverter<T>(this Unit unit)
        {
            var type = typeof(T);

            if (type == typeof(Angle)) return UnitAngleConverter(unit) as Func<double, T>;
            if (type == typeof(Latitude)) return UnitLatitudeConverter(unit) as Func<double, T>;
            if (type == typeof(Longitude)) return UnitLongitudeConverter(unit) as Func<double, T>;
            if (type == typeof(Length)) return UnitLengthConverter(unit) as Func<double, T>;
            if (type == typeof(Force)) return UnitForceConverter(unit) as Func<double, T>;
            if (type == typeof(Torque)) return UnitTorqueConverter(unit) as Func<double, T>;
            if (type == typeof(Speed)) return UnitSpeedConverter(unit) as Func<double, T>;
            if (type == typeof(Pressure)) return UnitPressureConverter(unit) as Func<double, T>;
            if (type == typeof(Density)) return UnitDensityConverter(unit) as Func<double, T>;
            if (type == typeof(Temperature)) return UnitTemperatureConverter(unit) as Func<double, T>;
            if (type == typeof(Conductivity)) return UnitConductivityConverter(unit) as Func<double, T>;
            if (type == typeof(LinearAcceleration)) return UnitLinearAccelerationConverter(unit) as Func<double, T>;
            if (type == typeof(AngularVelocity)) return UnitAngularVelocityConverter(unit) as Func<double, T>;
            if (type == typeof(AngularAcceleration)) return UnitAngularAccelerationConverter(unit) as Func<double, T>;
            if (type == typeof(Mass)) return UnitMassConverter(unit) as Func<double, T>;
            if (type == typeof(Area)) return UnitAreaConverter(unit) as Func<double, T>;
            if (type == typeof(int)) return DoubleToIntConverter() as Func<double, T>;
            if (type == typeof(double)) return DoubleConverter() as Func<double, T>;
            if (type == typeof(bool)) return DoubleToBoolConverter() as Func<double, T>;
            if (type == typeof(TimeSpan)) return UnitTimeSpanConverter(unit) as Func<double, T>;
            if (type == typeof(MagneticField)) return UnitMagneticFieldConverter(unit) as Func<double, T>;

            return null;
        }

        /// <summary>
        /// Custom numeric format strings offered for selection. The list holds eleven entries
        /// ending in " u", followed by the same eleven without it. The iterator rebuilds the
        /// sequence on each enumeration. In the invariant culture, 1234.56 renders as "1234.6" with
        /// "0.0" and as "1,234.560" with "#,##0.000".
        /// </summary>
        public static IEnumerable<string> NumberFormatOptions
        {
            get
            {
                yield return "0 u";
                yield return "0.0 u";
                yield return "0.00 u";
                yield return "0.000 u";
                yield return "0.0000 u";
                yield return "#,##0.0 u";
                yield return "#,##0.00 u";
                yield return "#,##0.000 u";
                yield return "#,##0.0000 u";
                yield return "#,##0.00000 u";
                yield return "#,##0.000000 u";
                yield return "0";
                yield return "0.0";
                yield return "0.00";
                yield return "0.000";
                yield return "0.0000";
                yield return "#,##0.0";
                yield return "#,##0.00";
                yield return "#,##0.000";
                yield return "#,##0.0000";
                yield return "#,##0.00000";
                yield return "#,##0.000000";
            }
        }

        /// <summary>
        /// Exactly the unit-free second half of NumberFormatOptions, eleven entries.
        /// </summary>
        public static IEnumerable<string> UnitlessNumberFormatOptions
        {
            get
            {
                yield return "0";
                yield return "0.0";
                yield return "0.00";
                yield return "0.000";
                yield return "0.0000";
                yield return "#,##0.0";
                yield return "#,##0.00";
                yield return "#,##0.000";
                yield return "#,##0.0000";
                yield return "#,##0.00000";
                yield return "#,##0.000000";
            }
        }

        /// <summary>
        /// These formats use only # placeholders, which never add leading zeros and never drop
        /// integer digits. So 123 renders as "123" under all eight entries, and 0 renders as an
        /// empty string.
        /// </summary>
        public static IEnumerable<string> IntegerFormatOptions
        {
            get
            {
                yield return "#";
                yield return "##";
                yield return "###";
                yield return "####";
                yield return "#####";
                yield return "######";
                yield return "#######";
                yield return "########";
            }
        }

        /// <summary>
        /// Returns null for unmatched types, unlike GetUnitStringFormats, which falls back to
        /// NumberFormatOptions.
        /// </summary>
        public static string GetUnitStringFormat(Type itemType, Unit unit)
        {
            if (itemType == typeof(Angle))
            {
                // The comparison is by reference, so only the AngleUnits.DecimalDegrees instance
                // itself gets the angle format. A different Unit instance with the same code gets
                // the distance format below.
                if (ReferenceEquals(unit, AngleUnits.DecimalDegrees))
                    return Angle.DefaultDisplayFormat;

                return Length.DisplayDistanceFormat;
            }

            if (itemType == typeof(Latitude))
            {
                if (ReferenceEquals(unit, AngleUnits.DecimalDegrees))
                    return Latitude.DefaultDisplayFormat;

                return Length.DisplayDistanceFormat;
            }

            if (itemType == typeof(Longitude))
            {
                if (ReferenceEquals(unit, AngleUnits.DecimalDegrees))
                    return Longitude.DefaultDisplayFormat;

                return Length.DisplayDistanceFormat;
            }

            // int and double also reuse the Length distance format further down.
            if (itemType == typeof(Length)) return Length.DisplayDistanceFormat;
            if (itemType == typeof(Force)) return ForcePreferences.DisplayForceFormat;
            if (itemType == typeof(Torque)) return TorquePreferences.DisplayTorqueFormat;
            if (itemType == typeof(Speed)) return SpeedPreferences.DisplaySpeedFormat;
            if (itemType == typeof(Pressure)) return PressurePreferences.DisplayPressureFormat;
            if (itemType == typeof(Density)) return DensityPreferences.DisplayDensityFormat;
            if (itemType == typeof(Temperature)) return TemperaturePreferences.DisplayTemperatureFormat;
            if (itemType == typeof(Conductivity)) return ConductivityPreferences.DisplayConductivityFormat;
            if (itemType == typeof(DateTime)) return DateTimePreferences.DisplayDateTimeFormat;
            if (itemType == typeof(LinearAcceleration)) return LinearAcceleration.DisplayFormat;
            if (itemType == typeof(AngularVelocity)) return AngularVelocity.DisplayFormat;
            if (itemType == typeof(AngularAcceleration)) return AngularAcceleration.DisplayFormat;
            if (itemType == typeof(Mass)) return Mass.DisplayFormat;
            if (itemType == typeof(Area)) return Area.DisplayFormat;
            if (itemType == typeof(MagneticField)) return MagneticField.DisplayFormat;
            if (itemType == typeof(int)) return Length.DisplayDistanceFormat;
            if (itemType == typeof(double)) return Length.DisplayDistanceFormat;
            // bool gets an empty format string, matching the single empty option from
            // GetUnitStringFormats.
            if (itemType == typeof(bool)) return string.Empty;
            // A fixed three-decimal format, so 1.5 renders as "1.500" in the invariant culture.
            if (itemType == typeof(TimeSpan)) return "0.000";

            return null;
        }

        /// <summary>
        /// Returns the candidate formats for a type and unit. Angle in decimal degrees offers the
        /// angle options. Latitude and Longitude in decimal degrees offer the geographic options.
        /// Other units on these three types, and every unmatched type such as Length or Force, fall
        /// back to NumberFormatOptions.
        /// </summary>
        public static IEnumerable<string> GetUnitStringFormats(Type itemType, Unit unit)
        {
            if (itemType == typeof(Angle))
            {
                // As in GetUnitStringFormat, the unit is compared by reference, not by code.
                if (ReferenceEquals(unit, AngleUnits.DecimalDegrees))
                    return Angle.AngleFormatOptions;

                return NumberFormatOptions;
            }

            if (itemType == typeof(Latitude))
            {
                if (ReferenceEquals(unit, AngleUnits.DecimalDegrees))
                    return Angle.GeographicFormatOptions;

                return NumberFormatOptions;
            }

            if (itemType == typeof(Longitude))
            {
                if (ReferenceEquals(unit, AngleUnits.DecimalDegrees))
                    return Angle.GeographicFormatOptions;

                return NumberFormatOptions;
            }

            if (itemType == typeof(TimeSpan)) return UnitlessNumberFormatOptions;
            // Only this branch dereferences unit, so a null unit throws NullReferenceException for
            // DateTime only.
            if (itemType == typeof(DateTime))
            {
                // LocalTimeZone and UTC take TimeController's date-time formats. Every other
                // DateTime code gets plain number formats, matching DateTimeUnitConverter, which
                // turns those codes into doubles.
                if (unit.Code == DateTimeUnits.LocalTimeZone || unit.Code == DateTimeUnits.UTC)
                    return TimeController.DateTimeFormatOptions;
                else
                    return UnitlessNumberFormatOptions;
            }

            // A new one-element list is created on each call, so changing it does not affect later
            // results.
            if (itemType == typeof(bool)) return new List<string>() { string.Empty };
            if (itemType == typeof(double)) return UnitlessNumberFormatOptions;
            if (itemType == typeof(int)) return IntegerFormatOptions;

            return NumberFormatOptions;
        }

        /// <summary>
        /// Exact-type membership test over twenty-three types. string passes, yet GetUnitConverter
        /// and GetValueConverter have no string branch and return null for it. GetProperties uses
        /// this test to pick which properties to return.
        /// </summary>
        public static bool HasUnits(Type itemType)
        {
            if (itemType == typeof(Angle) ||
                itemType == typeof(Latitude) ||
                itemType == typeof(Longitude) ||
                itemType == typeof(Length) ||
                itemType == typeof(Force) ||
                itemType == typeof(Torque) ||
                itemType == typeof(Speed) ||
                itemType == typeof(Pressure) ||
                itemType == typeof(Density) ||
                itemType == typeof(Temperature) ||
                itemType == typeof(Conductivity) ||
                itemType == typeof(DateTime) ||
                itemType == typeof(LinearAcceleration) ||
                itemType == typeof(AngularVelocity) ||
                itemType == typeof(AngularAcceleration) ||
                itemType == typeof(Mass) ||
                itemType == typeof(Area) ||
                itemType == typeof(MagneticField) ||
                itemType == typeof(int) ||
                itemType == typeof(double) ||
                itemType == typeof(bool) ||
                itemType == typeof(string) ||
                itemType == typeof(TimeSpan))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only Degree, Radian, Arcsecond and Arcminute can be read out. The further angle units
        /// that UnitAngleConverter accepts, such as Grad or Mil6400, throw
        /// ArgumentOutOfRangeException here as soon as the delegate is built.
        /// </summary>
        public static Func<Angle, double> AngleUnitConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case (int)AngleUnit.Degree:
                    return o => o.DecimalDegrees;
                case (int)AngleUnit.Radian:
                    return o => o.Radians;
                case (int)AngleUnit.Arcsecond:
                    return o => o.TotalSeconds;
                case (int)AngleUnit.Arcminute:
                    return o => o.TotalMinutes;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Accepts ten angle codes, against four in AngleUnitConverter, so a value built in Grad
        /// cannot be read back in Grad. Unknown codes throw when the delegate is built, not when it
        /// is called.
        /// </summary>
        public static Func<double, Angle> UnitAngleConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case (int)AngleUnit.Degree:
                    return Angle.FromDegrees;
                case (int)AngleUnit.Radian:
                    return Angle.FromRadians;
                case (int)AngleUnit.Arcsecond:
                    // Converts arcseconds to degrees: 5400 arcseconds gives 5400 / 3600 = 1.5
                    // degrees.
                    return (double o) => Angle.FromDegrees(o / 3600d);
                case (int)AngleUnit.Arcminute:
                    // Converts arcminutes to degrees: 90 arcminutes gives 90 / 60 = 1.5 degrees.
                    return (double o) => Angle.FromDegrees(o / 60d);
                case (int)AngleUnit.Grad:
                    return Angle.FromGrad;
                case (int)AngleUnit.MilliArcSecond:
                    return Angle.FromMilliarcSecond;
                case (int)AngleUnit.MicroRadian:
                    return Angle.FromMicroRadian;
                case (int)AngleUnit.CentesimalMinute:
                    return Angle.FromCentesimalMinute;
                case (int)AngleUnit.CentesimalSecond:
                    return Angle.FromCentesimalSecond;
                case (int)AngleUnit.Mil6400:
                    return Angle.FromMil6400;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Supports the same four codes as AngleUnitConverter. Any other angle code throws while
        /// the delegate is being built.
        /// </summary>
        public static Func<double, Latitude> UnitLatitudeConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case (int)AngleUnit.Degree:
                    return o => Latitude.FromDegrees(o);
                case (int)AngleUnit.Radian:
                    return o => Latitude.FromRadians(o);
                case (int)AngleUnit.Arcsecond:
                    return o => Latitude.FromDegrees(o / 3600d);
                case (int)AngleUnit.Arcminute:
                    return o => Latitude.FromDegrees(o / 60d);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// The arc units are derived from decimal degrees instead of from a total property. For
        /// example, 1.5 degrees reads as 1.5 * 3600 = 5400 arcseconds, or 1.5 * 60 = 90 arcminutes.
        /// </summary>
        public static Func<Latitude, double> LatitudeUnitConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case (int)AngleUnit.Degree:
                    return o => o.DecimalDegrees;
                case (int)AngleUnit.Radian:
                    return o => o.Radians;
                case (int)AngleUnit.Arcsecond:
                    return o => o.DecimalDegrees * 3600d;
                case (int)AngleUnit.Arcminute:
                    return o => o.DecimalDegrees * 60d;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Mirrors LatitudeUnitConverter with the same four codes and factors.
        /// </summary>
        public static Func<Longitude, double> LongitudeUnitConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case (int)AngleUnit.Degree:
                    return o => o.DecimalDegrees;
                case (int)AngleUnit.Radian:
                    return o => o.Radians;
                case (int)AngleUnit.Arcsecond:
                    return o => o.DecimalDegrees * 3600d;
                case (int)AngleUnit.Arcminute:
                    return o => o.DecimalDegrees * 60d;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reverse of LongitudeUnitConverter. An arc value is divided by 3600 or 60 to get degrees
        /// before Longitude is built.
        /// </summary>
        public static Func<double, Longitude> UnitLongitudeConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case (int)AngleUnit.Degree:
                    return (double o) => Longitude.FromDegrees(o);
                case (int)AngleUnit.Radian:
                    return (double o) => Longitude.FromRadians(o);
                case (int)AngleUnit.Arcsecond:
                    return (double o) => Longitude.FromDegrees(o / 3600d);
                case (int)AngleUnit.Arcminute:
                    return (double o) => Longitude.FromDegrees(o / 60d);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The code is cast to LengthUnit inside the lambda, so a null or unknown unit shows up
        /// only when the delegate is invoked. The same deferred pattern holds for every cast-based
        /// converter below.
        /// </summary>
        public static Func<Length, double> LengthUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((LengthUnit)unit.Code).Value;
        }

        /// <summary>
        /// Passes the Unit object itself to the constructor. The other quantity builders below pass
        /// only the code, cast to their own unit enum.
        /// </summary>
        public static Func<double, Length> UnitLengthConverter(Unit unit)
        {
            return o => new Length(o, unit);
        }

        /// <summary>
        /// Reads a Speed as a double by converting it to the chosen SpeedUnit and taking Value.
        /// </summary>
        public static Func<Speed, double> SpeedUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((SpeedUnit)unit.Code).Value;
        }

        public static Func<double, Speed> UnitSpeedConverter(Unit unit)
        {
            return o => new Speed(o, (SpeedUnit)unit.Code);
        }

        public static Func<Force, double> ForceUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((ForceUnit) unit.Code).Value;
        }

        public static Func<double, Force> UnitForceConverter(Unit unit)
        {
            return o => new Force(o, (ForceUnit)unit.Code);
        }

        public static Func<Torque, double> TorqueUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((TorqueUnit) unit.Code).Value;
        }

        public static Func<double, Torque> UnitTorqueConverter(Unit unit)
        {
            return o => new Torque(o, (TorqueUnit)unit.Code);
        }

        /// <summary>
        /// The reading side of each quantity pairs with a builder that uses the same enum cast. A
        /// value built in one unit and read back in the same unit goes through ToUnitType into that
        /// unit.
        /// </summary>
        public static Func<Pressure, double> PressureUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((PressureUnit) unit.Code).Value;
        }

        public static Func<double, Pressure> UnitPressureConverter(Unit unit)
        {
            return o => new Pressure(o, (PressureUnit) unit.Code);
        }

        public static Func<Density, double> DensityUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((DensityUnit) unit.Code).Value;
        }

        public static Func<Temperature, double> TemperatureUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((TemperatureUnit) unit.Code).Value;
        }

        public static Func<Conductivity, double> ConductivityUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((ConductivityUnit) unit.Code).Value;
        }

        public static Func<double, Density> UnitDensityConverter(Unit unit)
        {
            return o => new Density(o, (DensityUnit)unit.Code);
        }

        public static Func<double, Temperature> UnitTemperatureConverter(Unit unit)
        {
            return o => new Temperature(o, (TemperatureUnit)unit.Code);
        }

        public static Func<double, Conductivity> UnitConductivityConverter(Unit unit)
        {
            return o => new Conductivity(o, (ConductivityUnit)unit.Code);
        }

        /// <summary>
        /// An Area is read by converting it to the chosen AreaUnit and taking Value.
        /// UnitAreaConverter below builds one from a double with the same cast.
        /// </summary>
        public static Func<Area, double> AreaUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((AreaUnit)unit.Code).Value;
        }

        public static Func<double, Area> UnitAreaConverter(Unit unit)
        {
            return o => new Area(o, (AreaUnit)unit.Code);
        }

        /// <summary>
        /// Year through Second return one calendar field, not a running total: 10:30:45 read as
        /// Minute gives 30, not 630. These int fields widen to double implicitly. Epoch and GPS
        /// take TotalSeconds of what ToUnixTime and ToGpsTime return. Any other code, including
        /// LocalTimeZone and UTC, throws when the delegate is built.
        /// </summary>
        public static Func<DateTime, double> DateTimeUnitConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case DateTimeUnits.Epoch:
                    return o => o.ToUnixTime().TotalSeconds;
                case DateTimeUnits.Year:
                    return o => o.Year;
                case DateTimeUnits.Month:
                    return o => o.Month;
                case DateTimeUnits.Day:
                    return o => o.Day;
                case DateTimeUnits.Hour:
                    return o => o.Hour;
                case DateTimeUnits.Minute:
                    return o => o.Minute;
                case DateTimeUnits.Second:
                    return o => o.Second;
                case DateTimeUnits.GPS:
                    return o => o.ToGpsTime().TotalSeconds;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Widens to double exactly, because every int fits in a double.
        /// </summary>
        public static Func<int, double> IntToDoubleConverter()
        {
            return o => o;
        }

        /// <summary>
        /// The (int) cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public static Func<double, int> DoubleToIntConverter()
        {
            return o => (int)o;
        }

        public static Func<double, double> DoubleConverter()
        {
            return o => o;
        }

        /// <summary>
        /// Identity for strings; none of the dispatchers in this class return it.
        /// </summary>
        public static Func<string, string> StringNoOpConverter()
        {
            return o => o;
        }

        /// <summary>
        /// Maps true to 1.0 and false to 0.0. DoubleToBoolConverter turns these back into the same
        /// bool.
        /// </summary>
        public static Func<bool, double> BoolConverter()
        {
            return o => o ? 1.0 : 0.0;
        }

        /// <summary>
        /// Only strictly positive values count as true: 0.5 gives true, while 0 and -1 give false.
        /// NaN also gives false, because any comparison with NaN is false.
        /// </summary>
        public static Func<double, bool> DoubleToBoolConverter()
        {
            return o => o > 0;
        }

        /// <summary>
        /// Same deferred-cast pattern as Length, using AngularVelocityUnit.
        /// </summary>
        public static Func<AngularVelocity, double> AngularVelocityUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((AngularVelocityUnit)unit.Code).Value;
        }

        public static Func<double, AngularVelocity> UnitAngularVelocityConverter(Unit unit)
        {
            return o => new AngularVelocity(o, (AngularVelocityUnit)unit.Code);
        }

        /// <summary>
        /// Same deferred-cast pattern, using LinearAccelerationUnit.
        /// </summary>
        public static Func<LinearAcceleration, double> LinearAccelerationUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((LinearAccelerationUnit)unit.Code).Value;
        }

        public static Func<double, LinearAcceleration> UnitLinearAccelerationConverter(Unit unit)
        {
            return o => new LinearAcceleration(o, (LinearAccelerationUnit)unit.Code);
        }

        /// <summary>
        /// Same deferred-cast pattern, using AngularAccelerationUnit.
        /// </summary>
        public static Func<AngularAcceleration, double> AngularAccelerationUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((AngularAccelerationUnit)unit.Code).Value;
        }

        public static Func<double, AngularAcceleration> UnitAngularAccelerationConverter(Unit unit)
        {
            return o => new AngularAcceleration(o, (AngularAccelerationUnit)unit.Code);
        }

        /// <summary>
        /// Same deferred-cast pattern, using MassUnit.
        /// </summary>
        public static Func<Mass, double> MassUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((MassUnit)unit.Code).Value;
        }

        public static Func<double, Mass> UnitMassConverter(Unit unit)
        {
            return o => new Mass(o, (MassUnit)unit.Code);
        }

        /// <summary>
        /// Same deferred-cast pattern, using MagneticFieldUnit.
        /// </summary>
        public static Func<MagneticField, double> MagneticFieldUnitConverter(Unit unit)
        {
            return o => o.ToUnitType((MagneticFieldUnit)unit.Code).Value;
        }

        public static Func<double, MagneticField> UnitMagneticFieldConverter(Unit unit)
        {
            return o => new MagneticField(o, (MagneticFieldUnit)unit.Code);
        }

        /// <summary>
        /// The Total* properties return fractional totals, so 90 minutes read as Hour gives 1.5.
        /// Unknown codes throw when the delegate is built.
        /// </summary>
        public static Func<TimeSpan, double> TimeSpanUnitConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case TimeSpanUnits.Day:
                    return o => o.TotalDays;
                case TimeSpanUnits.Hour:
                    return o => o.TotalHours;
                case TimeSpanUnits.Minute:
                    return o => o.TotalMinutes;
                case TimeSpanUnits.Second:
                    return o => o.TotalSeconds;
                case TimeSpanUnits.Millisecond:
                    return o => o.TotalMilliseconds;
                case TimeSpanUnits.Tick:
                    // This unit is microseconds, so the result is the tick count divided by ten and
                    // 25 ticks yields 2.5 here. UnitTimeSpanConverter multiplies by ten back.
                    return o => o.Ticks / 10d;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reverse of TimeSpanUnitConverter: 1.5 in Hour gives a TimeSpan of 90 minutes. The
        /// TimeSpan.From* methods throw OverflowException beyond the TimeSpan range and
        /// ArgumentException for NaN.
        /// </summary>
        public static Func<double, TimeSpan> UnitTimeSpanConverter(Unit unit)
        {
            switch (unit.Code)
            {
                case TimeSpanUnits.Day:
                    return o => TimeSpan.FromDays(o);
                case TimeSpanUnits.Hour:
                    return o => TimeSpan.FromHours(o);
                case TimeSpanUnits.Minute:
                    return o => TimeSpan.FromMinutes(o);
                case TimeSpanUnits.Second:
                    return o => TimeSpan.FromSeconds(o);
                case TimeSpanUnits.Millisecond:
                    return o => TimeSpan.FromMilliseconds(o);
                case TimeSpanUnits.Tick:
                    // Microseconds times ten are ticks. The cast to long truncates toward zero, so
                    // 0.29 becomes 2 ticks and -0.29 becomes -2. Values beyond the long range are
                    // not guarded here.
                    return o => TimeSpan.FromTicks((long)(o * 10));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Holds the single fallback unit. GetUnits returns its array and GetDisplayUnit returns
        /// its first element for any unmatched type.
        /// </summary>
        public static class ScalarUnits
        {
            /// <summary>
            /// Code 0 is the code the scalar Unit is built with.
            /// </summary>
            public enum ScalarUnit
            {
                Scalar = 0,
            }

            /// <summary>
            /// GetUnits returns this array itself, so all callers share this one instance.
            /// </summary>
            public static Unit[] Units = {
                new Unit((int) ScalarUnit.Scalar, CatalogName.PRIV, "Scalar", "Scalar", "Scalar", 0.0, 1.0, 1.0, 0.0),
            };
        }
    }
}
