/*
 * Holds a scale-change rate as a double paired with a ScaleVelocityUnit, and builds it from
 * numbers, text, XML or EPSG unit codes; it also formats, does arithmetic and compares. Unit
 * conversion is delegated to ScaleVelocityUnits.ToUnitType. Each method that takes another
 * ScaleVelocity first converts that argument into this instance's unit, so sums, quotients and
 * comparisons are expressed in the left operand's unit. The operators forward to the named
 * arithmetic, CompareTo and Equals methods, and the inclusive relational operators combine
 * CompareTo with Equals. Text round-trips through the string constructor, which splits the number
 * from a trailing unit text, and ToString, which formats the number and then swaps U placeholders
 * for the unit's symbol or name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Xml.Linq;
using ElleVo.Common.Extensions;



namespace ElleVo.Common.Units
{
    public struct ScaleVelocity : IFormattable, IComparable<ScaleVelocity>, IEquatable<ScaleVelocity>, IUnit<ScaleVelocity>
    {
        /// <summary>
        /// Static auto-property initializers run in declaration order, so BaseUnit must stay above
        /// Zero, Empty and the other presets that read it; placed below them, those presets would
        /// read BaseUnit before it is assigned.
        /// </summary>
        public static ScaleVelocityUnit BaseUnit { get; } = ScaleVelocityUnit.UnityPerSecond;

        /// <summary>
        /// Built once at type initialization from every declared ScaleVelocityUnit member; the same
        /// array instance is handed to every caller.
        /// </summary>
        public static ScaleVelocityUnit[] AllUnits { get; } = System.Enum.GetValues(typeof(ScaleVelocityUnit)).Cast<ScaleVelocityUnit>().ToArray();

        public static ScaleVelocity Zero { get; } = new ScaleVelocity(0, BaseUnit);
        /// <summary>
        /// Empty holds the same number and unit as Zero, and IsEmpty only tests for a zero number,
        /// so both presets report IsEmpty.
        /// </summary>
        public static ScaleVelocity Empty { get; } = new ScaleVelocity(0, BaseUnit);
        public static ScaleVelocity PositiveInfinity { get; } = new ScaleVelocity(double.PositiveInfinity, BaseUnit);
        public static ScaleVelocity NegativeInfinity { get; } = new ScaleVelocity(double.NegativeInfinity, BaseUnit);
        /// <summary>
        /// NaN marks a missing quantity; FromUnit returns it for a null value, and IsInvalid and
        /// IsValid test for it.
        /// </summary>
        public static ScaleVelocity Invalid { get; } = new ScaleVelocity(double.NaN, BaseUnit);

        public static ScaleVelocity FromUnit(double value, ScaleVelocityUnit unit)
        {
            return new ScaleVelocity(value, unit);
        }

        public static ScaleVelocity FromUnit(double? value, Unit unit)
        {
            // A null value yields Invalid rather than an exception; otherwise unit.Code is cast
            // straight to ScaleVelocityUnit, so the Unit must carry a ScaleVelocityUnit code.
            return value != null ? new ScaleVelocity(value.Value, (ScaleVelocityUnit)unit.Code) : Invalid;
        }

        #region Ctor(s)

        /// <summary>
        /// Copies both fields, giving the same result as plain struct assignment.
        /// </summary>
        public ScaleVelocity(ScaleVelocity other)
        {
            value = other.Value;
            units = other.Units;
        }

        public ScaleVelocity(double value, ScaleVelocityUnit units)
        {
            this.value = value;
            this.units = units;
        }

        /// <summary>
        /// Casts unit.Code directly, as FromUnit does, with no check here that it names a
        /// ScaleVelocityUnit member.
        /// </summary>
        public ScaleVelocity(double value, Unit unit)
        {
            this.value = value;
            units = (ScaleVelocityUnit)unit.Code;
        }

        /// <summary>
        /// Parses with the current culture, so decimal and group separators depend on the thread's
        /// settings; the culture overload suits text in a fixed format.
        /// </summary>
        public ScaleVelocity(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        //set a default units
        public ScaleVelocity(string value, CultureInfo culture)
        {
            // Null or empty text yields zero in UnityPerSecond instead of throwing; any other
            // failure below surfaces as an ArgumentException.
            string strValue = null;
            int unitsIndex = 0; //should be first character of the unit descreption
            string strUnits = null;

            if (value == null || value.Length == 0)
            {
                this.value = 0;
                units = ScaleVelocityUnit.UnityPerSecond;
                return;
            }

            try
            {
                // Invariant upper-casing makes the keywords and unit text case-insensitive, and
                // group separators are removed before the number is read, e.g. "1,234.5" under
                // en-US becomes "1234.5".
                value = value.ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");

                // Only the whole text "INFINITY" maps to positive infinity; there is no keyword
                // for negative infinity or NaN.
                if (value == "INFINITY")
                {
                    this.value = PositiveInfinity.Value;
                    units = PositiveInfinity.Units;
                    return;
                }

                if (value == "EMPTY")
                {
                    this.value = 0;
                    units = ScaleVelocityUnit.UnityPerSecond;
                    return;
                }

                //Find the first character of the units desc, its assumed the value is first defined first.
                for (unitsIndex = value.Length - 1; unitsIndex >= 0; unitsIndex--)
                {
                    // Scanning from the end stops at the last digit, and the number ends one
                    // character later: for "1234.5 ABC" the last digit is at index 5, so
                    // unitsIndex is 6, the number is "1234.5" and the unit text is "ABC". A digit
                    // inside the unit text moves the split past it, and text with no digit leaves
                    // unitsIndex at -1, so Substring throws and the outer catch reports an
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
                    // Reads the number with the given culture's decimal separator; its group
                    // separator was already stripped above.
                    this.value = double.Parse(strValue, culture);
                }
                catch (Exception e)
                {
                    // The outer handler catches this and wraps it again, so callers see an
                    // ArgumentException whose InnerException is another ArgumentException holding
                    // the parse error.
                    throw new ArgumentException("value", e);
                }


                //Parse the units in the string, if possible
                var unit = ScaleVelocityUnits.ParseUnit(strUnits.ToUpper(CultureInfo.InvariantCulture).Trim());
                // A null result from ParseUnit means the unit text was not recognized; a bare
                // number such as "12" gives unitsIndex 2 and empty unit text, which still goes to
                // ParseUnit, so whether it is accepted depends on ParseUnit.
                if (unit != null)
                {
                    units = (ScaleVelocityUnit)unit.Code;
                }
                else
                {
                    //No units? Then? can't handle it!
                    throw new FormatException("Invalid units");
                }
            }
            catch (Exception e)
            {
                // Every exception from the steps above, including the FormatException for unknown
                // units, is rethrown as ArgumentException with the original as InnerException.
                throw new ArgumentException("value", e);
            }
        }

        public ScaleVelocity(XElement xElement)
        {
            // A null element yields a value of 1 in UnityPerSecond, unlike the string constructor,
            // which yields 0 for null text.
            if (xElement != null)
            {
                // The explicit XAttribute-to-double conversion reads the text with XmlConvert,
                // independent of culture, and throws when the Value attribute is missing or not a
                // number.
                value = (double)xElement.Attribute("Value");
                // UnityPerSecond is passed to GetAttributeValue as the fallback unit.
                units = xElement.GetAttributeValue("Unit", ScaleVelocityUnit.UnityPerSecond);
            }
            else
            {
                value = 1;
                units = ScaleVelocityUnit.UnityPerSecond;
            }
        }

        public ScaleVelocity(XElement xElement, ScaleVelocity defaultValue)
        {
            // Any exception here, including a null element or a missing or malformed Value,
            // replaces both fields with defaultValue, so a readable Value is discarded if reading
            // the unit fails.
            try
            {
                value = (double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue("Unit", ScaleVelocityUnit.UnityPerSecond);
            }
            catch
            {
                value = defaultValue.Value;
                units = defaultValue.units;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a null element or any construction failure, so
        /// callers can test the result with HasValue.
        /// </summary>
        public static explicit operator ScaleVelocity?(XElement element)
        {
            // Needed because the single-argument constructor turns a null element into a value of
            // 1 instead of failing.
            if (element == null)
                return null;
            try
            {
                return new ScaleVelocity(element);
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
        /// Setting Units only relabels the stored number without converting it; ToUnitType changes
        /// the unit while keeping the quantity.
        /// </summary>
        public ScaleVelocityUnit Units
        {
            get { return units; }
            set { units = value; }
        }

        /// <summary>
        /// Tests the number alone, so zero in any unit is empty, and Zero and Empty cannot be told
        /// apart.
        /// </summary>
        public bool IsEmpty => value == 0;
        public bool IsInfinity => double.IsInfinity(value);
        public bool IsInvalid => double.IsNaN(value);

        #endregion

        #region Functions

        /// <summary>
        /// Math.Round with its default midpoint rule rounds halves to even: 2.5 with 0 decimals
        /// gives 2, 3.5 gives 4; the unit is kept.
        /// </summary>
        public ScaleVelocity Round(int decimals)
        {
            return new ScaleVelocity(Math.Round(value, decimals), units);
        }

        /// <summary>
        /// Returns a new instance; the conversion itself lives in ScaleVelocityUnits.
        /// </summary>
        public ScaleVelocity ToUnitType(ScaleVelocityUnit unitType)
        {
            return ScaleVelocityUnits.ToUnitType(this, unitType);
        }

        public ScaleVelocity ToUnitType(Unit unit)
        {
            return ScaleVelocityUnits.ToUnitType(this, unit);
        }

        public ScaleVelocity ToUnityPerSecond()
        {
            return ToUnitType(ScaleVelocityUnit.UnityPerSecond);
        }

        public ScaleVelocity ToPpmPerYear()
        {
            return ToUnitType(ScaleVelocityUnit.PpmPerYear);
        }

        public ScaleVelocity ToPpbPerYear()
        {
            return ToUnitType(ScaleVelocityUnit.PpbPerYear);
        }

        public bool IsValid => !double.IsNaN(Value);

        /// <summary>
        /// Skips the conversion when the instance already holds the requested unit, returning the
        /// stored number unchanged.
        /// </summary>
        public double UnityPerSecond => Units != ScaleVelocityUnit.UnityPerSecond ? ToUnityPerSecond().Value : value;
        public double PpmPerYear => Units != ScaleVelocityUnit.PpmPerYear ? ToPpmPerYear().Value : value;
        public double PpbPerYear => Units != ScaleVelocityUnit.PpbPerYear ? ToPpbPerYear().Value : value;

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// XAttribute writes the double through XmlConvert, independent of culture, matching the
        /// explicit double read in the XElement constructors.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Value", value),
                new XAttribute("Unit", units));
        }

        #endregion

        /// <summary>
        /// A boxed ScaleVelocity goes to the unit-converting Equals; any other type, including
        /// null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ScaleVelocity)
                return Equals((ScaleVelocity)obj);
            return false;
        }

        /// <summary>
        /// Hashes the value in UnityPerSecond, so the hash does not depend on which unit the
        /// instance carries.
        /// </summary>
        public override int GetHashCode()
        {
            return ToUnityPerSecond().Value.GetHashCode();
        }

        public override string ToString()
        {
            // Formats with the "g" pattern and the current culture; ToString(string,
            // IFormatProvider) shows what "g" expands to.
            return ToString("g");
        }


        public static ScaleVelocity Parse(string value)
        {
            return new ScaleVelocity(value);
        }

        public static ScaleVelocity Parse(string value, CultureInfo culture)
        {
            return new ScaleVelocity(value, culture);
        }


        public static ScaleVelocity FromUnityPerSecond(double value)
        {
            return new ScaleVelocity(value, ScaleVelocityUnit.UnityPerSecond);
        }

        public static ScaleVelocity FromPpmPerYear(double value)
        {
            return new ScaleVelocity(value, ScaleVelocityUnit.PpmPerYear);
        }

        public static ScaleVelocity FromPpbPerYear(double value)
        {
            return new ScaleVelocity(value, ScaleVelocityUnit.PpbPerYear);
        }


        /// <summary>
        /// Enum.Parse is case-sensitive here and accepts member names or numeric strings; an
        /// unknown name throws ArgumentException, and null throws ArgumentNullException.
        /// </summary>
        public static ScaleVelocityUnit ParseScaleVelocityUnit(string value)
        {
            return (ScaleVelocityUnit)Enum.Parse(typeof(ScaleVelocityUnit), value);
        }

        public static ScaleVelocity FromEpsgUom(double value, int epsgUomCode)
        {
            // The int cast does not validate the code; an undefined code is rejected by the switch
            // in the overload below.
            return FromEpsgUom(value, (EpsgScaleVelocityUnit)epsgUomCode);
        }

        public static ScaleVelocity FromEpsgUom(double value, EpsgScaleVelocityUnit epsgUomCode)
        {
            switch (epsgUomCode)
            {
                case EpsgScaleVelocityUnit.PpbPerYear:
                    return FromPpbPerYear(value);
                case EpsgScaleVelocityUnit.UnityPerSecond:
                    return FromUnityPerSecond(value);
                case EpsgScaleVelocityUnit.PpmPerYear:
                    return FromPpmPerYear(value);
                default:
                    // Any EPSG code other than the three handled above throws
                    // ArgumentOutOfRangeException carrying the offending code.
                    throw new ArgumentOutOfRangeException(nameof(epsgUomCode), epsgUomCode, null);
            }
        }

        #region Operators

        public static ScaleVelocity operator +(ScaleVelocity left, ScaleVelocity right)
        {
            return left.Add(right);
        }


        public static ScaleVelocity operator -(ScaleVelocity left, ScaleVelocity right)
        {
            return left.Subtract(right);
        }

        public static ScaleVelocity operator *(ScaleVelocity left, ScaleVelocity right)
        {
            return left.Multiply(right);
        }

        public static ScaleVelocity operator *(ScaleVelocity left, double right)
        {
            return left.Multiply(right);
        }

        public static ScaleVelocity operator /(ScaleVelocity left, ScaleVelocity right)
        {
            return left.Divide(right);
        }


        public static bool operator <(ScaleVelocity left, ScaleVelocity right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(ScaleVelocity left, ScaleVelocity right)
        {
            // Inclusive comparison combines CompareTo with Equals; for two Invalid values
            // CompareTo returns 0, since double.CompareTo treats NaN as equal to NaN, but Equals
            // is false, so Invalid <= Invalid is false.
            return (left.CompareTo(right) < 0) || left.Equals(right);
        }

        public static bool operator ==(ScaleVelocity left, ScaleVelocity right)
        {
            // Boxing a struct never produces null, so both null checks pass and the result is
            // left.Equals(right), compared in left's unit.
            return (((object)left != null) && ((object)right != null) && left.Equals(right));
        }

        public static bool operator !=(ScaleVelocity left, ScaleVelocity right)
        {
            return !(left == right);
        }

        public static bool operator >=(ScaleVelocity left, ScaleVelocity right)
        {
            return (left.CompareTo(right) > 0) || left.Equals(right);
        }

        public static bool operator >(ScaleVelocity left, ScaleVelocity right)
        {
            return left.CompareTo(right) > 0;
        }

        #endregion

        #region Arithmetic Functions

        /// <summary>
        /// The argument is converted into this instance's unit before adding, and the sum keeps
        /// this unit, so a + b and b + a may carry different units.
        /// </summary>
        public ScaleVelocity Add(ScaleVelocity value)
        {
            return new ScaleVelocity(Value + value.ToUnitType(Units).Value, Units);
        }

        /// <summary>
        /// The double overloads treat the number as already in this instance's unit and do no
        /// conversion.
        /// </summary>
        public ScaleVelocity Add(double value)
        {
            return new ScaleVelocity(Value + value, Units);
        }


        public ScaleVelocity Subtract(ScaleVelocity value)
        {
            return new ScaleVelocity(Value - value.ToUnitType(Units).Value, Units);
        }

        public ScaleVelocity Subtract(double value)
        {
            return new ScaleVelocity(Value - value, Units);
        }


        /// <summary>
        /// Only the numbers are combined; the product and, below, the quotient keep this instance's
        /// unit, just as a sum does.
        /// </summary>
        public ScaleVelocity Multiply(ScaleVelocity value)
        {
            return new ScaleVelocity(Value * value.ToUnitType(units).Value, Units);
        }

        public ScaleVelocity Multiply(double value)
        {
            return new ScaleVelocity(Value * value, Units);
        }

        public ScaleVelocity Divide(ScaleVelocity value)
        {
            return new ScaleVelocity(Value / value.ToUnitType(units).Value, Units);
        }

        /// <summary>
        /// Division by zero follows double rules: 6 / 0 gives positive infinity, and 0 / 0 gives
        /// NaN, which IsInvalid then reports.
        /// </summary>
        public ScaleVelocity Divide(double value)
        {
            return new ScaleVelocity(Value / value, Units);
        }

        #endregion

        #region Equality and Comparison

        /// <summary>
        /// Determines if this object is less than another
        /// </summary>
        public bool IsLessThan(ScaleVelocity value)
        {
            return CompareTo(value) < 0;
        }

        /// <summary>
        /// Determines if this object is less than or equal to another
        /// </summary>
        public bool IsLessThanOrEqualTo(ScaleVelocity value)
        {
            return (CompareTo(value) < 0) || Equals(value);
        }

        /// <summary>
        /// Determines if this object is greater than another
        /// </summary>
        public bool IsGreaterThan(ScaleVelocity value)
        {
            return CompareTo(value) > 0;
        }

        /// <summary>
        /// Determines if this object is greater than or equal to another
        /// </summary>
        public bool IsGreaterThanOrEqualTo(ScaleVelocity value)
        {
            return (CompareTo(value) > 0) || Equals(value);
        }

        #endregion

        #region Conversion and Typecasting

        /// <summary>
        /// Explicitly convert a string representation to an object
        /// </summary>
        public static explicit operator ScaleVelocity(string value)
        {
            // Uses the current culture, like the single-argument string constructor.
            return new ScaleVelocity(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Explicitly convert an object into a string
        /// </summary>
        public static explicit operator string(ScaleVelocity value)
        {
            // Uses the "g" pattern described in ToString(string, IFormatProvider).
            return value.ToString("g", CultureInfo.CurrentCulture);
        }

        #endregion

        #region IEquatable

        public bool Equals(ScaleVelocity other)
        {
            // Converts other into this instance's unit and compares exactly; NaN never equals
            // itself, so Invalid.Equals(Invalid) is false.
            return value == other.ToUnitType(units).Value;
        }

        public bool Equals(ScaleVelocity other, int decimals)
        {
            // With a decimal count, two NaN values count as equal, and any two infinities count as
            // equal whatever their signs, before any rounding.
            if (IsInvalid && other.IsInvalid)
                return true;
            if (IsInfinity && other.IsInfinity)
                return true;
            // Both numbers are rounded in this instance's unit: with 2 decimals, 1.004 and 1.001
            // both round to 1.00 and compare equal.
            return Math.Round(value, decimals) == Math.Round(other.ToUnitType(units).Value, decimals);
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Compares two objects
        /// </summary>
        public int CompareTo(ScaleVelocity other)
        {
            // double.CompareTo orders NaN below every other value, so Invalid sorts first; the
            // other value is converted into this unit before comparing.
            return value.CompareTo(other.ToUnitType(units).Value);
        }

        #endregion

        #region IFormattable

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A non-null provider that is not a CultureInfo makes this cast throw
            // InvalidCastException, outside the try below.
            var culture = (CultureInfo)formatProvider ?? CultureInfo.CurrentCulture;

            try
            {
                // A null format throws here and leaves as an ArgumentException from the catch;
                // upper-casing also makes lowercase "u" and "v" act as placeholders.
                format = format.ToUpper(CultureInfo.InvariantCulture);

                if (string.Compare(format, "G", true, culture) == 0)
                {
                    // "G" expands to a pattern with three decimals for UnityPerSecond and nine for
                    // the other units, e.g. 1234.5 UnityPerSecond under en-US becomes "1,234.500 "
                    // followed by the unit symbol.
                    if (units == ScaleVelocityUnit.UnityPerSecond)
                        format = "#,##0.000 U";
                    else
                        format = "#,##0.000000000 U";
                }

                // V is an alias for the 0 digit placeholder; any format holding more than U
                // characters then goes to double.ToString, where U is copied through as a literal,
                // so the unit placeholders survive numeric formatting.
                format = format.Replace("V", "0");

                //if the number is in the string
                if (format.Replace("U", "").Length != 0)
                    format = Value.ToString(format, culture);

                //if the units are in the string
                var index = format.IndexOf("U");
                if (index > -1)
                {
                    var last_index = format.LastIndexOf("U");
                    // The span runs from the first U to the last: "UU" gives length 2 and is
                    // replaced with the unit's Name, a single U gives the Symbol, and a longer
                    // span such as "U 0 U" leaves the U characters unreplaced.
                    var u_string = format.Substring(index, last_index - index + 1);

                    var units = ScaleVelocityUnits.GetUnit(this.Units);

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
                // Any exception while formatting is rethrown as ArgumentException with the
                // parameter name "value" and the original as InnerException.
                throw new ArgumentException("Invalid format", "value", e);
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// These two fields are the whole state; default(ScaleVelocity) holds 0 with
        /// ScaleVelocityUnit 0.
        /// </summary>
        private ScaleVelocityUnit units;
        private double value;

        #endregion
    }
}
