namespace ElleVo.Common.Units
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    /// <summary>
    /// A value type representing a Speed (velocity magnitude), with metres per second as the SI
    /// base unit.
    /// </summary>
    /// <remarks>
    /// The value is stored together with its unit of measure and can be converted to any other speed unit.
    /// </remarks>
    [DataContract(Name = "Speed")]
    public partial struct Speed : IFormattable, IComparable<Speed>, IComparable, IEquatable<Speed>, IUnit<Speed>
    {
        /// <summary>Represents the largest possible value of Speed. This field is constant.</summary>
        public static readonly Speed Infinity = new Speed(double.PositiveInfinity, SpeedUnit.MPS);

        /// <summary>
        /// Represents the invalid value is defined to be double.NaN, or "not a number".
        /// </summary>
        private static readonly double InvalidValue = double.NaN;

        /// <summary>
        /// Private speed units of measure.
        /// </summary>
        private SpeedUnit units;

        /// <summary>
        /// Private numeric speed value.
        /// </summary>
        private double value;

        /// <summary>Gets the base unit of measure.</summary>
        public static SpeedUnit BaseUnit => SpeedUnit.MPS;

        /// <summary>Gets all units of measure.</summary>
        public static SpeedUnit[] AllUnits { get; } = Enum.GetValues(typeof(SpeedUnit)).Cast<SpeedUnit>().Distinct().ToArray();

        /// <summary>
        /// An invalid speed value using the not-a-number double value. <seealso cref="double.NaN"/>
        /// </summary>
        public static Speed Invalid => new Speed(double.NaN, BaseUnit);

        /// <summary>
        /// A zeroed speed value in the base unit.
        /// </summary>
        public static Speed Zero => new Speed(0d, BaseUnit);

        /// <summary>Gets the units of measure options.</summary>
        public static IEnumerable<Tuple<SpeedUnit, string, string>> SpeedUnitOfMeasureOptions => SpeedUnits.SpeedUnitOfMeasureOptions;

        /// <summary>Gets the commonly used units of measure options.</summary>
        public static IEnumerable<Tuple<SpeedUnit, string, string>> CommonSpeedUnitOfMeasureOptions => SpeedUnits.CommonSpeedUnitOfMeasureOptions;

        /// <summary>Gets the units of measure options offered for sound velocity.</summary>
        public static IEnumerable<Tuple<SpeedUnit, string, string>> SoundVelocityUnitOfMeasureOptions => SpeedUnits.SoundVelocityUnitOfMeasureOptions;

        public static Speed FromUnit(double value, Unit unit)
        {
            // unit.Code is cast directly with no range check, so it must hold a SpeedUnit value.
            return new Speed(value, (SpeedUnit)unit.Code);
        }

        public static Speed FromUnit(double value, SpeedUnit unit)
        {
            return new Speed(value, unit);
        }

        public static Speed FromUnit(double? value, Unit unit)
        {
            // A null value gives Invalid (NaN in metres per second) rather than the given unit.
            if (value.HasValue) return new Speed(value.Value, (SpeedUnit)unit.Code);
            return Invalid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed" /> struct.
        /// </summary>
        /// <param name="speed">The speed.</param>
        public Speed(Speed speed)
        {
            this.value = speed.Value;
            this.units = speed.Units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed" /> struct with the specified speed value in m/s.
        /// </summary>
        /// <param name="value">The speed value in metres per second.</param>
        public Speed(double value)
        {
            this.value = value;
            this.units = SpeedUnit.MPS;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed" /> struct with the specified speed value in m/s.
        /// </summary>
        /// <param name="value">The speed value in metres per second; null gives an invalid speed.</param>
        public Speed(double? value)
        {
            this.value = value.HasValue ? value.Value : InvalidValue;
            this.units = SpeedUnit.MPS;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed" /> struct with the specified speed value.
        /// </summary>
        /// <param name="value">The speed value as a double.</param>
        /// <param name="units">The units of measure for the speed value.</param>
        public Speed(double value, SpeedUnit units)
        {
            this.value = value;
            this.units = units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed" /> struct from an XML element
        /// written by <see cref="ToXElement"/>.
        /// </summary>
        public Speed(XElement xElement)
        {
            this.value = (double)xElement.Attribute("Value");
            this.units = ParseSpeedUnit((string)xElement.Attribute("UoM"));
        }

        /// <summary>
        /// Reads the speed from an XML element; a missing element or any read failure gives the
        /// default value.
        /// </summary>
        public Speed(XElement xElement, Speed defaultValue)
        {
            try
            {
                this.value = (double)xElement.Attribute("Value");
                this.units = ParseSpeedUnit((string)xElement.Attribute("UoM"));
            }
            catch
            {
                // Both fields are overwritten, so a value read before a failure on UoM is never
                // paired with the default's unit.
                this.value = defaultValue.Value;
                this.units = defaultValue.units;
            }
        }

        public static explicit operator Speed?(XElement element)
        {
            if (element == null) return null;
            try { return new Speed(element); } catch { return null; }
        }

        /// <summary>
        /// Reads a speed written by <see cref="ToXElement"/>; throws when the element is missing or
        /// unreadable.
        /// </summary>
        public static Speed FromXElement(XElement element)
        {
            return new Speed(element);
        }

        public XElement ToXElement(XName name)
        {
            // The value is written culture-invariantly and the unit as its enum name, which is the
            // form the XElement constructors read back.
            return new XElement(name, new XAttribute("Value", value), new XAttribute("UoM", units));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed"/> struct from text in the current culture.
        /// </summary>
        /// <param name="value">The value string.</param>
        public Speed(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed"/> struct. Text without a unit takes
        /// the display speed unit.
        /// </summary>
        /// <param name="inStr">The value string.</param>
        /// <param name="culture">The culture info.</param>
        public Speed(string inStr, CultureInfo culture)
            : this(inStr, culture, SpeedPreferences.DisplaySpeedUoM)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Speed"/> struct from text such as
        /// "12.5 knot" or "3 m/s".
        /// </summary>
        /// <param name="inStr">The value string.</param>
        /// <param name="culture">The culture info.</param>
        /// <param name="defaultUnits">The units used when the text names none.</param>
        /// <exception cref="System.ArgumentException">Invalid speed format</exception>
        public Speed(string inStr, CultureInfo culture, SpeedUnit defaultUnits)
        {
            // Blank text yields zero in the default units.
            if (string.IsNullOrWhiteSpace(inStr))
            {
                this.value = 0;
                this.units = defaultUnits;
                return;
            }

            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }

            try
            {
                // Unit symbols are case-sensitive ("m/s", "km/h"), so only the number is cleaned
                // up here: trimmed and without group separators.
                inStr = inStr.Trim().Replace(culture.NumberFormat.NumberGroupSeparator, string.Empty);

                // The leading run of digits, signs, separators and exponent is the number; the
                // rest is the unit text.
                int i = 0;
                while (i < inStr.Length)
                {
                    var c = inStr[i];
                    if ((c >= '0' && c <= '9') || (i > 0 && (c == 'e' || c == 'E') && i + 1 < inStr.Length && (char.IsDigit(inStr[i + 1]) || inStr[i + 1] == '-' || inStr[i + 1] == '+')))
                    {
                        i++;
                        continue;
                    }

                    var s = c.ToString();
                    if (s == culture.NumberFormat.NegativeSign ||
                        s == culture.NumberFormat.PositiveSign ||
                        s == culture.NumberFormat.NumberDecimalSeparator)
                    {
                        i++;
                        continue;
                    }

                    break;
                }

                if (i > 0)
                {
                    // Text the scan accepted but double cannot read gives a value of zero.
                    if (!double.TryParse(
                        inStr.Substring(0, i),
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                            NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
                        culture,
                        out this.value))
                    {
                        this.value = 0;
                    }
                }
                else
                {
                    this.value = 0;
                }

                string uomStr = inStr.Substring(i).Trim();

                if (string.IsNullOrWhiteSpace(uomStr))
                {
                    this.units = defaultUnits;
                }
                else if (SpeedUnits.TryParseSpeedUnit(uomStr, out var uom))
                {
                    this.units = uom;
                }
                else if (SpeedUnits.TryParseSpeedUnit(uomStr.ToLowerInvariant(), out uom))
                {
                    this.units = uom;
                }
                else if (Enum.TryParse(uomStr, true, out uom) && Enum.IsDefined(typeof(SpeedUnit), uom))
                {
                    this.units = uom;
                }
                else
                {
                    // Unit text that is not recognised falls back to the default units.
                    this.units = defaultUnits;
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid speed format", ex);
            }
        }

        /// <summary>Gets the value in <see cref="Units"/>.</summary>
        [DataMember(Name = "Value")]
        public double Value { get => this.value; private set => this.value = value; }

        /// <summary>Gets the units of measure.</summary>
        [DataMember(Name = "Units")]
        public SpeedUnit Units { get => this.units; private set => this.units = value; }

        /// <summary>
        /// The value in the display speed unit, recomputed on every read from the current
        /// preference.
        /// </summary>
        public double DisplayValue => ToUnitType(SpeedPreferences.DisplaySpeedUoM).Value;

        /// <summary>
        /// The value in the display sound velocity unit.
        /// </summary>
        public double DisplaySoundVelocityValue => ToUnitType(SpeedPreferences.DisplaySoundVelocityUoM).Value;

        /// <summary>Gets a value indicating whether the value is zero.</summary>
        public bool IsEmpty => this.value == 0d;

        /// <summary>Gets a value indicating whether the value is infinite.</summary>
        public bool IsInfinity => double.IsInfinity(this.value);

        /// <summary>Gets a value indicating whether the value is invalid.</summary>
        public bool IsInvalid => double.IsNaN(this.value);

        /// <summary>Gets a value indicating whether the value is valid.</summary>
        public bool IsValid => !this.IsInvalid;

        /// <summary>Gets the speed in metres per second.</summary>
        public double MetresPerSecond => ToUnitType(SpeedUnit.MPS).Value;

        /// <summary>Gets the speed in metres per second.</summary>
        public double MetersPerSecond => MetresPerSecond;

        /// <summary>Gets the speed in centimetres per second.</summary>
        public double CentimetresPerSecond => ToUnitType(SpeedUnit.CMPS).Value;

        /// <summary>Gets the speed in feet per second.</summary>
        public double FeetPerSecond => ToUnitType(SpeedUnit.FTPS).Value;

        /// <summary>Gets the speed in knots.</summary>
        public double Knots => ToUnitType(SpeedUnit.KNOT).Value;

        /// <summary>Gets the speed in kilometres per hour.</summary>
        public double KilometresPerHour => ToUnitType(SpeedUnit.KMPH).Value;

        /// <summary>Gets the speed in statute miles per hour.</summary>
        public double MilesPerHour => ToUnitType(SpeedUnit.MIPH).Value;

        /// <summary>Gets the speed in metres per year.</summary>
        public double MetresPerYear => ToUnitType(SpeedUnit.MPA).Value;

        /// <summary>
        /// Rounds to the specified number of decimals in the stored units.
        /// </summary>
        public Speed Round(int decimals)
        {
            return new Speed(Math.Round(this.value, decimals), this.units);
        }

        /// <summary>Gets the speed in metres per second.</summary>
        public Speed ToMetersPerSecond() => ToUnitType(SpeedUnit.MPS);

        /// <summary>Gets the speed in metres per second.</summary>
        public Speed ToMetresPerSecond() => ToUnitType(SpeedUnit.MPS);

        /// <summary>Gets the speed in feet per second.</summary>
        public Speed ToFeetPerSecond() => ToUnitType(SpeedUnit.FTPS);

        /// <summary>Gets the speed in knots.</summary>
        public Speed ToKnots() => ToUnitType(SpeedUnit.KNOT);

        /// <summary>Gets the speed in kilometres per hour.</summary>
        public Speed ToKilometersPerHour() => ToUnitType(SpeedUnit.KMPH);

        /// <summary>Gets the speed in statute miles per hour.</summary>
        public Speed ToStatuteMilesPerHour() => ToUnitType(SpeedUnit.MIPH);

        /// <summary>Gets the speed in the display speed unit.</summary>
        public Speed ToDisplay() => ToUnitType(SpeedPreferences.DisplaySpeedUoM);

        /// <summary>
        /// Converts to the "distance unit per second" that matches the distance display unit
        /// (<see cref="Length.DistanceUnitOfMeasureCode"/>), so that the value multiplied by seconds
        /// gives a distance in that unit. Falls back to metres per second when no speed unit
        /// matches the distance unit.
        /// </summary>
        public Speed ToMatchDistanceUnits()
        {
            var lengthUnit = LengthUnits.GetUnit(Length.DistanceUnitOfMeasureCode);
            var metresPerUnit = lengthUnit.FactorB / lengthUnit.FactorC;

            foreach (var unit in SpeedUnits.Units)
            {
                // Only per-second rows (FactorC of one) whose length factor matches qualify.
                if (unit.FactorA == 0 && unit.FactorD == 0 && unit.FactorC == 1 &&
                    Math.Abs(unit.FactorB - metresPerUnit) <= 1e-12 * Math.Abs(metresPerUnit))
                {
                    return ToUnitType((SpeedUnit)unit.Code);
                }
            }

            return ToUnitType(SpeedUnit.MPS);
        }

        /// <summary>Converts Speed to specified Speed units.</summary>
        /// <param name="unitType">Type of unit.</param>
        /// <returns>A Speed in the specified unit type.</returns>
        public Speed ToUnitType(SpeedUnit unitType)
        {
            return SpeedUnits.ToUnitType(this, unitType);
        }

        public Speed ToUnitType(Unit unit)
        {
            return SpeedUnits.ToUnitType(this, unit);
        }

        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <param name="format">Formatting with V for value and U for unit of measure.</param>
        /// <returns>The string representing the value.</returns>
        public string ToString(string format)
        {
            return this.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Get the report string value of a Speed using a formatting string. Formatting must
        /// reflect V for Value, and U for unit of measure (UU for its name), for example "V U" or
        /// "#,##0.000 u".
        /// </summary>
        /// <param name="format">The format; null or empty uses the display speed format.</param>
        /// <param name="formatProvider">Culture under which to format.</param>
        /// <returns>The value and UOM as formatted.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            CultureInfo culture = formatProvider as CultureInfo;
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }

            // Infinite and NaN values return only a marker, with no unit text.
            if (double.IsPositiveInfinity(this.value))
            {
                return culture.NumberFormat.PositiveInfinitySymbol;
            }

            if (double.IsNegativeInfinity(this.value))
            {
                return culture.NumberFormat.NegativeInfinitySymbol;
            }

            if (double.IsNaN(this.value))
            {
                return "--";
            }

            if (format == null || format.Length == 0)
            {
                format = SpeedPreferences.DisplaySpeedFormat;
            }

            format = format.ToUpper(CultureInfo.InvariantCulture);
            if (string.Compare(format, "G", true, culture) == 0)
                format = "#,##0.000 U";

            // V is the value placeholder; U letters are copied through as literals by the number
            // formatting and replaced with the unit afterwards.
            format = format.Replace("V", "0");
            format = this.Value.ToString(format, culture);

            var iUoM = format.IndexOf("U");
            if (iUoM > -1)
            {
                var iUoMEnd = format.LastIndexOf("U");
                var sU = format.Substring(iUoM, iUoMEnd - iUoM + 1);
                // One U gives the unit symbol and an adjacent UU the unit name.
                switch (sU.Length)
                {
                    case 1:
                        format = format.Replace("U", SpeedUnits.GetUnitOfMeasureSymbol(this.units));
                        break;
                    case 2:
                        format = format.Replace("UU", SpeedUnits.GetUnitOfMeasureName(this.units));
                        break;
                }
            }

            return format;
        }

        /// <summary>
        /// Formats the speed in the display speed unit with the display speed format.
        /// </summary>
        public string ToSpeedDisplayString()
        {
            return ToUnitType(SpeedPreferences.DisplaySpeedUoM).ToString(SpeedPreferences.DisplaySpeedFormat);
        }

        /// <summary>
        /// Formats the speed value (without unit) in the display speed unit.
        /// </summary>
        public string ToSpeedDisplayValueString()
        {
            return ToUnitType(SpeedPreferences.DisplaySpeedUoM).ToString(SpeedPreferences.DisplaySpeedValueFormat);
        }

        /// <summary>
        /// Formats the speed in the display sound velocity unit with the sound velocity format.
        /// </summary>
        public string ToSoundVelocityDisplayString()
        {
            return ToUnitType(SpeedPreferences.DisplaySoundVelocityUoM).ToString(SpeedPreferences.DisplaySoundVelocityFormat);
        }

        /// <summary>
        /// Formats the speed value (without unit) in the display sound velocity unit.
        /// </summary>
        public string ToSoundVelocityDisplayValueString()
        {
            return ToUnitType(SpeedPreferences.DisplaySoundVelocityUoM).ToString(SpeedPreferences.DisplaySoundVelocityValueFormat);
        }

        public string SpeedUnitName()
        {
            return SpeedPreferences.DisplaySpeedUnitName;
        }

        public string SpeedUnitAbbreviation()
        {
            return SpeedPreferences.DisplaySpeedUnitAbbreviation;
        }

        public override bool Equals(object obj)
        {
            if (obj is Speed)
                return this.Equals((Speed)obj);
            return false;
        }

        public override int GetHashCode()
        {
            // The hash is taken from the metres-per-second value, because Equals compares values
            // across units.
            return this.MetresPerSecond.GetHashCode();
        }

        public override string ToString()
        {
            return this.ToString(SpeedPreferences.DisplaySpeedFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>Parses the specified value in the current culture.</summary>
        public static Speed Parse(string value)
        {
            return new Speed(value);
        }

        /// <summary>Parses the specified value.</summary>
        public static Speed Parse(string value, CultureInfo culture)
        {
            return new Speed(value, culture);
        }

        /// <summary>Parses the specified value; text without a unit takes <paramref name="defaultUnits"/>.</summary>
        public static Speed Parse(string value, CultureInfo culture, SpeedUnit defaultUnits)
        {
            return new Speed(value, culture, defaultUnits);
        }

        /// <summary>Parses the specified value in the current culture; text without a unit takes <paramref name="defaultUnits"/>.</summary>
        public static Speed Parse(string value, SpeedUnit defaultUnits)
        {
            return new Speed(value, CultureInfo.CurrentCulture, defaultUnits);
        }

        /// <summary>Parses the specified value; returns false instead of throwing on bad text.</summary>
        public static bool TryParse(string value, CultureInfo culture, out Speed result)
        {
            try
            {
                result = new Speed(value, culture);
                return true;
            }
            catch (ArgumentException)
            {
                result = Invalid;
                return false;
            }
        }

        /// <summary>Creates a new Speed in metres per second.</summary>
        public static Speed FromMetersPerSecond(double value)
        {
            return new Speed(value, SpeedUnit.MPS);
        }

        /// <summary>Creates a new Speed in metres per second; null gives Invalid.</summary>
        public static Speed FromMetersPerSecond(double? value)
        {
            if (value.HasValue)
                return new Speed(value.Value, SpeedUnit.MPS);
            return Invalid;
        }

        /// <summary>Creates a new Speed in metres per second.</summary>
        public static Speed FromMetresPerSecond(double value)
        {
            return new Speed(value, SpeedUnit.MPS);
        }

        /// <summary>Creates a new Speed in feet per second.</summary>
        public static Speed FromFeetPerSecond(double value)
        {
            return new Speed(value, SpeedUnit.FTPS);
        }

        /// <summary>Creates a new Speed in knots.</summary>
        public static Speed FromKnots(double value)
        {
            return new Speed(value, SpeedUnit.KNOT);
        }

        /// <summary>Creates a new Speed in knots; null gives Invalid.</summary>
        public static Speed FromKnots(double? value)
        {
            if (value.HasValue)
                return new Speed(value.Value, SpeedUnit.KNOT);
            return Invalid;
        }

        /// <summary>Creates a new Speed in kilometres per hour.</summary>
        public static Speed FromKilometersPerHour(double value)
        {
            return new Speed(value, SpeedUnit.KMPH);
        }

        /// <summary>Creates a new Speed in kilometres per hour; null gives Invalid.</summary>
        public static Speed FromKilometersPerHour(double? value)
        {
            if (value.HasValue)
                return new Speed(value.Value, SpeedUnit.KMPH);
            return Invalid;
        }

        /// <summary>Creates a new Speed in statute miles per hour.</summary>
        public static Speed FromStatuteMilesPerHour(double value)
        {
            return new Speed(value, SpeedUnit.MIPH);
        }

        /// <summary>Creates a new Speed in the display speed unit.</summary>
        public static Speed FromDisplaySpeedUnit(double value = 0)
        {
            return new Speed(value, SpeedPreferences.DisplaySpeedUoM);
        }

        /// <summary>
        /// Builds a Speed from a value and an EPSG/HDF5 unit of measure code (1026 m/s, 1027 mm/a,
        /// 1034 cm/a, 1042 m/a).
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">No speed unit has the code.</exception>
        public static Speed FromEpsgUom(double value, int epsgUomCode)
        {
            var unit = SpeedUnits.Units.FirstOrDefault(u => u.EpsgCode == epsgUomCode);
            if (unit == null)
                throw new ArgumentOutOfRangeException(nameof(epsgUomCode), epsgUomCode, "Unsupported speed unit of measure code");
            return new Speed(value, (SpeedUnit)unit.Code);
        }

        /// <summary>
        /// Builds a Speed from a value and an EPSG/HDF5 unit of measure code.
        /// </summary>
        public static Speed FromEpsgUom(double value, SpeedUomCode epsgUomCode)
        {
            return FromEpsgUom(value, (int)epsgUomCode);
        }

        /// <summary>
        /// Parses the unit of measure from its enum name, such as "KNOT".
        /// </summary>
        public static SpeedUnit ParseSpeedUnit(string value)
        {
            return (SpeedUnit)Enum.Parse(typeof(SpeedUnit), value);
        }

        /// <summary>Adds Speed values together and generates a new Speed value.</summary>
        public static Speed operator +(Speed left, Speed right)
        {
            return left.Add(right);
        }

        /// <summary>Subtracts Speed values.</summary>
        public static Speed operator -(Speed left, Speed right)
        {
            return left.Subtract(right);
        }

        /// <summary>Negates a Speed value.</summary>
        public static Speed operator -(Speed value)
        {
            return new Speed(-value.Value, value.Units);
        }

        /// <summary>Multiplies a Speed value by another Speed value.</summary>
        public static Speed operator *(Speed left, Speed right)
        {
            return left.Multiply(right);
        }

        /// <summary>Multiplies a Speed by a number.</summary>
        public static Speed operator *(Speed left, double right)
        {
            return left.Multiply(right);
        }

        /// <summary>Multiplies a Speed by a number.</summary>
        public static Speed operator *(double left, Speed right)
        {
            return right.Multiply(left);
        }

        /// <summary>Divides a Speed value by a Speed value.</summary>
        public static Speed operator /(Speed left, Speed right)
        {
            return left.Divide(right);
        }

        /// <summary>Divides a Speed value by a number.</summary>
        public static Speed operator /(Speed left, double right)
        {
            return left.Divide(right);
        }

        /// <summary>Distance covered at this speed in the given time.</summary>
        public static Length operator *(Speed speed, TimeSpan time)
        {
            return Length.FromMetres(speed.MetresPerSecond * time.TotalSeconds);
        }

        /// <summary>Returns true if left Speed value is less than right Speed value.</summary>
        public static bool operator <(Speed left, Speed right)
        {
            return left.CompareTo(right) < 0;
        }

        /// <summary>Returns true if left Speed value is less than or equal to right Speed value.</summary>
        public static bool operator <=(Speed left, Speed right)
        {
            return left.CompareTo(right) < 0 || left.Equals(right);
        }

        /// <summary>Compares two Speed values.</summary>
        public static bool operator ==(Speed left, Speed right)
        {
            return left.Equals(right);
        }

        /// <summary>Compares two Speed values.</summary>
        public static bool operator !=(Speed left, Speed right)
        {
            return !(left == right);
        }

        /// <summary>Returns true if left Speed value is greater than or equal to right Speed value.</summary>
        public static bool operator >=(Speed left, Speed right)
        {
            return left.CompareTo(right) > 0 || left.Equals(right);
        }

        /// <summary>Returns true if left Speed is greater than right Speed.</summary>
        public static bool operator >(Speed left, Speed right)
        {
            return left.CompareTo(right) > 0;
        }

        /// <summary>
        /// Adds a Speed value to another Speed value; the result keeps this value's units.
        /// </summary>
        public Speed Add(Speed value)
        {
            return new Speed(this.Value + value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>Adds a number, taken in this value's units.</summary>
        public Speed Add(double value)
        {
            return new Speed(this.Value + value, this.Units);
        }

        /// <summary>Subtracts a Speed value; the result keeps this value's units.</summary>
        public Speed Subtract(Speed value)
        {
            return new Speed(this.Value - value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>Subtracts a number, taken in this value's units.</summary>
        public Speed Subtract(double value)
        {
            return new Speed(this.Value - value, this.Units);
        }

        /// <summary>Multiplies by another Speed value converted into this value's units.</summary>
        public Speed Multiply(Speed value)
        {
            return new Speed(this.Value * value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>Multiplies a Speed value by a number.</summary>
        public Speed Multiply(double value)
        {
            return new Speed(this.Value * value, this.Units);
        }

        /// <summary>Divides by another Speed value converted into this value's units.</summary>
        public Speed Divide(Speed value)
        {
            return new Speed(this.Value / value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>Divides a Speed value by a number.</summary>
        public Speed Divide(double value)
        {
            return new Speed(this.Value / value, this.Units);
        }

        /// <summary>Increments a Speed value by 1 of its own units.</summary>
        public Speed Increment()
        {
            return new Speed(this.Value + 1, this.Units);
        }

        /// <summary>Decrements a Speed value by 1 of its own units.</summary>
        public Speed Decrement()
        {
            return new Speed(this.Value - 1, this.Units);
        }

        /// <summary>Returns the magnitude of the speed in the same units.</summary>
        public Speed Absolute()
        {
            return new Speed(Math.Abs(this.Value), this.Units);
        }

        public bool IsLessThan(Speed value)
        {
            return this.CompareTo(value) < 0;
        }

        public bool IsLessThanOrEqualTo(Speed value)
        {
            return this.CompareTo(value) < 0 || this.Equals(value);
        }

        public bool IsGreaterThan(Speed value)
        {
            return this.CompareTo(value) > 0;
        }

        public bool IsGreaterThanOrEqualTo(Speed value)
        {
            return this.CompareTo(value) > 0 || this.Equals(value);
        }

        /// <summary>Makes an explicit conversion from <see cref="System.String" /> to <see cref="Speed" />.</summary>
        public static explicit operator Speed(string value)
        {
            return new Speed(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Makes an explicit conversion from <see cref="Speed" /> to <see cref="System.String" />.</summary>
        public static explicit operator string(Speed value)
        {
            return value.ToString(SpeedPreferences.DisplaySpeedFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Compares to another value after converting it to this value's units. Two invalid
        /// values are equal, so <c>speed == Speed.Invalid</c> tests for an invalid speed.
        /// </summary>
        public bool Equals(Speed other)
        {
            if (this.IsInvalid || other.IsInvalid)
                return this.IsInvalid && other.IsInvalid;
            return this.value == other.ToUnitType(this.units).Value;
        }

        /// <summary>
        /// Compares to another value, rounded in this value's units to the given decimals.
        /// </summary>
        public bool Equals(Speed other, int decimals)
        {
            if (this.IsInvalid && other.IsInvalid)
                return true;
            if (this.IsInfinity && other.IsInfinity)
                return true;
            return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
        }

        /// <summary>
        /// Compares to another Speed value after converting it into this value's units. Invalid
        /// sorts first.
        /// </summary>
        public int CompareTo(Speed other)
        {
            return this.value.CompareTo(other.ToUnitType(this.units).Value);
        }

        public int CompareTo(object obj)
        {
            if (obj is Speed speed)
                return CompareTo(speed);
            throw new ArgumentException("Object is not a Speed.");
        }
    }
}
