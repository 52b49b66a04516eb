using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// This is a magnitude with its unit. No public member changes an instance after construction,
    /// and every operation returns a new value. Binary operations convert the right operand into
    /// the left operand's units, and the result keeps the left operand's units.
    /// </summary>
    public struct LinearAcceleration : IFormattable, IComparable<LinearAcceleration>, IEquatable<LinearAcceleration>
    {
        #region Static Fields
        public static readonly LinearAcceleration Zero = new LinearAcceleration(0, LinearAccelerationUnit.M_PER_S2);
        public static readonly LinearAcceleration Infinity = new LinearAcceleration(double.PositiveInfinity, LinearAccelerationUnit.M_PER_S2);
        /// <summary>
        /// Invalid is marked by NaN, which IsInvalid and IsValid test.
        /// </summary>
        public static readonly LinearAcceleration Invalid = new LinearAcceleration(double.NaN, LinearAccelerationUnit.M_PER_S2);

        #endregion

        #region Constants

        private static LinearAccelerationUnit displayUoM = DefaultLinearAccelerationUnit;
        /// <summary>
        /// NaN serves as the Invalid marker throughout.
        /// </summary>
        private static readonly double InvalidValue = double.NaN;
        private static string displayFormat = "#,##0.000 u";

        #endregion

        #region Fields

        private LinearAccelerationUnit units;
        private double value;

        #endregion

        #region Static Properties

        static LinearAcceleration()
        {
            // The initializer of displayUoM sets only the backing field. Assigning through the
            // property here is what fills DisplayUnit when the type is first used.
            DisplayUoM = DefaultLinearAccelerationUnit;
        }

        public static LinearAccelerationUnit DefaultLinearAccelerationUnit
        {
            get { return LinearAccelerationUnit.M_PER_S2; }
        }

        public static LinearAccelerationUnit DisplayUoM
        {
            get { return displayUoM; }
            set
            {
                displayUoM = value;
                // First throws InvalidOperationException when no unit in the list has this code.
                // DisplayUnit is assigned only here, so it always matches DisplayUoM.
                DisplayUnit = LinearAccelerationUnits.Units.First(s => s.Code == (int)displayUoM);
            }
        }

        public static Unit DisplayUnit { get; private set; }

        public static string DisplayUnitName
        {
            get
            {
                return LinearAccelerationUnits.GetUnitOfMeasureName(DisplayUoM);
            }
        }

        public static string DisplayFormat
        {
            get { return displayFormat; }
            set { displayFormat = value; }
        }

        public static string DisplayValueFormat
        {
            // Only ',' and lower-case 'u' are removed. The default "#,##0.000 u" therefore becomes
            // "###0.000 ", with the trailing space kept.
            get { return DisplayFormat.RemoveCharacters(",u".ToCharArray()); }
        }
        #endregion

        #region Constructors



        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="speed">The speed.</param>
        public LinearAcceleration(LinearAcceleration speed)
        {
            // Copy constructor   
            this.value = speed.Value;
            this.units = speed.Units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        public LinearAcceleration(double value)
        {
            // A bare number is taken to be in m/s².
            this.value = value;
            this.units = LinearAccelerationUnit.M_PER_S2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="units">The units.</param>
        public LinearAcceleration(double value, LinearAccelerationUnit units)
        {
            this.value = value;
            this.units = units;
        }

        public LinearAcceleration(LinearAcceleration velocityEast, LinearAcceleration velocityNorth)
        {
            try
            {
                // If either component is NaN, the result is Invalid in m/s². The catch below does
                // the same for any exception during the calculation.
                if (velocityEast.IsValid && velocityNorth.IsValid)
                {
                    // Each square is formed by Multiply, which converts the right operand into the
                    // left operand's units first. The result takes the east component's units. For
                    // example, east 3 m/s² and north 4 m/s² give sqrt(9 + 16) = 5 m/s².
                    value = Math.Sqrt((velocityEast * velocityEast + velocityNorth.ToUnitType(velocityEast.Units) * velocityNorth.ToUnitType(velocityEast.Units)).Value);
                    units = velocityEast.Units;
                }
                else
                {
                    value = InvalidValue;
                    units = LinearAccelerationUnit.M_PER_S2;
                }
            }
            catch
            {
                value = InvalidValue;
                units = LinearAccelerationUnit.M_PER_S2;
            }
        }

        public LinearAcceleration(XElement xElement)
        {
            // The explicit double conversion reads the attribute with invariant XML number rules.
            // A missing Value attribute makes the cast throw.
            value = (double)xElement.Attribute("Value");
            units = xElement.GetAttributeValue<LinearAccelerationUnit>("UoM");
        }

        public LinearAcceleration(XElement xElement, LinearAcceleration defaultValue)
        {
            // Both fields are assigned in the catch block, so a failure on either attribute yields
            // defaultValue as a whole. The result never mixes a parsed value with a default unit.
            try
            {
                value = (double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue<LinearAccelerationUnit>("UoM");
            }
            catch
            {
                value = defaultValue.Value;
                units = defaultValue.units;
            }
        }

        public XElement ToXElement(XName name)
        {
            // LINQ to XML writes the double in invariant XML form and writes the unit as its enum
            // name.
            return new XElement(name,
                new XAttribute("Value", this.value),
                new XAttribute("UoM", this.units));
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        public LinearAcceleration(string value) : this(value, CultureInfo.CurrentCulture) { }


        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="inStr">The value.</param>
        /// <param name="speedUom">The speed uom.</param>
        public LinearAcceleration(string inStr, LinearAccelerationUnit speedUom) : this(inStr, null, speedUom) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="inStr">The value.</param>
        /// <param name="culture">The culture or system default if null.</param>
        public LinearAcceleration(string inStr, CultureInfo culture) : this(inStr, culture, DisplayUoM) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearAcceleration"/> struct.
        /// </summary>
        /// <param name="inStr">The value.</param>
        /// <param name="culture">The culture or system default if null.</param>
        /// <param name="defaultUnits">The default units if not specified.</param>
        public LinearAcceleration(string inStr, CultureInfo culture, LinearAccelerationUnit defaultUnits)
        {

            // Null, empty or blank input yields 0 in defaultUnits, not Invalid.
            if (string.IsNullOrWhiteSpace(inStr))
            {
                value = 0;
                units = defaultUnits;
                return;
            }


            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            try
            {
                // The group separator is stripped before scanning, so "1,234.5 m/s2" under en-US
                // becomes "1234.5 M/S2". The scan then keeps the leading run of digits, signs and
                // separators (i = 6 here), parses that as the number and treats the rest as the
                // unit text.
                inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");
                int i = 0;
                while (i < inStr.Length)
                {
                    char c = inStr[i];
                    if (c >= '0' && c <= '9')
                    {
                        i++;
                    }
                    else
                    {
                        string dec = c.ToString();
                        if (dec == culture.NumberFormat.NegativeSign)
                            i++;
                        else if (dec == culture.NumberFormat.PositiveSign)
                            i++;
                        else if (dec == culture.NumberFormat.NumberGroupSeparator)
                            i++;
                        else if (dec == culture.NumberFormat.NumberDecimalSeparator)
                            i++;
                        else
                            break;
                    }
                }
                // When the text has no numeric prefix, as in "m/s2" alone, the value becomes 0
                // while the unit is still parsed from the remainder.
                if (i > 0)
                {
                    if (!double.TryParse(inStr.Substring(0, i),
                                         System.Globalization.NumberStyles.AllowLeadingWhite |
        System.Globalization. NumberStyles.AllowTrailingWhite |
        System.Globalization. NumberStyles.AllowLeadingSign |
        System.Globalization. NumberStyles.AllowDecimalPoint |
        System.Globalization. NumberStyles.AllowThousands |
        System.Globalization. NumberStyles.AllowExponent, culture,
                        out value))
                    {
                        value = 0;
                    }
                }
                else
                {
                    value = 0;
                }

                var unit = inStr.Substring(i).Trim();
                if (string.IsNullOrWhiteSpace(unit))
                {
                    units = defaultUnits;
                }
                else if (!LinearAccelerationUnits.TryParseLinearAccelerationUnit(unit.ToLower(), out units))
                {
                    units = defaultUnits;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while parsing surfaces as ArgumentException, with the
                // original kept as the inner exception.
                throw new ArgumentException("Invalid speed format", ex);
            }
        }
        #endregion

        #region Explicit Constructors

        public static explicit operator LinearAcceleration?(XElement element)
        {

            // A null element yields null. Any failure while reading the element also yields null
            // instead of an exception.
            if (element == null)
                return null;

            try
            {
                return new LinearAcceleration(element);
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
            private set { this.value = value; }
        }

        public LinearAccelerationUnit Units
        {
            get { return units; }
            private set { units = value; }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            // Negative zero also counts as empty. NaN and infinity never do.
            get { return value == 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is infinity.
        /// </summary>
        /// <value><c>true</c> if this instance is infinity; otherwise, <c>false</c>.</value>
        public bool IsInfinity
        {
            get { return double.IsInfinity(value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is invalid.
        /// </summary>
        /// <value><c>true</c> if this instance is invalid; otherwise, <c>false</c>.</value>
        public bool IsInvalid
        {
            get { return double.IsNaN(value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return !IsInvalid; }
        }

        /// <summary>
        /// Gets the metresPerSecond.
        /// </summary>
        /// <value>The metresPerSecond.</value>
        public double MetresPerSecond2
        {
            get { return this.ToMetersPerSecond2().Value; }
        }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <value>The display value.</value>
        public double DisplayValue
        {
            // This is the value expressed in DisplayUoM, without the unit.
            get { return this.ToUnitType(DisplayUoM).Value; }
        }

        public static IEnumerable<Tuple<LinearAccelerationUnit, string, string>> LinearAccelerationUnitOfMeasureOptions
        {
            get { return LinearAccelerationUnits.LinearAccelerationUnitOfMeasureOptions; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inverses this instance.
        /// </summary>
        /// <returns>The inverse.</returns>
        public LinearAcceleration Inverse()
        {
            // The units are kept, and only the sign of the value changes.
            if (IsInvalid)
                return LinearAcceleration.Invalid;
            return new LinearAcceleration(-value, units);
        }

        /// <summary>
        /// Rounds this instance.
        /// </summary>
        /// <param name="decimals">The decimals.</param>
        /// <returns></returns>
        public LinearAcceleration Round(int decimals)
        {
            return new LinearAcceleration(Math.Round(value, decimals), units);
        }

        /// <summary>
        /// Toes the metersPerSecond.
        /// </summary>
        /// <returns></returns>
        public LinearAcceleration ToMetersPerSecond2()
        {
            return this.ToUnitType(LinearAccelerationUnit.M_PER_S2);
        }

        /// <summary>
        /// Toes the centimetersPerSecond.
        /// </summary>
        /// <returns></returns>
        public LinearAcceleration ToCentimetersPerSecond2()
        {
            return this.ToUnitType(LinearAccelerationUnit.CM_PER_S2);
        }

        public LinearAcceleration ToDisplay()
        {
            // When the units already match the display unit, the value is returned unchanged
            // without a conversion.
            if (this.Units == DisplayUoM)
                return this;

            return this.ToUnitType(DisplayUoM);
        }

        /// <summary>
        /// Toes the unitType.
        /// </summary>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns></returns>
        public LinearAcceleration ToUnitType(LinearAccelerationUnit unitType)
        {
            return LinearAccelerationUnits.ToUnitType(this, unitType);
        }


        /// <summary>
        /// Returns the formatted value.
        /// </summary>
        /// <param name="format">The format. Use U for Units symbol and UU for Units name.</param>
        /// <returns></returns>
        public string ToString(string format)
        {
            return this.ToString(format, CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // formatProvider must be a CultureInfo or null, because any other provider fails this
            // cast.
            System.Globalization.CultureInfo currentCulture = (CultureInfo)formatProvider;

            if (currentCulture == null)
                currentCulture = System.Globalization.CultureInfo.CurrentCulture;

            // Infinite and NaN values return before any format is applied, so no unit text is
            // appended to them.
            if (double.IsPositiveInfinity(this.Value))
                return currentCulture.NumberFormat.PositiveInfinitySymbol;

            if (double.IsNegativeInfinity(this.Value))
                return currentCulture.NumberFormat.NegativeInfinitySymbol;

            if (double.IsNaN(this.Value))
                return "--";



            // A null or empty format uses DisplayFormat.
            if (format == null || format.Length == 0)
                format = LinearAcceleration.DisplayFormat;

            // The format is upper-cased, so "u" and "U" both mark the unit. Any "V" then becomes a
            // "0" digit placeholder. The letter U is not a numeric format specifier, so
            // double.ToString copies it through as a literal.
            format = format.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            // Only "G" or "g" is replaced with a grouped pattern that the culture's separators
            // render, showing two decimals and the unit symbol.
            if (string.Compare(format, "G", true, currentCulture) == 0)
                format = "#,##0.00 U";

            format = format.Replace("V", "0");
            // Calculate the value format and insert it into the format specifier
            format = this.Value.ToString(format, currentCulture);

            // Insert the units of measure
            int startU = format.IndexOf("U");
            if (startU > -1)
            {
                int endU = format.LastIndexOf("U");
                // The unit marker is taken as the span from the first to the last U. A span of one
                // inserts the unit symbol, and an adjacent "UU" inserts the unit name. Any other
                // span leaves the letters in place. For example, 9.80665 formatted with "#,##0.000
                // u" in en-US gives "9.807 " followed by the unit symbol.
                switch (format.Substring(startU, endU - startU + 1).Length)
                {
                    case 1:
                        format = format.Replace("U", LinearAccelerationUnits.GetUnitOfMeasureSymbol(this.units));
                        break;
                    case 2:
                        format = format.Replace("UU", LinearAccelerationUnits.GetUnitOfMeasureName(this.units));
                        break;
                }
            }

            return format;
        }

        /// <summary>
        /// Displays the string.
        /// </summary>
        /// <returns></returns>
        public string ToDisplayString()
        {
            // The value is converted to DisplayUoM first and then formatted with DisplayFormat in
            // the current culture.
            return ToUnitType(DisplayUoM).ToString(DisplayFormat);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is LinearAcceleration)
                return this.Equals((LinearAcceleration)obj);

            // For any other type, or for null, this falls to ValueType.Equals, which returns
            // false.
            return base.Equals(obj);
        }

        /// <summary>
        /// Gets the hash code for this instance using meters for the value
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is taken from the value in m/s², so the same quantity held in different
            // units hashes from one converted number.
            return this.ToMetersPerSecond2().Value.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.ToString(DisplayFormat, CultureInfo.CurrentCulture);
        }


        #endregion

        #region Static Methods
        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static LinearAcceleration Parse(string value)
        {
            // Text without a unit defaults to DisplayUoM, not to DefaultLinearAccelerationUnit.
            return new LinearAcceleration(value);
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="culture">The culture or system default if null.</param>
        /// <returns></returns>
        public static LinearAcceleration Parse(string value, CultureInfo culture)
        {
            return new LinearAcceleration(value, culture);
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="culture">The culture or system default if null.</param>
        /// <param name="defaultUoM">The default uom if not specified.</param>
        /// <returns></returns>
        public static LinearAcceleration Parse(string value, System.Globalization.CultureInfo culture, LinearAccelerationUnit defaultUoM)
        {
            return new LinearAcceleration(value, culture, defaultUoM);
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="defaultUoM">The default uom if not specified.</param>
        /// <returns></returns>
        public static LinearAcceleration Parse(string value, LinearAccelerationUnit defaultUoM)
        {
            return new LinearAcceleration(value, System.Globalization.CultureInfo.CurrentCulture, defaultUoM);
        }

        /// <summary>
        /// Froms the metersPerSecond.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static LinearAcceleration FromMetresPerSecond2(double value)
        {
            return new LinearAcceleration(value, LinearAccelerationUnit.M_PER_S2);
        }

        /// <summary>
        /// Froms the centimetersPerSecond.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static LinearAcceleration FromCentimetresPerSecond2(double value)
        {
            return new LinearAcceleration(value, LinearAccelerationUnit.CM_PER_S2);
        }

        /// <summary>
        /// Parses the speed unit.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static LinearAccelerationUnit ParseLinearAccelerationUnit(String value)
        {
            // Enum.Parse accepts only an enum member name or number, matched case-sensitively. It
            // throws on null or unknown text. This differs from the lenient unit lookup used by
            // the string constructors.
            return (LinearAccelerationUnit)Enum.Parse(typeof(LinearAccelerationUnit), value);
        }
        #endregion

        #region Operators

        /// <summary>
        /// Returns the result of adding the specified value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of adding.</returns>
        public static LinearAcceleration operator +(LinearAcceleration left, LinearAcceleration right)
        {
            return left.Add(right);
        }

        /// <summary>
        /// Returns the result of subtracting the specified value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The difference.</returns>
        public static LinearAcceleration operator -(LinearAcceleration left, LinearAcceleration right)
        {
            return left.Subtract(right);
        }

        /// <summary>
        /// Returns the result of multiplying the specified value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of multiplying.</returns>
        public static LinearAcceleration operator *(LinearAcceleration left, LinearAcceleration right)
        {
            return left.Multiply(right);
        }

        /// <summary>
        /// Returns the result of dividing the specified value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of dividing.</returns>
        public static LinearAcceleration operator /(LinearAcceleration left, LinearAcceleration right)
        {
            return left.Divide(right);
        }

        /// <summary>
        /// Returns the result of a less than comparison.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>true or false</returns>
        public static bool operator <(LinearAcceleration left, LinearAcceleration right)
        {
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Returns the result of a less than or equal comparison.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>true or false</returns>
        public static bool operator <=(LinearAcceleration left, LinearAcceleration right)
        {
            // The result is true only when the left value is strictly smaller or Equals is true.
            // Because Equals returns false for NaN, Invalid <= Invalid is false.
            return (left.CompareTo(right) < 0) || left.Equals(right);
        }

        /// <summary>
        /// Returns the result of an equals comparison.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>true or false</returns>
        public static bool operator ==(LinearAcceleration left, LinearAcceleration right)
        {
            // Insure object is not null
            if (ReferenceEquals(left, right)) return true;
            // For struct operands, equality is decided by Equals on the next line.
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        /// <summary>
        /// Returns the result of a not an equals comparison.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>true or false</returns>
        public static bool operator !=(LinearAcceleration left, LinearAcceleration right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Returns the result of a greater than or equal comparison.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>true or false</returns>
        public static bool operator >=(LinearAcceleration left, LinearAcceleration right)
        {
            return (left.CompareTo(right) > 0) || left.Equals(right);
        }

        /// <summary>
        /// Returns the result of a greater than comparison.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>true or false</returns>
        public static bool operator >(LinearAcceleration left, LinearAcceleration right)
        {
            return left.CompareTo(right) > 0;
        }

        /// <summary>
        /// Returns the result of adding the distance.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the sum of this LinearAccelerations and value</returns>
        public LinearAcceleration Add(LinearAcceleration value)
        {
            // value is converted into this instance's units before adding. For example, 1 m/s²
            // plus 50 cm/s² gives 1.5 m/s².
            return new LinearAcceleration(this.Value + value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Adds the specified value assuming the base value is same units.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the sum of this LinearAccelerations and value</returns>
        public LinearAcceleration Add(double value)
        {
            // The double is taken to be in this instance's units.
            return new LinearAcceleration(this.Value + value, this.Units);
        }

        /// <summary>
        /// Returns the result of subtracting.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the difference of this LinearAccelerations and value</returns>
        public LinearAcceleration Subtract(LinearAcceleration value)
        {
            return new LinearAcceleration(this.Value - value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Subtracts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the difference of this LinearAccelerations and value</returns>
        public LinearAcceleration Subtract(double value)
        {
            return new LinearAcceleration(this.Value - value, this.Units);
        }

        /// <summary>
        /// Returns the result of multiplying.
        /// </summary>        
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the product of this LinearAccelerations and value</returns>
        public LinearAcceleration Multiply(LinearAcceleration value)
        {
            // The result keeps this instance's unit and is not a squared unit. For example, 2 m/s²
            // times 3 m/s² gives 6 m/s².
            return new LinearAcceleration(this.Value * value.ToUnitType(units).Value, this.Units);
        }

        /// <summary>
        /// Multiplies the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the product of this LinearAccelerations and value</returns>
        public LinearAcceleration Multiply(double value)
        {
            return new LinearAcceleration(this.Value * value, this.Units);
        }

        /// <summary>
        /// Returns the result of dividing.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the quotient of this LinearAccelerations and value</returns>
        public LinearAcceleration Divide(LinearAcceleration value)
        {
            // A zero divisor follows double rules and gives infinity or NaN, not an exception.
            return new LinearAcceleration(this.Value / value.ToUnitType(units).Value, this.Units);
        }

        /// <summary>
        /// Divides the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>LinearAccelerations the quotient of this LinearAccelerations and value</returns>
        public LinearAcceleration Divide(double value)
        {
            return new LinearAcceleration(this.Value / value, this.Units);
        }

        /// <summary>
        /// Increments this instance.
        /// </summary>
        /// <returns></returns>
        public LinearAcceleration Increment()
        {
            // The step is 0.1 in the current units, so its physical size depends on Units.
            return new LinearAcceleration(this.Value + 0.1, this.Units);
        }

        /// <summary>
        /// Decrements this instance.
        /// </summary>
        /// <returns></returns>
        public LinearAcceleration Decrement()
        {
            return new LinearAcceleration(this.Value - 0.1, this.Units);
        }

        public bool IsLessThan(LinearAcceleration value)
        {
            return this.CompareTo(value) < 0;
        }

        public bool IsLessThanOrEqualTo(LinearAcceleration value)
        {
            return this.CompareTo(value) < 0 || this.Equals(value);
        }

        public bool IsGreaterThan(LinearAcceleration value)
        {
            return this.CompareTo(value) > 0;
        }

        public bool IsGreaterThanOrEqualTo(LinearAcceleration value)
        {
            return this.CompareTo(value) > 0 || this.Equals(value);
        }

        #endregion

        #region Explicit Operators

        /// <summary>
        /// Performs an explicit conversion from <see cref="System.String"/> to <see cref="LinearAcceleration"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator LinearAcceleration(string value)
        {
            return new LinearAcceleration(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="LinearAcceleration"/> to <see cref="System.String"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator string(LinearAcceleration value)
        {
            // This gives the same text as ToString(), formatted in the instance's own units.
            return value.ToString(LinearAcceleration.DisplayFormat, CultureInfo.CurrentCulture);
        }
        #endregion

        #region IEquatable<LinearAcceleration>

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>true if equal.</returns>
        public bool Equals(LinearAcceleration other)
        {
            // This is an exact double comparison after converting other into this instance's
            // units. NaN is never equal to anything here, so Invalid.Equals(Invalid) is false.
            if (this.value == other.ToUnitType(units).Value)
                return true;

            return false;
        }

        public bool Equals(LinearAcceleration other, int decimals)
        {

            // Cant compare something that we don't know
            if (this.IsInvalid && other.IsInvalid)
                return true;

            // Any two infinities count as equal here, whatever their signs.
            if (this.IsInfinity && other.IsInfinity)
                return true;

            return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
        }

        #endregion

        #region IComparable<LinearAcceleration>

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(LinearAcceleration other)
        {
            // double.CompareTo orders NaN below every number and reports two NaNs as equal, so
            // Invalid sorts first.
            return this.value.CompareTo(other.ToUnitType(this.units).Value);
        }

        #endregion
    }

}
