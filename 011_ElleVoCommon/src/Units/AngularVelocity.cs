/*
 * Holds an angular velocity as a double paired with an AngularVelocityUnit and hands unit
 * conversion to AngularVelocityUnits. Arithmetic, equality and ordering first convert the right
 * operand into the left operand's unit, and the result keeps the left unit. NaN marks an invalid
 * value, and most producers of Invalid use RAD_PER_S. A display unit and a display format are
 * static, so they are shared by every instance, and formatting and parsing fall back to them.
 * Values can be read from free text, where a numeric prefix is followed by a unit suffix, and
 * round-tripped through XML "Value" and "UoM" attributes.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Common.Units
{
    public struct AngularVelocity : IUnit<AngularVelocity>, IFormattable, IComparable<AngularVelocity>, IEquatable<AngularVelocity>
    {
        /// <summary>
        /// Set by its field initializer before the static constructor runs, which then assigns it
        /// again through the DisplayUoM setter so that DisplayUnit is filled in too.
        /// </summary>
        static AngularVelocityUnit displayUoM = DefaultAngularVelocityUnit;
        /// <summary>
        /// Lower-case 'u' becomes a unit placeholder because ToString upper-cases the format before
        /// it looks for 'U'.
        /// </summary>
        static string displayFormat = "#,##0.000 u";
        static readonly double InvalidValue = Double.NaN;

        private AngularVelocityUnit units;
        private double value;

        #region Static Methods

        public static AngularVelocityUnit DefaultAngularVelocityUnit => AngularVelocityUnit.DEG_PER_S;
        /// <summary>
        /// Each assignment also recomputes DisplayUnit, so the two stay in step as long as callers
        /// write DisplayUoM rather than the field.
        /// </summary>
        public static AngularVelocityUnit DisplayUoM
        {
            get => displayUoM;
            set
            {
                displayUoM = value;
                DisplayUnit = AngularVelocityUnits.ToUnit(displayUoM);
            }
        }
        public static Unit DisplayUnit
        {
            get; private set;
        }
        public static string DisplayUnitName => AngularVelocityUnits.GetUnitOfMeasureName(DisplayUoM);
        public static string DisplayFormat
        {
            get => displayFormat;
            set
            {
                displayFormat = value;
            }
        }
        /// <summary>
        /// Built from DisplayFormat by handing the group-separator and unit-placeholder characters
        /// to RemoveCharacters, so it is recomputed on each read and follows later DisplayFormat
        /// changes.
        /// </summary>
        public static string DisplayValueFormat => DisplayFormat.RemoveCharacters(",u".ToCharArray());

        /// <summary>
        /// The number is only tagged with the matching unit and is never converted; an EPSG code
        /// outside the three handled here throws.
        /// </summary>
        public static AngularVelocity FromEpsgUom(double value, int epsgUomCode)
        {
            switch (epsgUomCode)
            {
                case 1032:  //EPSG UOM for Millisec per Arc-second
                    return new AngularVelocity(value, AngularVelocityUnit.MSEC_PER_A);
                case 1043:  //EPSG UOM for Sec per Arc-second
                    return new AngularVelocity(value, AngularVelocityUnit.SEC_PER_A);
                case 1035:  //EPSG UOM for Radians per second
                    return new AngularVelocity(value, AngularVelocityUnit.RAD_PER_S);
            }

            throw new ArgumentOutOfRangeException("epsgUomCode", epsgUomCode, "angular velocity unit not supported");
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Copy of an Angular Velocity.
        /// </summary>
        public AngularVelocity(AngularVelocity speed)
        {
            this.value = speed.Value;
            this.units = speed.Units;
        }
        /// <summary>
        /// Angular Velocity.
        /// </summary>
        public AngularVelocity(double value)
        {
            this.value = value;
            this.units = AngularVelocityUnit.RAD_PER_S;
        }
        /// <summary>
        /// Angular Velocity.
        /// </summary>
        public AngularVelocity(double value, AngularVelocityUnit units)
        {
            this.value = value;
            this.units = units;
        }

        public static AngularVelocity FromUnit(double value, AngularVelocityUnit unit) => new AngularVelocity(value, unit);

        /// <summary>
        /// A null value gives Invalid. Otherwise unit.Code is cast straight to the enum, so the
        /// Unit's code has to match an AngularVelocityUnit value, because the cast itself checks
        /// nothing.
        /// </summary>
        public static AngularVelocity FromUnit(double? value, Unit unit)
        {
            if (value == null) return Invalid;
            return new AngularVelocity(value.Value, (AngularVelocityUnit)unit.Code);
        }

        /// <summary>
        /// Calculated angular velocity based on East and North angular velocity vectors
        /// </summary>
        public AngularVelocity(AngularVelocity velocityEast, AngularVelocity velocityNorth)
        {
            // An invalid input, or any exception thrown while converting or combining, gives
            // Invalid in RAD_PER_S instead of an exception reaching the caller.
            try
            {
                if (velocityEast.IsValid && velocityNorth.IsValid)
                {
                    // North is converted to east's units first and Multiply keeps east's units, so this is
                    // the hypotenuse in east's unit. For example, east 3 and north 4 DEG_PER_S
                    // give 5 DEG_PER_S.
                    AngularVelocity north = velocityNorth.ToUnitType(velocityEast.Units);
                    value = Math.Sqrt((velocityEast * velocityEast + north * north).Value);
                    units = velocityEast.Units;
                }
                else
                {
                    value = InvalidValue;
                    units = AngularVelocityUnit.RAD_PER_S;
                }
            }
            catch
            {
                value = InvalidValue;
                units = AngularVelocityUnit.RAD_PER_S;
            }
        }

        public AngularVelocity(XElement xElement)
        {
            // The XAttribute cast throws when the "Value" attribute is missing or is not a valid
            // number, and this constructor lets that exception propagate.
            value = (double)xElement.Attribute("Value");
            units = xElement.GetAttributeValue<AngularVelocityUnit>("UoM");
        }

        public AngularVelocity(XElement xElement, AngularVelocity defaultValue)
        {
            // Any failure falls back to defaultValue, including a null xElement, a missing
            // attribute or a bad number.
            try
            {
                value = (double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue<AngularVelocityUnit>("UoM");
            }
            catch
            {
                value = defaultValue.Value;
                units = defaultValue.units;
            }
        }

        /// <summary>
        /// The unit is written as the enum's text and the value in XML number form, which is the
        /// shape both XElement constructors read back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Value", value),
                new XAttribute("UoM", units));
        }

        public AngularVelocity(string value) : this(value, CultureInfo.CurrentCulture) { }
        /// <summary>
        /// A null culture is passed on and replaced with the current culture in the main parsing
        /// constructor.
        /// </summary>
        public AngularVelocity(string inStr, AngularVelocityUnit speedUom) : this(inStr, null, speedUom) { }

        public AngularVelocity(string inStr, CultureInfo culture) : this(inStr, culture, DisplayUoM) { }

        /// <summary>
        /// Parses text such as " 1,234.5 rad/s ". The numeric prefix is read first, and the rest of
        /// the text is matched as a unit name, with defaultUnits used whenever no unit can be
        /// found.
        /// </summary>
        public AngularVelocity(string inStr, CultureInfo culture, AngularVelocityUnit defaultUnits)
        {
            // Blank or null input yields zero in defaultUnits, not Invalid.
            if (String.IsNullOrWhiteSpace(inStr))
            {
                this.value = 0.0;
                this.units = defaultUnits;
                return;
            }
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            try
            {
                // The text is upper-cased and the culture's group separators are removed before
                // scanning, so with en-US " 1,234.5 rad/s " becomes "1234.5 RAD/S".
                inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");
                int numberEndPos = 0;
                // Each character that is a digit, a sign, a group separator or a decimal separator
                // extends the numeric prefix. An exponent letter stops the scan, so "1E3" splits
                // into the number "1" and the unit text "E3".
                while (numberEndPos < inStr.Length)
                {
                    char ch = inStr[numberEndPos];
                    if (ch >= '0' && ch <= '9')
                        numberEndPos++;
                    else if (
                        ((ch.ToString() == culture.NumberFormat.NegativeSign) ||
                        (ch.ToString() == culture.NumberFormat.PositiveSign) ||
                        (ch.ToString() == culture.NumberFormat.NumberGroupSeparator) ||
                        (ch.ToString() == culture.NumberFormat.NumberDecimalSeparator)))
                    {
                        numberEndPos++;
                    }
                    else
                        break;
                }


                if (numberEndPos > 0)
                {
                    // A prefix that does not parse, such as a lone "-", leaves the value at zero
                    // rather than failing.
                    if (!Double.TryParse(inStr.Substring(0, numberEndPos),
                        System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture, out value))
                    {
                        value = 0d;
                    }
                }
                else
                    value = 0d;

                string unitPart = inStr.Substring(numberEndPos).Trim();
                if (string.IsNullOrWhiteSpace(unitPart))
                {   // If no unit of measure string then use default
                    this.units = defaultUnits;
                }
                else if (!AngularVelocityUnits.TryParseAngularVelocityUnit(unitPart.ToLower(), out this.units))
                {
                    this.units = defaultUnits;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while parsing is wrapped, so callers see only
                // ArgumentException from this constructor.
                throw new ArgumentException("Invalid speed format", ex);
            }
        }

        /// <summary>
        /// Unlike the XElement constructor, this conversion returns null both for a null element
        /// and for any parse failure.
        /// </summary>
        public static explicit operator AngularVelocity?(XElement element)
        {
            if (element == null) return null;
            try { return new AngularVelocity(element); }
            catch { return null; }
        }
        #endregion
        #region Properties
        public double Value
        {
            get { return value; }
            private set { this.value = value; }
        }
        public AngularVelocityUnit Units
        {
            get { return units; }
            private set { units = value; }
        }
        public bool IsEmpty
        {
            // True only for exactly zero, so NaN and very small non-zero values are not empty.
            get { return (this.value == 0d); }
        }
        public bool IsInfinity
        {
            // True for either sign of infinity.
            get { return Double.IsInfinity(this.value); }
        }
        public bool IsInvalid
        {
            get { return Double.IsNaN(this.value); }
        }
        public bool IsValid
        {
            get { return !IsInvalid; }
        }

        public double DegreesPerSecond => ToDegreesPerSecond().Value;
        public double RadiansPerSecond => ToRadiansPerSecond().Value;

        /// <summary>
        /// Runs once before any static member is used. It builds the shared constants, all in
        /// RAD_PER_S, and then assigns DisplayUoM so that DisplayUnit does not keep its default.
        /// </summary>
        static AngularVelocity()
        {
            AngularVelocityUnit baseUoM = AngularVelocityUnit.RAD_PER_S;
            BaseUnit = baseUoM;
            // Holds every declared member of the enum, in the order Enum.GetValues returns them.
            AllUnits = Enum.GetValues(typeof(AngularVelocityUnit)).Cast<AngularVelocityUnit>().ToArray();
            Zero = new AngularVelocity(0D, AngularVelocityUnit.RAD_PER_S);
            Invalid = new AngularVelocity(AngularVelocity.InvalidValue, AngularVelocityUnit.RAD_PER_S);
            PositiveInfinity = new AngularVelocity(Double.PositiveInfinity, AngularVelocityUnit.RAD_PER_S);
            NegativeInfinity = new AngularVelocity(Double.NegativeInfinity, AngularVelocityUnit.RAD_PER_S);

            DisplayUoM = DefaultAngularVelocityUnit;  // Do this to force the DisplayUnit to be set based on DefaultAngularVelocityUnit
        }

        public static AngularVelocityUnit BaseUnit { get; }

        public static AngularVelocityUnit[] AllUnits { get; }

        public static AngularVelocity Invalid { get; }

        public static AngularVelocity Zero { get; }

        public static AngularVelocity PositiveInfinity { get; }

        public static AngularVelocity NegativeInfinity { get; }

        /// <summary>
        /// Converts on each read, so it changes as soon as DisplayUoM is changed.
        /// </summary>
        public double DisplayValue => ToUnitType(DisplayUoM).Value;

        public static IEnumerable<Tuple<AngularVelocityUnit, string, string>> AngularVelocityUnitOfMeasureOptions => AngularVelocityUnits.AngularVelocityUnitOfMeasureOptions;

        #endregion
        #region Methods
        /// <summary>
        /// Negates the value in the same unit (2 becomes -2); it does not take a reciprocal. An
        /// invalid input comes back as Invalid in RAD_PER_S.
        /// </summary>
        public AngularVelocity Inverse()
        {
            if (this.IsInvalid)
                return Invalid;
            else
                return new AngularVelocity(-value, units);
        }
        /// <summary>
        /// Math.Round without a MidpointRounding argument rounds halves to even, so 0.125 rounded
        /// to 2 decimals gives 0.12.
        /// </summary>
        public AngularVelocity Round(int decimals)
        {
            return new AngularVelocity(Math.Round(this.value, decimals), units);
        }
        public AngularVelocity ToDegreesPerSecond()
        {
            return ToUnitType(AngularVelocityUnit.DEG_PER_S);
        }
        public AngularVelocity ToRadiansPerSecond()
        {
            return ToUnitType(AngularVelocityUnit.RAD_PER_S);
        }
        /// <summary>
        /// Returns this unchanged when it is already in the display unit, which skips a conversion.
        /// </summary>
        public AngularVelocity ToDisplay()
        {
            if (Units == AngularVelocity.DisplayUoM)
                return this;
            else
                return this.ToUnitType(AngularVelocity.DisplayUoM);
        }
        public AngularVelocity ToUnitType(AngularVelocityUnit unitType)
        {
            return AngularVelocityUnits.ToUnitType(this, unitType);
        }
        public AngularVelocity ToUnitType(Unit unit)
        {
            return AngularVelocityUnits.ToUnitType(this, unit);
        }
        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// formatProvider has to be a CultureInfo or null. Infinities print as the culture's
        /// symbols and NaN prints as "--" without using the format. Otherwise the number is
        /// formatted first and the 'U' placeholder is filled in afterwards.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            CultureInfo culture = (CultureInfo)formatProvider ?? CultureInfo.CurrentCulture;

            if (double.IsPositiveInfinity(this.value))
                return culture.NumberFormat.PositiveInfinitySymbol;
            else if (double.IsNegativeInfinity(this.value))
                return culture.NumberFormat.NegativeInfinitySymbol;
            else if (double.IsNaN(Value))
                return "--";
            else
            {
                // An empty format falls back to the shared DisplayFormat. For example "#,##0.000
                // u" becomes "#,##0.000 U", and 1234.5 then prints as "1,234.500 U" in en-US
                // before the symbol replaces U.
                if (string.IsNullOrEmpty(format))
                    format = AngularVelocity.DisplayFormat;

                format = format.ToUpper(CultureInfo.InvariantCulture);

                // "G" is turned into a fixed pattern that shows two decimals and the unit symbol.
                if (string.Compare(format, "G", true, culture) == 0)
                    format = "#,##0.00 U";

                // 'V' is accepted as a digit placeholder, so "VVV.V UU" is treated as "000.0 UU".
                format = format.Replace("V", "0");

                // In a custom numeric format 'U' is not a format character, so it is copied
                // through as literal text and can be found in the output.
                format = this.Value.ToString(format, culture);

                int startUomIndex = format.IndexOf("U");

                if (startUomIndex > -1)
                {
                    int endUomIndex = format.LastIndexOf("U");

                    // The span runs from the first 'U' to the last. Length 1 is replaced by the
                    // unit symbol and "UU" by the unit name, while any other span is left as it
                    // is.
                    switch (format.Substring(startUomIndex, endUomIndex - startUomIndex + 1).Length)
                    {
                        case 1:
                            format = format.Replace("U", AngularVelocityUnits.GetUnitOfMeasureSymbol(this.units));
                            break;

                        case 2:
                            format = format.Replace("UU", AngularVelocityUnits.GetUnitOfMeasureName(this.units));
                            break;
                    }
                }

                return format;
            }
        }

        /// <summary>
        /// Converts to DisplayUoM and formats with DisplayFormat in the current culture.
        /// </summary>
        public string ToDisplayString()
        {
            return this.ToUnitType(AngularVelocity.DisplayUoM).ToString(AngularVelocity.DisplayFormat);
        }

        public override bool Equals(object obj)
        {
            if (obj is AngularVelocity)
                return Equals((AngularVelocity)obj);
            else
                return base.Equals(obj);
        }
        /// <summary>
        /// Hashes the value after conversion to RAD_PER_S, in keeping with Equals, which also
        /// compares only after bringing both sides to one unit.
        /// </summary>
        public override int GetHashCode()
        {
            return (ToRadiansPerSecond().Value.GetHashCode());
        }
        public override string ToString()
        {
            return ToString(AngularVelocity.DisplayFormat, CultureInfo.CurrentCulture);
        }
        public static AngularVelocity Parse(string value)
        {
            return new AngularVelocity(value);
        }
        public static AngularVelocity Parse(string value, CultureInfo culture)
        {
            return new AngularVelocity(value, culture);
        }
        /// <summary>
        /// Same parsing rules as the main constructor, with defaultUoM used whenever the text
        /// carries no recognisable unit.
        /// </summary>
        public static AngularVelocity Parse(string value, CultureInfo culture, AngularVelocityUnit defaultUoM)
        {
            return new AngularVelocity(value, culture, defaultUoM);
        }
        public static AngularVelocity Parse(string value, AngularVelocityUnit defaultUoM)
        {
            return new AngularVelocity(value, CultureInfo.CurrentCulture, defaultUoM);
        }
        public static AngularVelocity FromRadiansPerSecond(double value)
        {
            return new AngularVelocity(value, AngularVelocityUnit.RAD_PER_S);
        }
        public static AngularVelocity FromRadiansPerSecond(double? value)
        {
            if (value == null) return Invalid;
            return new AngularVelocity(value.Value, AngularVelocityUnit.RAD_PER_S);
        }
        public static AngularVelocity FromDegreesPerSecond(double value)
        {
            return new AngularVelocity(value, AngularVelocityUnit.DEG_PER_S);
        }
        public static AngularVelocity FromRevolutionsPerSecond(double value)
        {
            return new AngularVelocity(value, AngularVelocityUnit.REV_PER_S);
        }

        /// <summary>
        /// Enum.Parse matches enum member names case-sensitively and also accepts numeric strings;
        /// it throws ArgumentException for text it does not recognise.
        /// </summary>
        public static AngularVelocityUnit ParseAngularVelocityUnit(string value)
        {
            return (AngularVelocityUnit)Enum.Parse(typeof(AngularVelocityUnit), value);
        }


        /// <summary>
        /// All four arithmetic operators give a result in the left operand's unit.
        /// </summary>
        public static AngularVelocity operator +(AngularVelocity left, AngularVelocity right)
        {
            return left.Add(right);
        }
        public static AngularVelocity operator -(AngularVelocity left, AngularVelocity right)
        {
            return left.Subtract(right);
        }
        public static AngularVelocity operator *(AngularVelocity left, AngularVelocity right)
        {
            return left.Multiply(right);
        }
        public static AngularVelocity operator /(AngularVelocity left, AngularVelocity right)
        {
            return left.Divide(right);
        }
        public static bool operator <(AngularVelocity left, AngularVelocity right)
        {
            return left.CompareTo(right) < 0;
        }
        public static bool operator <=(AngularVelocity left, AngularVelocity right)
        {
            // Built from CompareTo plus exact Equals, so both follow the same unit conversion of
            // the right operand.
            return left.CompareTo(right) < 0 || left.Equals(right);
        }
        public static bool operator ==(AngularVelocity left, AngularVelocity right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if ((object)left == null || (object)right == null)
            {
                return false;
            }

            // The result comes from Equals(AngularVelocity), so the right side is converted into
            // the left unit before the exact comparison.
            return left.Equals(right);
        }
        public static bool operator !=(AngularVelocity left, AngularVelocity right)
        {
            return (left == right) ? false : true;
        }
        public static bool operator >=(AngularVelocity left, AngularVelocity right)
        {
            return left.CompareTo(right) > 0 || left.Equals(right);
        }
        public static bool operator >(AngularVelocity left, AngularVelocity right)
        {
            return left.CompareTo(right) > 0;
        }

        /// <summary>
        /// The argument is converted into this instance's unit first. With 10 DEG_PER_S on the
        /// left, the sum is in DEG_PER_S whatever unit the right side holds.
        /// </summary>
        public AngularVelocity Add(AngularVelocity value)
        {
            return new AngularVelocity(Value + value.ToUnitType(Units).Value, Units);
        }
        /// <summary>
        /// The raw number is taken to be in this instance's unit already, so no conversion happens.
        /// </summary>
        public AngularVelocity Add(double value)
        {
            return new AngularVelocity(Value + value, Units);
        }
        public AngularVelocity Subtract(AngularVelocity value)
        {
            return new AngularVelocity(Value - value.ToUnitType(Units).Value, Units);
        }
        public AngularVelocity Subtract(double value)
        {
            return new AngularVelocity(Value - value, Units);
        }
        /// <summary>
        /// The product keeps the left unit and is not given a squared unit; the east/north
        /// constructor relies on this when it takes the square root of a sum of products.
        /// </summary>
        public AngularVelocity Multiply(AngularVelocity value)
        {
            return new AngularVelocity(Value * value.ToUnitType(units).Value, Units);
        }
        public AngularVelocity Multiply(double value)
        {
            return new AngularVelocity(Value * value, Units);
        }
        public AngularVelocity Divide(AngularVelocity value)
        {
            // Dividing by a zero value follows double arithmetic and gives infinity or NaN instead
            // of throwing.
            return new AngularVelocity(Value / value.ToUnitType(units).Value, Units);
        }
        public AngularVelocity Divide(double value)
        {
            return new AngularVelocity(Value / value, Units);
        }
        /// <summary>
        /// The step is 0.1 in whatever unit this instance holds, so its size depends on that unit.
        /// </summary>
        public AngularVelocity Increment()
        {
            return new AngularVelocity(Value + .1, Units);
        }
        public AngularVelocity Decrement()
        {
            return new AngularVelocity(Value - .1, Units);
        }

        public bool IsLessThan(AngularVelocity value)
        {
            return CompareTo(value) < 0;
        }
        public bool IsLessThanOrEqualTo(AngularVelocity value)
        {
            return CompareTo(value) < 0 || Equals(value);
        }
        public bool IsGreaterThan(AngularVelocity value)
        {
            return CompareTo(value) > 0;
        }
        public bool IsGreaterThanOrEqualTo(AngularVelocity value)
        {
            return CompareTo(value) > 0 || Equals(value);
        }
        /// <summary>
        /// Uses the same rules as the string constructor, so blank text gives zero in DisplayUoM.
        /// </summary>
        public static explicit operator AngularVelocity(string value)
        {
            return new AngularVelocity(value, CultureInfo.CurrentCulture);
        }
        public static explicit operator string(AngularVelocity value)
        {
            return value.ToString(AngularVelocity.DisplayFormat, CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Exact double comparison after conversion, so a NaN value never equals anything under
        /// this overload, itself included.
        /// </summary>
        public bool Equals(AngularVelocity other)
        {
            return Value == other.ToUnitType(this.Units).Value ? true : false;
        }
        /// <summary>
        /// Two invalid values count as equal here, and so do any two infinities, whatever their
        /// signs. Other values are compared after both are rounded to the given number of decimals.
        /// </summary>
        public bool Equals(AngularVelocity other, int decimals)
        {
            if (IsInvalid && other.IsInvalid)
                return true;
            if (IsInfinity && other.IsInfinity)
                return true;
            else
                return Math.Round(this.Value, decimals) == Math.Round(other.ToUnitType(units).Value, decimals);
        }
        /// <summary>
        /// double.CompareTo places NaN before every number, so Invalid sorts lowest and two invalid
        /// values compare as 0.
        /// </summary>
        public int CompareTo(AngularVelocity other)
        {
            return Value.CompareTo(other.ToUnitType(units).Value);
        }
        #endregion
    }
}
