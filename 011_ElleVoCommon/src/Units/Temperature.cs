/*
 * Represents a temperature as a double paired with a TemperatureUnit, keeping the number in
 * whatever unit it was created in rather than normalising it. Values come in from numbers,
 * nullable numbers, XML attributes or free-form strings, and go out through culture-aware
 * formatting, XML or data-contract serialization. Arithmetic, equality and comparison between two
 * temperatures first convert the right-hand operand into this instance's unit through
 * TemperatureUnits, so results carry the left operand's unit. Display format and the default unit
 * for unit-less strings come from the global TemperaturePreferences, so changing those preferences
 * changes both string output and parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Linq;

using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// A structure for representing temperature or temperature differential values in any unit the application supports
    /// </summary>
    [DataContract]
    public struct Temperature : IUnit<Temperature>, IFormattable, IComparable<Temperature>, IEquatable<Temperature>
    {
        /// <summary>
        /// IsInvalid tests for NaN rather than this exact field, so any NaN produced by arithmetic,
        /// such as 0/0 in Divide, also counts as invalid.
        /// </summary>
        public static readonly double InvalidValue = double.NaN;

        /// <summary>
        /// The stored number is interpreted in this unit; nothing converts it to BaseUnit on
        /// construction.
        /// </summary>
        private TemperatureUnit units;
        private double value;

        public static TemperatureUnit  BaseUnit          { get; } = TemperatureUnit.K;
        /// <summary>
        /// Built once from the enum's declared values, in declaration order.
        /// </summary>
        public static TemperatureUnit[] AllUnits          { get; } = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<TemperatureUnit>(Enum.GetValues(typeof(TemperatureUnit))));

        public static Temperature Invalid          { get; }
        public static Temperature Zero             { get; }
        public static Temperature PositiveInfinity { get; }
        public static Temperature NegativeInfinity { get; }

        /// <summary>
        /// All four sentinels are held in Kelvin. Invalid.Equals(x) is false for every x, including
        /// Invalid itself, because its stored NaN never satisfies ==.
        /// </summary>
        static Temperature()
        {
            Zero             = new Temperature(0, BaseUnit);
            Invalid          = new Temperature(double.NaN, BaseUnit);
            PositiveInfinity = new Temperature(double.PositiveInfinity, BaseUnit);
            NegativeInfinity = new Temperature(double.NegativeInfinity, BaseUnit);
        }

        #region Constructors

        public static Temperature FromUnit(double value, Unit unit)
        {
            // Relies on the Unit's Code matching the numeric value of a TemperatureUnit member;
            // the cast does not check it.
            return new Temperature(value, (TemperatureUnit)unit.Code);
        }

        public static Temperature FromUnit(double? value, Unit unit)
        {
            // A missing value maps to Invalid (NaN in Kelvin), not to zero.
            return value.HasValue ? new Temperature(value.Value, (TemperatureUnit)unit.Code) : Invalid;
        }

        public Temperature(Temperature temperature)
        {
            value = temperature.Value;
            units = temperature.Units;
        }

        /// <summary>
        /// A bare number is taken as Kelvin, the base unit, regardless of the display preference
        /// used by the string constructors.
        /// </summary>
        public Temperature(double value)
        {
            this.value = value;
            units = TemperatureUnit.K;
        }

        public Temperature(double? value)
        {
            // Null becomes NaN, so the result reports IsInvalid.
            this.value = value.HasValue ? value.Value : InvalidValue;
            units = TemperatureUnit.K;
        }

        public Temperature(double value, TemperatureUnit units)
        {
            this.value = value;
            this.units = units;
        }

        public Temperature(XElement xElement)
        {
            // Throws if the Value attribute is missing, since casting a null XAttribute to double
            // is not allowed.
            value = (double)xElement.Attribute("Value");
            units = xElement.GetAttributeValue<TemperatureUnit>("UoM");
        }

        public Temperature(XElement xElement, Temperature defaultValue)
        {
            // Any failure reading either attribute replaces both fields with defaultValue, so a
            // parsed number is never paired with a default unit or vice versa.
            try
            {
                value = (double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue<TemperatureUnit>("UoM");
            }
            catch
            {
                value = defaultValue.Value;
                units = defaultValue.Units;
            }
        }

        public XElement ToXElement(XName name)
        {
            // Writes the same attribute names the XElement constructors read, so the element can
            // be read back.
            return new XElement(name, new XAttribute("Value", value), new XAttribute("UoM", units));
        }

        /// <summary>
        /// Uses the current culture and the preferred display unit for input without a unit.
        /// </summary>
        public Temperature(string value)
            : this(value, CultureInfo.CurrentCulture)
        { }

        public Temperature(string inStr, CultureInfo culture)
            : this(inStr, culture, TemperaturePreferences.DisplayTemperatureUoM)
        { }

        // string will be of the form "nnnnn*uu" where the "*" character can be evaluated as either whitespace and "uu" is an abbreviation or short unit name
        // with variants of # ##0. and #.##0,
        public Temperature(string inStr, CultureInfo culture, TemperatureUnit defaultUnits)
        {
            // Blank input yields zero in defaultUnits, not Invalid.
            if (string.IsNullOrWhiteSpace(inStr))
            {
                value = 0;
                units = defaultUnits;
                return;
            }

            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            try
            {
                // Example with en-US: " 1,234.5 degc" becomes "1234.5 DEGC" after trimming,
                // upper-casing and removing the group separator.
                inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator ,"");

                int i = 0;
                // Scans the leading run of digits, signs and separators; in "1234.5 DEGC" it stops
                // at the space with i = 6.
                while (i < inStr.Length)
                {
                    char t = inStr[i];
                    if (t >= '0' && t <= '9')
                        i++;
                    else if ((t.ToString() == culture.NumberFormat.NegativeSign) ||
                             (t.ToString() == culture.NumberFormat.PositiveSign) ||
                             (t.ToString() == culture.NumberFormat.NumberGroupSeparator) ||
                             (t.ToString() == culture.NumberFormat.NumberDecimalSeparator))
                        i++;
                    else
                        break;
                }

                // No numeric prefix, or a prefix that TryParse rejects such as "1-2", silently
                // yields 0 rather than an exception.
                if (i > 0)
                {
                    if (!double.TryParse(inStr.Substring(0, i), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands |
                                        NumberStyles.AllowExponent, culture, out value))
                        value = 0;
                }
                else
                {
                    value = 0;
                }

                // Whatever follows the number is the unit text, lower-cased before lookup;
                // unrecognised text such as "25 XYZ" keeps 25 but falls back to defaultUnits.
                string unit = inStr.Substring(i).Trim();

                if (string.IsNullOrWhiteSpace(unit))
                {
                    units = defaultUnits;
                }
                else
                {
                    if (!TemperatureUnits.TryParseTemperatureUnit(unit.ToLower(), out units))
                        units = defaultUnits;
                }
            }
            catch (Exception ex)
            {
                // Only unexpected exceptions reach here; malformed numbers and units are already
                // absorbed above.
                throw new ArgumentException("Invalid temperature format", ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The data-contract serializer uses these properties, and the private setters let
        /// deserialization assign them.
        /// </summary>
        [DataMember(Name = "Value")]
        public double Value
        {
            get => value;
            private set => this.value = value;
        }

        [DataMember(Name = "Units")]
        public TemperatureUnit Units
        {
            get => units;
            private set => units = value;
        }

        public bool IsEmpty
        {
            // Only the stored number is tested, so whether a temperature counts as empty depends
            // on the unit it is held in.
            get => value == 0;
        }

        public bool IsInfinity
        {
            get => double.IsInfinity(value);
        }

        public bool IsInvalid
        {
            get => double.IsNaN(value);
        }

        public bool IsValid
        {
            get=> !IsInvalid;
        }

        public double Celcius
        {
            // Converts on every read; the stored value and unit are unchanged.
            get => ToCelcius().Value;
        }

        public double Fahrenheit
        {
            get => ToFahrenheit().Value;
        }

        public double Kelvin
        {
            get => ToKelvin().Value;
        }

        public static IEnumerable<Tuple<TemperatureUnit, string, string>> TemperatureUnitOfMeasureOptions
        {
            get => TemperatureUnits.TemperatureUnitOfMeasureOptions;
        }

        public static IEnumerable<Tuple<TemperatureUnit, string, string>> CommonTemperatureUnitOfMeasureOptions
        {
            get => TemperatureUnits.CommonTemperatureUnitOfMeasureOptions;
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Round to specific number of decimal places.
        /// </summary>
        /// <remarks>
        /// This is mainly useful for rounding temperatures when going from one
        /// unit to another since a rounding error introduced by the conversion
        /// will typically only affect the last decimal place in the target unit.
        /// </remarks>
        /// <param name="decimals"></param>
        /// <returns>
        /// A Temperature based on this instance rounded to the 
        /// specified number of decimal places.
        /// </returns>
        public Temperature Round(int decimals)
        {
            // Math.Round defaults to banker's rounding, so Round(0) on 2.5 DEGC gives 2 DEGC and
            // on 3.5 DEGC gives 4 DEGC.
            return (new Temperature(Math.Round(value, decimals), units));
        }

        // COnvert to standard unit types

        public Temperature ToCelcius() => ToUnitType(TemperatureUnit.DEGC);

        public Temperature ToFahrenheit() => ToUnitType(TemperatureUnit.DEGF);

        public Temperature ToKelvin() => ToUnitType(TemperatureUnit.K);

        public Temperature ToRankine() => ToUnitType(TemperatureUnit.DEGR);


        // Conversion to other unit types

        public Temperature ToUnitType(TemperatureUnit unitType)
        {
            // All unit conversion is delegated to TemperatureUnits; the operators and comparisons
            // below depend on it.
            return TemperatureUnits.ToUnitType(this, unitType);
        }

        public Temperature ToUnitType(Unit unitType)
        {
            return TemperatureUnits.ToUnitType(this, unitType);
        }

        #endregion

        #region String Formatting

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        // "U" and "UU" are shortand. The combination of "V" and "U" are the same as the SUAP "G" format and is shorthand for: "#,##0.00 U"
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The provider must be a CultureInfo or null; null falls back to the current culture.
            CultureInfo culture = (CultureInfo)formatProvider ?? CultureInfo.CurrentCulture;
            // Infinity and NaN are handled before formatting, so NaN always shows as "--" and no
            // unit is appended to any of the three.
            if (double.IsPositiveInfinity(value))
            {
                return culture.NumberFormat.PositiveInfinitySymbol;
            }
            if (double.IsNegativeInfinity(value))
            {
                return culture.NumberFormat.NegativeInfinitySymbol;
            }
            if (double.IsNaN(value))
            {
                return "--";
            }

            if (format == null || format.Length == 0)
            {
                format = TemperaturePreferences.DisplayTemperatureFormat;
            }
            // Upper-casing lets "g", "v" and "u" work as tokens, but it also upper-cases every
            // other letter in a custom format.
            format = format.ToUpper(CultureInfo.InvariantCulture);

            if (string.Compare(format, "G", true, culture) == 0)
            {
                // "G" expands to "#,##0.00 U"; the culture supplies the separators when formatting.
                format = "#,##0.00 U";
            }

            // "V" becomes the digit placeholder "0"; for example "V U" with 21.4 becomes "0 U",
            // formats to "21 U", and the U is then replaced by the symbol.
            format = format.Replace("V", "0");
            // Characters that are not numeric format specifiers, such as U and spaces, are copied
            // into the output as literals, which leaves the U markers for the step below.
            format = Value.ToString(format, culture);

            // Now handle Units of measure formatting
            int uuPos = format.IndexOf("U");
            if (uuPos > -1)
            {
                int luuPos = format.LastIndexOf("U");
                // The span from the first to the last U picks the replacement: length 1 gives the
                // symbol, length 2 gives the full name, and any longer span, such as "U U", is
                // left unreplaced.
                switch (format.Substring(uuPos, (luuPos - uuPos) + 1).Length)
                {
                    case 1:
                        format = format.Replace("U", TemperatureUnits.GetUnitOfMeasureSymbol(units));
                        break;

                    case 2:
                        format = format.Replace("UU", TemperatureUnits.GetUnitOfMeasureName(units));
                        break;
                }
            }

            return (format);
        }

        /// <summary>
        /// Temperaure value formatted using global preferences.
        /// </summary>
        /// <returns></returns>
        public string ToTemperatureDisplayString()
        {
            // Converts into the preferred display unit first, so output does not depend on the
            // unit the value is stored in.
            return ToUnitType(TemperaturePreferences.DisplayTemperatureUoM).ToString(TemperaturePreferences.DisplayTemperatureFormat);
        }

        /// <summary>
        /// Temperaure value formatted using global preferences (value Only).
        /// </summary>
        /// <returns></returns>
        public string ToTemperatureDisplayValueString()
        {
            return ToUnitType(TemperaturePreferences.DisplayTemperatureUoM).ToString(TemperaturePreferences.DisplayTemperatureValueFormat);
        }

        public string TemperatureUnitName()
        {
            // Returns the global preference, not this instance's Units.
            return TemperaturePreferences.DisplayTemperatureUnitName;
        }

        public string TemperatureUnitAbbreviation()
        {
            return TemperaturePreferences.DisplayTemperatureUnitAbbreviation;
        }

        public override bool Equals(object obj)
        {
            if (obj is Temperature)
                return Equals((Temperature)obj);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the Kelvin value instead of the stored number, so the hash does not depend on
            // the unit the temperature was created in.
            return ToKelvin().Value.GetHashCode();
        }

        /// <summary>
        /// Temperaure value formatted to the current culture.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString(TemperaturePreferences.DisplayTemperatureFormat, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Statics

        /// <summary>
        /// Parses a string value for a temperature
        /// </summary>
        /// <param name="value">string containing a temperature with a value and unit</param>
        /// <returns>Temperature</returns>
        /// <exception cref="System.ArgumentException">
        /// </exception>
        public static Temperature Parse(string value)
        {
            // Goes through the explicit string operator, which is the same as Parse(value,
            // CultureInfo.CurrentCulture) with the preferred unit as default.
            var result = (Temperature)value;
            return result;
        }

        public static Temperature Parse(string value, CultureInfo culture)
        {
            var result = new Temperature(value, culture);
            return result;
        }

        public static Temperature FromCelcius(double value)
        {
            return new Temperature(value, TemperatureUnit.DEGC);
        }

        public static Temperature FromFahrenheit(double? value)
        {
            // Null gives Invalid, matching FromUnit(double?, Unit).
            return value.HasValue ? new Temperature(value.Value, TemperatureUnit.DEGF) : Invalid;
        }

        public static Temperature FromKelvin(double value)
        {
            return new Temperature(value, TemperatureUnit.K);
        }

        public static Temperature FromRankine(double value)
        {
            return new Temperature(value, TemperatureUnit.DEGR);
        }

        public static TemperatureUnit ParseTemperatureUnit(string value)
        {
            // Enum.Parse is case-sensitive on member names and throws for unknown text, unlike the
            // string constructor, which falls back to a default unit.
            return (TemperatureUnit)Enum.Parse(typeof(TemperatureUnit), value);
        }

        #endregion

        #region Operators


        public static Temperature operator + (Temperature left, Temperature right)
        {
            return (left.Add(right));
        }

        public static Temperature operator - (Temperature left, Temperature right)
        {
            return (left.Subtract(right));
        }

        /// <summary>
        /// The right operand is converted into the left operand's unit before multiplying, and the
        /// product keeps the left operand's unit.
        /// </summary>
        public static Temperature operator * (Temperature left, Temperature right)
        {
            return (left.Multiply(right));
        }

        public static Temperature operator * (Temperature left, double right)
        {
            return (left.Multiply(right));
        }

        public static Temperature operator / (Temperature left, Temperature right)
        {
            return (left.Divide(right));
        }

        public static bool operator <(Temperature left, Temperature right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(Temperature left, Temperature right)
        {
            // True when strictly less or when Equals holds after converting right into left's
            // unit.
            return left.CompareTo(right) < 0 || left.Equals(right);
        }

        public static bool operator == (Temperature left, Temperature right)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)left is null) || ((object)right is null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator != (Temperature left, Temperature right)
        {
            return !(left == right);
        }

        public static bool operator >= (Temperature left, Temperature right)
        {
            return left.CompareTo(right) > 0 || left.Equals(right);
        }

        public static bool operator > (Temperature left, Temperature right)
        {
            return left.CompareTo(right) > 0;
        }

        public Temperature Add(Temperature value)
        {
            // Converts the argument into this unit before adding, so the sum keeps this instance's
            // unit.
            return (new Temperature(Value + value.ToUnitType(Units).Value, Units));
        }

        public Temperature Add(double value)
        {
            // The raw number is taken in the current unit: 20 DEGC Add(5) gives 25 DEGC.
            return (new Temperature(Value + value, Units));
        }

        public Temperature Subtract(Temperature value)
        {
            return (new Temperature(Value - value.ToUnitType(Units).Value, Units));
        }

        public Temperature Subtract(double value)
        {
            return (new Temperature(Value - value, Units));
        }

        public Temperature Multiply(Temperature value)
        {
            return (new Temperature(Value * value.ToUnitType(units).Value, Units));
        }

        public Temperature Multiply(double value)
        {
            return (new Temperature(Value * value, Units));
        }

        public Temperature Divide(Temperature value)
        {
            return (new Temperature(Value / value.ToUnitType(units).Value, Units));
        }

        public Temperature Divide(double value)
        {
            return (new Temperature(Value / value, Units));
        }

        public Temperature Increment()
        {
            // Steps by one of whatever unit is stored, so the size of the step depends on Units.
            return (new Temperature(Value + 1, Units));
        }

        public Temperature Decrement()
        {
            return (new Temperature(Value - 1, Units));
        }

        public bool IsLessThan(Temperature value)
        {
            return CompareTo(value) < 0;
        }

        public bool IsLessThanOrEqualTo(Temperature value)
        {
            return CompareTo(value) < 0 || Equals(value);
        }

        public bool IsGreaterThan(Temperature value)
        {
            return CompareTo(value) > 0;
        }

        public bool IsGreaterThanOrEqualTo(Temperature value)
        {
            return CompareTo(value) > 0 || Equals(value);
        }

        public static explicit operator Temperature(string value)
        {
            return new Temperature(value, CultureInfo.CurrentCulture);
        }

        public static explicit operator string(Temperature value)
        {
            return value.ToString(TemperaturePreferences.DisplayTemperatureFormat);
        }

        #endregion

        public bool Equals(Temperature other)
        {
            // Exact floating-point equality after conversion, so values that differ only by
            // conversion rounding compare unequal; the overload below tolerates that.
            if (Value == other.ToUnitType(units).Value)
                return true;

            return false;
        }

        public bool Equals(Temperature other, int decimals)
        {
            // Example with decimals = 2: 20.004 and 20.001 in the same unit both round to 20.0 and
            // compare equal.
            return Math.Round(value, decimals) == Math.Round(other.ToUnitType(units).Value, decimals);
        }

        public int CompareTo(Temperature other)
        {
            // double.CompareTo orders NaN before every number and treats two NaNs as equal, so
            // Invalid sorts first.
            return Value.CompareTo(other.ToUnitType(units).Value);
        }
    }
}
