/*
 * Builds delegates that turn measured quantities into text, or into the same quantity in another
 * unit, from a Unit code and an optional .NET format string. GetUnitStringConverter compares
 * typeof(T) against a fixed list and calls the matching factory. Each factory settles its format
 * and picks a lambda once, and that lambda then converts and formats every value passed to it.
 * UnitUnitConverter.GetUnitConverter dispatches the same way for T-to-T conversion, and returns an
 * identity function for types with no unit. Both dispatchers return null for a type not on their
 * list, so callers must check the result before invoking it.
 */
using System;
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Common.Units
{
    public static class UnitStringConverter
    {
        /// <summary>
        /// A matched branch's as-cast always succeeds, because once typeof(T) equals the quantity
        /// type the factory's delegate type is exactly Func&lt;T, string&gt;. The format is passed
        /// through unchanged, so null lets each factory apply its own default. The double and
        /// TimeSpan factories have no null check, so a null format reaches double.ToString, which
        /// then uses the general format.
        /// </summary>
        public static Func<T, string> GetUnitStringConverter<T>(Unit unit, string format = null)
        {
            var type = typeof(T);
            if (type == typeof(Angle)) return AngleUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Latitude)) return LatitudeUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Longitude)) return LongitudeUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Length)) return LengthUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Force)) return ForceUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Torque)) return TorqueUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Speed)) return SpeedUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Pressure)) return PressureUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Density)) return DensityUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Area)) return AreaUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Mass)) return MassUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(DateTime)) return DateTimeUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(int)) return IntStringConverter() as Func<T, string>;
            if (type == typeof(double)) return DoubleStringConverter(format) as Func<T, string>;
            if (type == typeof(bool)) return BoolStringConverter() as Func<T, string>;
            if (type == typeof(AngularVelocity)) return AngularVelocityUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(LinearAcceleration))
                return LinearAccelerationUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(AngularAcceleration))
                return AngularAccelerationUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(TimeSpan)) return TimeSpanUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Temperature)) return TemperatureUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(Conductivity)) return ConductivityUnitStringConverter(unit, format) as Func<T, string>;
            if (type == typeof(MagneticField)) return MagneticFieldUnitStringConverter(unit, format) as Func<T, string>;
            // For string the value is returned as is, and a null string stays null.
            if (type == typeof(string)) return s => s as string;
            // Any other T, including nullable forms of the listed types, yields null instead of
            // throwing.
            return null;
        }

        public static Func<Angle, string> AngleUnitStringConverter(Unit unit, string format)
        {
            // With no format, degrees use Angle.DisplayFormat, while radians, seconds and minutes
            // fall back to the length display format.
            if (format == null)
            {
                if (unit.Code == (int) AngleUnit.Degrees)
                    format = Angle.DisplayFormat;
                else
                    format = Length.DisplayDistanceFormat;
            }
            // The unit code is matched once, when the delegate is built. An unsupported code
            // therefore throws ArgumentOutOfRangeException at creation, not on each value.
            switch (unit.Code)
            {
                case (int) AngleUnit.Degrees:
                    return o => o.ToDegrees().ToString(format);
                case (int) AngleUnit.Radians:
                    return o => o.ToRadians().ToString(format);
                case (int) AngleUnit.Seconds:
                    return o => o.ToSeconds().ToString(format);
                case (int) AngleUnit.Minutes:
                    return o => o.ToMinutes().ToString(format);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static Func<Latitude, string> LatitudeUnitStringConverter(Unit unit, string format)
        {
            // Degrees delegate to Latitude's own ToString(format), and the other units format a
            // number read from the wrapped Angle.
            if (format == null)
            {
                if (unit.Code == (int) AngleUnit.Degrees)
                    format = Latitude.DefaultDisplayFormat;
                else
                    format = Length.DisplayDistanceFormat;
            }
            switch (unit.Code)
            {
                case (int) AngleUnit.Degrees:
                    return o => o.ToString(format);
                case (int) AngleUnit.Radians:
                    // Every "u" character in the format is replaced with "rad" before the radian
                    // value is formatted. A format with no "u" is used unchanged.
                    return o => o.Angle.Radians.ToString(format.Replace("u", "rad"));
                case (int) AngleUnit.Seconds:
                    return o => o.Angle.ToSeconds().ToString(format);
                case (int) AngleUnit.Minutes:
                    return o => o.Angle.ToMinutes().ToString(format);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        public static Func<Longitude, string> LongitudeUnitStringConverter(Unit unit, string format)
        {            
            // Works like the latitude factory, except that radians are read from Longitude.Radians
            // directly instead of through its Angle.
            if (format == null)
            {
                if (unit.Code == (int) AngleUnit.Degrees)
                    format = Longitude.DefaultDisplayFormat;
                else
                    format = Length.DisplayDistanceFormat;
            }
            switch (unit.Code)
            {
                case (int) AngleUnit.Degrees:
                    return o => o.ToString(format);
                case (int) AngleUnit.Radians:
                    return o => o.Radians.ToString(format.Replace("u", "rad"));
                case (int) AngleUnit.Seconds:
                    return o => o.Angle.ToSeconds().ToString(format);
                case (int) AngleUnit.Minutes:
                    return o => o.Angle.ToMinutes().ToString(format);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static Func<Length, string> LengthUnitStringConverter(Unit unit, string format)
        {
            // Each value is converted with ToUnitType to the LengthUnit named by unit.Code and
            // then formatted. The int-to-enum cast does no range check. The factories that follow
            // use the same pattern, each with its own default format.
            if (format == null)
                format = Length.DisplayDistanceFormat;
            return o => o.ToUnitType((LengthUnit) unit.Code).ToString(format);
        }

        public static Func<Speed, string> SpeedUnitStringConverter(Unit unit, string format)
        {
            // Speed takes its default format from SpeedPreferences, and force, torque, pressure,
            // density, temperature and conductivity below take theirs from their own preferences
            // classes.
            if (format == null)
                format = SpeedPreferences.DisplaySpeedFormat;
            return o => o.ToUnitType((SpeedUnit) unit.Code).ToString(format);
        }

        public static Func<Force, string> ForceUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = ForcePreferences.DisplayForceFormat;
            return o => o.ToUnitType((ForceUnit) unit.Code).ToString(format);
        }

        public static Func<Torque, string> TorqueUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = TorquePreferences.DisplayTorqueFormat;
            return o => o.ToUnitType((TorqueUnit) unit.Code).ToString(format);
        }

        public static Func<Pressure, string> PressureUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = PressurePreferences.DisplayPressureFormat;
            return o => o.ToUnitType((PressureUnit) unit.Code).ToString(format);
        }

        public static Func<Density, string> DensityUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = DensityPreferences.DisplayDensityFormat;
            return o => o.ToUnitType((DensityUnit) unit.Code).ToString(format);
        }

        public static Func<Temperature, string> TemperatureUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = TemperaturePreferences.DisplayTemperatureFormat;
            return o => o.ToUnitType((TemperatureUnit) unit.Code).ToString(format);
        }

        public static Func<Conductivity, string> ConductivityUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = ConductivityPreferences.DisplayConductivityFormat;
            return o => o.ToUnitType((ConductivityUnit) unit.Code).ToString(format);
        }

        public static Func<Area, string> AreaUnitStringConverter(Unit unit, string format)
        {            
            // Area, magnetic field, the angular and linear rates and mass take their default from
            // a DisplayFormat on the quantity type itself.
            if (format == null)
                format = Area.DisplayFormat;
            return o => o.ToUnitType((AreaUnit) unit.Code).ToString(format);
        }

        public static Func<MagneticField, string> MagneticFieldUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = MagneticField.DisplayFormat;
            return o => o.ToUnitType((MagneticFieldUnit) unit.Code).ToString(format);
        }
        
        public static Func<DateTime, string> DateTimeUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
            {
                // With no format, unit codes below 7 get a plain three-decimal number pattern, and
                // higher codes get the first of TimeController's format options.
                if (unit.Code < 7)
                    format = "0.000";
                else
                    format = TimeController.DateTimeFormatOptions.First();

            }
            // The POSIX and GPS labels must match the whole format string, and they override the
            // unit code. The seconds count then always uses the fixed pattern, whose spaces are
            // literal separators between digit groups, with two decimals.
            if (format == TimeController.POSIXLabel)
                return o => o.ToUnixTime().TotalSeconds.ToString("### ### ##0.00");
            if (format == TimeController.GPSLabel)
                return o => o.ToGpsTime().TotalSeconds.ToString("### ### ##0.00");
            // A format containing the Julian label has the label replaced by "000", a numeric
            // pattern of at least three integer digits. Only the UTC and local codes return here.
            // Any other code falls through to the day-of-year check and then to the final switch,
            // with the format still unmodified.
            if (format.Contains(TimeController.JulianDateLabel))
            {
                var fm = format.Replace(TimeController.JulianDateLabel, "000");
                switch (unit.Code)
                {
                    case (int)TimeController.DisplayTimeFormatOption.UTCTime:
                        // DateTime.ToUniversalTime treats an Unspecified Kind as local time, so
                        // the result depends on the input's Kind.
                        return o => o.ToUniversalTime().ToJulianDate().ToString(fm);
                    case (int)TimeController.DisplayTimeFormatOption.LocalTime:
                        return o => o.ToLocalTime().ToJulianDate().ToString(fm);
                }
            }
            // The day of year gets the same label replacement. If the format is only the label,
            // day 45 prints as 045.
            if (format.Contains(TimeController.DayOfYearLabel))
            {
                var fm = format.Replace(TimeController.DayOfYearLabel, "000");
                switch (unit.Code)
                {
                    case (int)TimeController.DisplayTimeFormatOption.UTCTime:
                        return o => o.ToUniversalTime().DayOfYear.ToString(fm);
                    case (int)TimeController.DisplayTimeFormatOption.LocalTime:
                        return o => o.ToLocalTime().DayOfYear.ToString(fm);
                }
            }
            // UTC and local format the converted DateTime with the format string. POSIX, Julian
            // decimal, day of year and GPS format a number. Year through Second ignore the format
            // entirely. Codes outside these options throw.
            switch (unit.Code)
            {
                case (int)TimeController.DisplayTimeFormatOption.UTCTime:
                    return o => o.ToUniversalTime().ToString(format);
                case (int)TimeController.DisplayTimeFormatOption.LocalTime:
                    return o => o.ToLocalTime().ToString(format);
                case (int)TimeController.DisplayTimeFormatOption.POSIXTime:
                    // This branch runs when the unit code is POSIX but the format is not exactly
                    // the POSIX label, so the caller's or default format applies instead of the
                    // fixed pattern.
                    return o => o.ToUnixTime().TotalSeconds.ToString(format);
                case (int)TimeController.DisplayTimeFormatOption.Year:
                    return o => o.Year.ToString();
                case (int)TimeController.DisplayTimeFormatOption.Month:
                    return o => o.Month.ToString();
                case (int)TimeController.DisplayTimeFormatOption.Day:
                    return o => o.Day.ToString();
                case (int)TimeController.DisplayTimeFormatOption.Hour:
                    return o => o.Hour.ToString();
                case (int)TimeController.DisplayTimeFormatOption.Minute: 
                    return o => o.Minute.ToString();
                case (int)TimeController.DisplayTimeFormatOption.Second: 
                    return o => o.Second.ToString();
                case (int)TimeController.DisplayTimeFormatOption.JulianDecimal:
                    return o => o.ToJulianDate().ToString(format);
                case (int)TimeController.DisplayTimeFormatOption.DayOfYear:
                    return o => o.DayOfYear.ToString(format);
                case (int)TimeController.DisplayTimeFormatOption.GPSTime:
                    return o => o.ToGpsTime().TotalSeconds.ToString(format);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Adds a fixed offset to the OLE Automation date. An OADate of 0 gives 2415018.5, and an
        /// OADate of 1.5 gives 2415020.0.
        /// </summary>
        public static double ToJulianDate(this DateTime date) => (date.ToOADate() + 2415018.5);

        public static Func<int, string> IntStringConverter()
        {
            // Int and bool use their plain ToString; bool prints True or False.
            return o => o.ToString();
        }
        /// <summary>
        /// The "0.000" default applies only when this is called directly without an argument. With
        /// it, 2.5 prints as 2.500 in a culture that uses a dot as the decimal separator.
        /// </summary>
        public static Func<double, string> DoubleStringConverter(string format = "0.000")
        {
            return o => o.ToString(format);
        }
        public static Func<bool, string> BoolStringConverter()
        {
            return o => o.ToString();
        }

        public static Func<AngularVelocity, string> AngularVelocityUnitStringConverter(Unit unit, string format)
        {
            // The angular velocity, linear and angular acceleration, and mass factories below all
            // follow the convert-then-format pattern used for length.
            if (format == null)
                format = AngularVelocity.DisplayFormat;
            return o => o.ToUnitType((AngularVelocityUnit) unit.Code).ToString(format);
        }
        public static Func<LinearAcceleration, string> LinearAccelerationUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = LinearAcceleration.DisplayFormat;
            return o => o.ToUnitType((LinearAccelerationUnit) unit.Code).ToString(format);
        }
        public static Func<AngularAcceleration, string> AngularAccelerationUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = AngularAcceleration.DisplayFormat;
            return o => o.ToUnitType((AngularAccelerationUnit) unit.Code).ToString(format);
        }

        public static Func<Mass, string> MassUnitStringConverter(Unit unit, string format)
        {
            if (format == null)
                format = Mass.DisplayFormat;
            return o => o.ToUnitType((MassUnit) unit.Code).ToString(format);
        }

        /// <summary>
        /// The "0.000" default applies only when the argument is omitted, because
        /// GetUnitStringConverter always passes its own, possibly null, format. Each case reads a
        /// Total property, so fractions are kept: 90 seconds shown in minutes prints as 1.500.
        /// </summary>
        public static Func<TimeSpan, string> TimeSpanUnitStringConverter(Unit unit, string format = "0.000")
        {
            switch (unit.Code)
            {
                case (int) TimeSpanUnit.Days:
                    return o => o.TotalDays.ToString(format);
                case (int) TimeSpanUnit.Hours:
                    return o => o.TotalHours.ToString(format);
                case (int) TimeSpanUnit.Minutes:
                    return o => o.TotalMinutes.ToString(format);
                case (int) TimeSpanUnit.Seconds:
                    return o => o.TotalSeconds.ToString(format);
                case (int) TimeSpanUnit.Milliseconds:
                    return o => o.TotalMilliseconds.ToString(format);
                case (int) TimeSpanUnit.Ticks:
                    // The tick count is divided by 10.0 before formatting, so 25 ticks print as
                    // 2.500 with the default format.
                    return o => (o.Ticks / 10.0).ToString(format);
                default:
                    // An unknown code throws here at creation time, as in the angle factories.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public static class UnitUnitConverter
    {
        /// <summary>
        /// Dispatch mirrors GetUnitStringConverter over a slightly different list. MagneticField
        /// appears only in the string dispatcher, so GetUnitConverter&lt;MagneticField&gt; returns
        /// null.
        /// </summary>
        public static Func<T, T> GetUnitConverter<T>(Unit unit)
        {
            var type = typeof(T);
            if (type == typeof(Length)) return LengthLengthConverter(unit) as Func<T, T>;
            if (type == typeof(Force)) return ForceForceConverter(unit) as Func<T, T>;
            if (type == typeof(Torque)) return TorqueTorqueConverter(unit) as Func<T, T>;
            if (type == typeof(Speed)) return SpeedSpeedConverter(unit) as Func<T, T>;
            if (type == typeof(Pressure)) return PressurePressureConverter(unit) as Func<T, T>;
            if (type == typeof(Density)) return DensityDensityConverter(unit) as Func<T, T>;
            if (type == typeof(LinearAcceleration)) return LinearAccelerationLinearAccelerationConverter(unit) as Func<T, T>;
            if (type == typeof(AngularVelocity)) return AngularVelocityAngularVelocityConverter(unit) as Func<T, T>;
            if (type == typeof(AngularAcceleration)) return AngularAccelerationAngularAccelerationConverter(unit) as Func<T, T>;
            if (type == typeof(Mass)) return MassMassConverter(unit) as Func<T, T>;
            if (type == typeof(Area)) return AreaAreaConverter(unit) as Func<T, T>;
            if (type == typeof(int)) return IntIntConverter() as Func<T, T>;
            if (type == typeof(double)) return DoubleDoubleConverter() as Func<T, T>;
            if (type == typeof(string)) return StringStringConverter() as Func<T, T>;
            if (type == typeof(bool)) return BoolBoolConverter() as Func<T, T>;
            if (type == typeof(Angle)) return AngleAngleConverter(unit) as Func<T, T>;
            if (type == typeof(Latitude)) return LatitudeLatitudeConverter() as Func<T, T>;
            if (type == typeof(Longitude)) return LongitudeLongitudeConverter() as Func<T, T>;
            if (type == typeof(TimeSpan)) return TimespanNoOpUnitConverter(unit) as Func<T, T>;
            if (type == typeof(DateTime)) return DateTimeDateTimeConverter(unit) as Func<T, T>;
            if (type == typeof(Conductivity)) return ConductivityConductivityConverter(unit) as Func<T, T>;
            if (type == typeof(Temperature)) return TemperatureTemperatureConverter(unit) as Func<T, T>;
            // Unlisted types, including MagneticField and nullable forms, return null.
            return null;
        }

        public static Func<Length, Length> LengthLengthConverter(Unit unit)
        {
            // The code is cast to the quantity's enum inside the lambda, so unit.Code is read on
            // every call. The conversion itself is done by the quantity's ToUnitType, and the cast
            // does no range check.
            return o => o.ToUnitType((LengthUnit) unit.Code);
        }
        public static Func<Force, Force> ForceForceConverter(Unit unit)
        {
            return o => o.ToUnitType((ForceUnit) unit.Code);
        }
        public static Func<Torque, Torque> TorqueTorqueConverter(Unit unit)
        {
            return o => o.ToUnitType((TorqueUnit) unit.Code);
        }
        public static Func<Speed, Speed> SpeedSpeedConverter(Unit unit)
        {
            return o => o.ToUnitType((SpeedUnit) unit.Code);
        }
        public static Func<Pressure, Pressure> PressurePressureConverter(Unit unit)
        {
            return o => o.ToUnitType((PressureUnit) unit.Code);
        }
        public static Func<Density, Density> DensityDensityConverter(Unit unit)
        {
            return o => o.ToUnitType((DensityUnit) unit.Code);
        }
        public static Func<Temperature, Temperature> TemperatureTemperatureConverter(Unit unit)
        {
            return o => o.ToUnitType((TemperatureUnit) unit.Code);
        }
        public static Func<Conductivity, Conductivity> ConductivityConductivityConverter(Unit unit)
        {
            return o => o.ToUnitType((ConductivityUnit) unit.Code);
        }
        public static Func<LinearAcceleration, LinearAcceleration> LinearAccelerationLinearAccelerationConverter(Unit unit)
        {
            return o => o.ToUnitType((LinearAccelerationUnit) unit.Code);
        }
        public static Func<AngularVelocity, AngularVelocity> AngularVelocityAngularVelocityConverter(Unit unit)
        {
            return o => o.ToUnitType((AngularVelocityUnit) unit.Code);
        }
        public static Func<AngularAcceleration, AngularAcceleration> AngularAccelerationAngularAccelerationConverter(Unit unit)
        {
            return o => o.ToUnitType((AngularAccelerationUnit) unit.Code);
        }
        public static Func<Mass, Mass> MassMassConverter(Unit unit)
        {
            return o => o.ToUnitType((MassUnit) unit.Code);
        }
        public static Func<Area, Area> AreaAreaConverter(Unit unit)
        {
            return o => o.ToUnitType((AreaUnit) unit.Code);
        }
        /// <summary>
        /// Primitive types carry no unit, so these converters return the value unchanged and take
        /// no Unit.
        /// </summary>
        public static Func<int, int> IntIntConverter()
        {
            return o => o;
        }
        public static Func<double, double> DoubleDoubleConverter()
        {
            return o => o;
        }
        public static Func<string, string> StringStringConverter()
        {
            return o => o;
        }
        public static Func<bool, bool> BoolBoolConverter()
        {
            return o => o;
        }
        public static Func<Angle, Angle> AngleAngleConverter(Unit unit)
        {
            return o => o.ToUnitType((AngleUnit) unit.Code);
        }
        /// <summary>
        /// Latitude and longitude come back unchanged whatever unit is requested. Unit-specific
        /// handling for them happens only in the string converters.
        /// </summary>
        public static Func<Latitude, Latitude> LatitudeLatitudeConverter()
        {
            return o => o;
        }
        public static Func<Longitude, Longitude> LongitudeLongitudeConverter()
        {
            return o => o;
        }
        /// <summary>
        /// Only the UTC and local codes convert. Every other code, including POSIX or GPS, returns
        /// the value unchanged, whereas the string factory throws on codes outside its list.
        /// </summary>
        public static Func<DateTime, DateTime> DateTimeDateTimeConverter(Unit unit)
        {
            if (unit.Code == (int)TimeController.DisplayTimeFormatOption.UTCTime)
                return o => o.ToUniversalTime();
            if (unit.Code == (int)TimeController.DisplayTimeFormatOption.LocalTime)
                return o => o.ToLocalTime();
            return o => o;
        }

        /// <summary>
        /// The unit is ignored. TimeSpan units affect only the display produced by
        /// TimeSpanUnitStringConverter.
        /// </summary>
        public static Func<TimeSpan, TimeSpan> TimespanNoOpUnitConverter(Unit unit)
        {
            return o => o;
        }
    }
}
