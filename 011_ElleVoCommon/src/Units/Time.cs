/*
 * Models a duration as a double tagged with a TimeUnit, with seconds and years exposed by name,
 * and builds it from text or XML; it also formats culture-aware, does arithmetic and compares.
 * Conversions go through TimeUnits.ToUnitType, and each method that takes another Time first
 * converts it into this instance's unit, so results carry the left operand's unit. FromUnit does
 * not cast the unit code the way ScaleVelocity does. It maps the unit to an EPSG code through
 * TimeUnits and then calls FromEpsgUom, which handles only seconds and years. Formatting runs the
 * number through double.ToString and then swaps U placeholders for the unit's symbol or name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    public struct Time : IFormattable, IComparable<Time>, IEquatable<Time>, IUnit<Time>
    {
        /// <summary>
        /// Declared ahead of Zero and the other presets because static auto-property initializers
        /// run top to bottom, and those presets read BaseUnit.
        /// </summary>
        public static TimeUnit BaseUnit { get; } = TimeUnit.Second;

        public static TimeUnit[] AllUnits { get; } = System.Enum.GetValues(typeof(TimeUnit)).Cast<TimeUnit>().ToArray();

        public static Time Zero { get; } = new Time(0, BaseUnit);
        /// <summary>
        /// Same number and unit as Zero; IsEmpty checks only for a zero number, so it is true for
        /// both.
        /// </summary>
        public static Time Empty { get; } = new Time(0, BaseUnit);
        public static Time PositiveInfinity { get; } = new Time(double.PositiveInfinity, BaseUnit);
        public static Time NegativeInfinity { get; } = new Time(double.NegativeInfinity, BaseUnit);
        /// <summary>
        /// NaN stands for a missing duration; FromUnit returns it when given a null value.
        /// </summary>
        public static Time Invalid { get; } = new Time(double.NaN, BaseUnit);

        #region Ctor(s)

        public Time(Time other)
        {
            value = other.Value;
            units = other.Units;
        }

        public Time(double value, TimeUnit units)
        {
            this.value = value;
            this.units = units;
        }

        /// <summary>
        /// unit.Code is cast directly to TimeUnit, with no check here that it names a TimeUnit
        /// member.
        /// </summary>
        public Time(double value, Unit unit)
        {
            this.value = value;
            units = (TimeUnit)unit.Code;
        }

        /// <summary>
        /// Uses the current culture for decimal and group separators.
        /// </summary>
        public Time(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        //set a default units
        public Time(string value, CultureInfo culture)
        {
            // Null or empty text gives zero seconds. Other input is upper-cased and stripped of
            // the culture's group separator, then checked for the INFINITY and EMPTY keywords and
            // split at the last digit into number and unit text.
            string strValue = null;
            int unitsIndex = 0; //should be first character of the unit descreption
            string strUnits = null;

            if (value == null || value.Length == 0)
            {
                this.value = 0;
                units = TimeUnit.Second;
                return;
            }

            try
            {
                // Group separators are removed before the number is read, so under de-DE, where
                // the separator is ".", the text "1.5 ABC" continues as "15 ABC".
                value = value.ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");

                if (value == "INFINITY")
                {
                    this.value = PositiveInfinity.Value;
                    units = PositiveInfinity.Units;
                    return;
                }

                if (value == "EMPTY")
                {
                    this.value = 0;
                    units = TimeUnit.Second;
                    return;
                }

                //Find the first character of the units desc, its assumed the value is first defined first.
                for (unitsIndex = value.Length - 1; unitsIndex >= 0; unitsIndex--)
                {
                    // For "90 ABC" the last digit sits at index 1, so unitsIndex becomes 2, the
                    // number part is "90" and the unit part is "ABC"; text with no digit leaves
                    // unitsIndex at -1, Substring throws, and the caller gets an
                    // ArgumentException.
                    if (char.IsNumber(value, unitsIndex))
                    {
                        unitsIndex++;
                        break;
                    }
                }

                strUnits = value.Substring(unitsIndex).Trim();

                //Try to convert the value
                strValue = value.Substring(0, unitsIndex);

                try
                {
                    this.value = double.Parse(strValue, culture);
                }
                catch (Exception e)
                {
                    // The outer catch wraps this once more, so the parse error ends up two
                    // InnerException levels down.
                    throw new ArgumentException("value", e);
                }


                //Parse the units in the string, if possible
                var unit = TimeUnits.ParseUnit(strUnits.ToUpper(CultureInfo.InvariantCulture).Trim());
                // Unit text that TimeUnits.ParseUnit does not recognize yields null and becomes a
                // FormatException, which the outer catch converts to ArgumentException.
                if (unit != null)
                {
                    units = (TimeUnit)unit.Code;
                }
                else
                {
                    //No units? Then? can't handle it!
                    throw new FormatException("Invalid units");
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("value", e);
            }
        }

        public Time(XElement xElement)
        {
            // Without an element the result is one second, not zero.
            if (xElement != null)
            {
                // A missing or non-numeric Value makes the XAttribute conversion throw; this
                // constructor lets that propagate, while the explicit Time? conversion catches it
                // and returns null.
                value = (double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue("Unit", TimeUnit.Second);
            }
            else
            {
                value = 1;
                units = TimeUnit.Second;
            }
        }

        public Time(XElement xElement, Time defaultValue)
        {
            // Falls back to defaultValue for both fields on any exception, including a null
            // element.
            try
            {
                value = (double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue("Unit", TimeUnit.Second);
            }
            catch
            {
                value = defaultValue.Value;
                units = defaultValue.units;
            }
        }

        public static explicit operator Time?(XElement element)
        {
            // Required because the single-argument constructor maps a null element to one second
            // instead of failing.
            if (element == null)
                return null;
            try
            {
                return new Time(element);
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Properties

        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Assigning Units relabels the number without converting it; ToUnitType converts.
        /// </summary>
        public TimeUnit Units
        {
            get { return units; }
            set { units = value; }
        }

        public bool IsEmpty => value == 0;
        public bool IsInfinity => double.IsInfinity(value);
        public bool IsInvalid => double.IsNaN(value);

        #endregion

        #region Functions

        /// <summary>
        /// Rounds the stored number in its current unit, halves to even, e.g. 0.125 to 2 decimals
        /// gives 0.12.
        /// </summary>
        public Time Round(int decimals)
        {
            return new Time(Math.Round(value, decimals), units);
        }

        public Time ToUnitType(TimeUnit unitType)
        {
            return TimeUnits.ToUnitType(this, unitType);
        }

        public Time ToUnitType(Unit unit)
        {
            return TimeUnits.ToUnitType(this, unit);
        }

        public Time ToSecond()
        {
            return ToUnitType(TimeUnit.Second);
        }

        public Time ToYear()
        {
            return ToUnitType(TimeUnit.Year);
        }

        public bool IsValid => !double.IsNaN(Value);

        /// <summary>
        /// Returns the stored number directly when the unit already matches, and otherwise converts
        /// through TimeUnits.
        /// </summary>
        public double Seconds => Units != TimeUnit.Second ? ToSecond().Value : value;
        public double Years => Units != TimeUnit.Year ? ToYear().Value : value;

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The double is written through XmlConvert, so the XML is culture-independent and matches
        /// the explicit double read in the XElement constructors.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Value", value),
                new XAttribute("Unit", units));
        }

        #endregion

        #region Equality and Comparison
        public override bool Equals(object obj)
        {
            if (obj is Time)
                return Equals((Time)obj);
            return false;
        }

        /// <summary>
        /// The hash comes from the value in seconds, so it does not depend on the stored unit.
        /// </summary>
        public override int GetHashCode()
        {
            return ToSecond().Value.GetHashCode();
        }

        public override string ToString()
        {
            return ToString("g");
        }


        public static Time Parse(string value)
        {
            return new Time(value);
        }

        public static Time Parse(string value, CultureInfo culture)
        {
            return new Time(value, culture);
        }


        public static Time FromSecond(double value)
        {
            return new Time(value, TimeUnit.Second);
        }

        public static Time FromYear(double value)
        {
            return new Time(value, TimeUnit.Year);
        }


        /// <summary>
        /// Case-sensitive Enum.Parse of a member name or numeric string; unknown text throws
        /// ArgumentException.
        /// </summary>
        public static TimeUnit ParseTimeUnit(string value)
        {
            return (TimeUnit)Enum.Parse(typeof(TimeUnit), value);
        }

        public static Time FromEpsgUom(double value, int epsgUomCode)
        {
            // Only the EPSG codes for second and year are handled; any other code throws
            // NotImplementedException, where ScaleVelocity's version throws
            // ArgumentOutOfRangeException.
            switch (epsgUomCode)
            {
                case (int)EpsgTimeUnit.Second:
                    return FromSecond(value);
                case (int)EpsgTimeUnit.Year:
                    return FromYear(value);
                default:
                    throw new NotImplementedException($"Time conversion from {epsgUomCode} is not currently supported");
            }
        }

        public static Time FromUnit(double? value, Unit unit)
        {
            // Null gives Invalid; otherwise the TimeUnit is mapped to an EPSG code and back
            // through FromEpsgUom, so a code other than second or year ends in
            // NotImplementedException.
            return value != null ? FromEpsgUom(value.Value, TimeUnits.GetTimeEpsgCode((TimeUnit)unit.Code)) : Invalid;
        }
        #endregion

        #region Operators

        public static Time operator +(Time left, Time right)
        {
            return left.Add(right);
        }


        public static Time operator -(Time left, Time right)
        {
            return left.Subtract(right);
        }

        public static Time operator *(Time left, Time right)
        {
            return left.Multiply(right);
        }

        public static Time operator *(Time left, double right)
        {
            return left.Multiply(right);
        }

        public static Time operator /(Time left, Time right)
        {
            return left.Divide(right);
        }


        public static bool operator <(Time left, Time right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(Time left, Time right)
        {
            // For two Invalid values CompareTo gives 0 but Equals gives false, so Invalid <=
            // Invalid is false.
            return (left.CompareTo(right) < 0) || left.Equals(right);
        }

        public static bool operator ==(Time left, Time right)
        {
            // A boxed struct is never null, so this is simply left.Equals(right) in left's unit.
            return (((object)left != null) && ((object)right != null) && left.Equals(right));
        }

        public static bool operator !=(Time left, Time right)
        {
            return !(left == right);
        }

        public static bool operator >=(Time left, Time right)
        {
            return (left.CompareTo(right) > 0) || left.Equals(right);
        }

        public static bool operator >(Time left, Time right)
        {
            return left.CompareTo(right) > 0;
        }

        #endregion

        #region Arithmetic Functions

        public Time Add(Time value)
        {
            // The argument is converted into this instance's unit first, and the result keeps this
            // unit.
            return new Time(Value + value.ToUnitType(Units).Value, Units);
        }

        public Time Add(double value)
        {
            // The plain number is taken as already being in this instance's unit.
            return new Time(Value + value, Units);
        }


        public Time Subtract(Time value)
        {
            return new Time(Value - value.ToUnitType(Units).Value, Units);
        }

        public Time Subtract(double value)
        {
            return new Time(Value - value, Units);
        }


        public Time Multiply(Time value)
        {
            // Only the numbers are multiplied; the product carries this instance's unit.
            return new Time(Value * value.ToUnitType(units).Value, Units);
        }

        public Time Multiply(double value)
        {
            return new Time(Value * value, Units);
        }

        public Time Divide(Time value)
        {
            return new Time(Value / value.ToUnitType(units).Value, Units);
        }

        public Time Divide(double value)
        {
            // Dividing by zero gives an infinity, or NaN for 0 / 0, which IsInfinity or IsInvalid
            // then report.
            return new Time(Value / value, Units);
        }

        #endregion

        #region Equality and Comparison

        /// <summary>
        /// Determines if this object is less than another
        /// </summary>
        public bool IsLessThan(Time value)
        {
            return CompareTo(value) < 0;
        }

        /// <summary>
        /// Determines if this object is less than or equal to another
        /// </summary>
        public bool IsLessThanOrEqualTo(Time value)
        {
            return (CompareTo(value) < 0) || Equals(value);
        }

        /// <summary>
        /// Determines if this object is greater than another
        /// </summary>
        public bool IsGreaterThan(Time value)
        {
            return CompareTo(value) > 0;
        }

        /// <summary>
        /// Determines if this object is greater than or equal to another
        /// </summary>
        public bool IsGreaterThanOrEqualTo(Time value)
        {
            return (CompareTo(value) > 0) || Equals(value);
        }

        #endregion

        #region Conversion and Typecasting

        /// <summary>
        /// Explicitly convert a string representation to an object
        /// </summary>
        public static explicit operator Time(string value)
        {
            return new Time(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Explicitly convert an object into a string
        /// </summary>
        public static explicit operator string(Time value)
        {
            return value.ToString("g", CultureInfo.CurrentCulture);
        }

        #endregion

        #region IEquatable

        public bool Equals(Time other)
        {
            // Exact comparison after converting other into this unit; NaN is never equal, so
            // Invalid does not equal itself here.
            return value == other.ToUnitType(units).Value;
        }

        public bool Equals(Time other, int decimals)
        {
            // When rounding, two NaN values are equal, and any two infinities are equal regardless
            // of sign.
            if (IsInvalid && other.IsInvalid)
                return true;
            if (IsInfinity && other.IsInfinity)
                return true;
            // With 1 decimal, 2.04 and 1.96 both round to 2.0 and compare equal.
            return Math.Round(value, decimals) == Math.Round(other.ToUnitType(units).Value, decimals);
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Compares two objects
        /// </summary>
        public int CompareTo(Time other)
        {
            // double.CompareTo sorts NaN before all other values, so Invalid comes first.
            return value.CompareTo(other.ToUnitType(units).Value);
        }

        #endregion

        #region IFormattable

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // formatProvider must be null or a CultureInfo; anything else fails this cast with
            // InvalidCastException before the try.
            var culture = (CultureInfo)formatProvider ?? CultureInfo.CurrentCulture;

            try
            {
                format = format.ToUpper(CultureInfo.InvariantCulture);

                if (string.Compare(format, "G", true, culture) == 0)
                {
                    // "G" uses three decimals for seconds and nine for any other unit, e.g. 2
                    // years under en-US prints "2.000000000 " plus the year symbol.
                    if (units == TimeUnit.Second)
                        format = "#,##0.000 U";
                    else
                        format = "#,##0.000000000 U";
                }

                // After V becomes the 0 placeholder, any pattern with characters besides U goes
                // through double.ToString, which copies U through as a literal for the replacement
                // step.
                format = format.Replace("V", "0");

                //if the number is in the string
                if (format.Replace("U", "").Length != 0)
                    format = Value.ToString(format, culture);

                //if the units are in the string
                var index = format.IndexOf("U");
                if (index > -1)
                {
                    var last_index = format.LastIndexOf("U");
                    // A lone U becomes the unit symbol and "UU" the unit name; a span of any other
                    // length between the first and last U is left as is.
                    var u_string = format.Substring(index, last_index - index + 1);

                    var units = TimeUnits.GetUnit(this.Units);

                    switch (u_string.Length)
                    {
                        case 2:
                            //UU will replace it with the name of the unit
                            format = format.Replace("UU", units.Name);
                            break;
                        case 1:
                            format = format.Replace("U", units.Symbol);
                            break;
                    }
                }

                return format;
            }
            catch (Exception e)
            {
                // All formatting errors, including a null format, are rethrown as
                // ArgumentException with the inner exception kept.
                throw new ArgumentException("Invalid format", "value", e);
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// default(Time) holds 0 with TimeUnit 0.
        /// </summary>
        private TimeUnit units;
        private double value;

        #endregion
    }
}
