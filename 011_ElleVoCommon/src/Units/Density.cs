using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    /// <summary>Density.</summary>
    [DataContract]
    public struct Density :
        IFormattable,
        IComparable<Density>,
        IEquatable<Density>
    {
        private DensityUnit units;
        private double value;

        #region constructors

        /// <summary>This constructor initializes a new instance of the <see cref="Density"/> structure to a specified value.</summary>
        /// <param name="Density">An existing instant of this structure.</param>
        public Density(Density Density)
        {
            value = Density.Value;
            units = Density.Units;
        }

        /// <summary>Initializes is a new instance of the <see cref="Density"/> structure to a specific value.</summary>
        /// <param name="value">A density value.</param>
        public Density(double value)
        {
            this.value = value;
            // Without stated units, the amount is taken as kg/m3.
            this.units = DensityUnit.KGM3;
        }

        /// <summary>Initializes is a new instance of the <see cref="Density"/> structure to a specific value a nullable value.</summary>
        /// <param name="value">A nullable density value.</param>
        public Density(double? value)
        {
            // A null amount becomes NaN, so IsInvalid reports it.
            this.value = value.HasValue ? value.Value : InvalidValue;
            this.units = DensityUnit.KGM3;
        }

        /// <summary>This constructor initializes a new instance of the <see cref="Density"/> structure to a specified value and units of measure.</summary>
        /// <param name="value">An density value represented in whatever units of measure are specified in the <see cref="units"/> parameter.</param>
        /// <param name="units">The units of measure that are initially used to represent the value of this structure instance.</param>
        public Density(double value, DensityUnit units)
        {
            this.value = value;
            this.units = units;
        }

        /// <summary>Initializes a new instance of the <see cref="Density"/> structure to a XML element.</summary>
        /// <param name="xElement">A XML element with <see cref="XText"/>, proper namespaces, name and value.</param>
        public Density(XElement xElement)
        {
            // The explicit XAttribute-to-double conversion uses XmlConvert, so it reads invariant
            // text whatever the current culture. It throws if "Value" is missing or not a valid
            // xs:double.
            this.value = (double)xElement.Attribute("Value");
            this.units = xElement.GetAttributeValue<DensityUnit>("UoM");
        }

        /// <summary>Initializes a new instance of the <see cref="Density"/> structure to a XML element.</summary>
        /// <param name="xElement">A XML element with <see cref="XText"/>, proper namespaces, name and value.</param>
        /// <param name="defaultValue">A default value.</param>
        public Density(XElement xElement, Density defaultValue)
        {
            // Any failure while reading either attribute replaces both fields with defaultValue.
            // The result never mixes a parsed amount with default units.
            try
            {
                this.value = (double)xElement.Attribute("Value");
                this.units = xElement.GetAttributeValue<DensityUnit>("UoM");
            }
            catch
            {
                this.value = defaultValue.Value;
                this.units = defaultValue.units;
            }
        }

        /// <summary>Converts a <see cref="Density"/> to a <see cref="XElement"/>.</summary>
        /// <param name="name">The name for the <see cref="XElement"/>.</param>
        /// <returns>A <see cref="XElement"/> with the <see cref="Density"/> properties.</returns>
        public XElement ToXElement(XName name)
        {
            // XAttribute writes the double through XmlConvert, so the text is culture-independent
            // and matches what the XElement constructors read.
            return new XElement(name,
                    new XAttribute("Value", value),
                    new XAttribute("UoM", units));
        }

        /// <summary>Initializes a new instance of the <see cref="Density"/> structure to a specified string representation of a density.</summary>
        /// <param name="value">A string containing a density value plus internationalized units of measure.</param>
        /// <remarks>This constructor uses <see cref="CultureInfo.CurrentCulture"/> as the <see cref="CultureInfo"/> provider when interpreting the value string.</remarks>
        public Density(string value) : this(value, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Density"/> structure to a specified string representation of a density and culture.</summary>
        /// <param name="inStr">A string containing a density value plus internationalized units of measure.</param>
        /// <param name="culture">A <see cref="CultureInfo"/> provider that contains language specific information about how to interpret the value string parameter.</param>
        public Density(string inStr, CultureInfo culture) : this(inStr, culture, DensityPreferences.DisplayDensityUoM)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Density"/> structure to a specified string representation of a density and culture.</summary>
        /// <param name="inStr">A string containing a density value plus internationalized units of measure.</param>
        /// <param name="culture">A <see cref="CultureInfo"/> provider that contains language specific information about how to interpret the value string parameter.</param>
        /// <param name="defaultUnits">The units to be assigned for a default.</param>
        public Density(string inStr, CultureInfo culture, DensityUnit defaultUnits)
        {
            // Null, empty or blank text gives a zero amount in defaultUnits, not Invalid. This
            // differs from the nullable constructor, which gives NaN.
            if (string.IsNullOrWhiteSpace(inStr))
            {
                this.value = 0;
                this.units = defaultUnits;
            }
            else
            {
                // A null culture falls back to the current culture for both the separators and the
                // number parsing.
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                try
                {
                    const System.Globalization.NumberStyles integerStyle = System.Globalization.NumberStyles.AllowLeadingWhite |
                        System.Globalization.NumberStyles.AllowTrailingWhite |
                        System.Globalization.NumberStyles.AllowLeadingSign |
                        System.Globalization.NumberStyles.AllowDecimalPoint |
                        System.Globalization.NumberStyles.AllowThousands |
                        System.Globalization.NumberStyles.AllowExponent;

                    // Trimming, upper-casing with invariant rules and removing the culture's group
                    // separator all happen before the scan. With en-US, "1,234.5 kg/m3" becomes
                    // "1234.5 KG/M3", so the number part carries no group separators.
                    inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");
                    int lastNum = -1;
                    int charPos = 0;
                    // The scan moves forward over ASCII digits, sign characters and decimal or
                    // group separators. It stops at the first other character, and lastNum marks
                    // the last numeric character seen. For "1.05 G/CM3" with a '.' decimal
                    // separator, lastNum is 3, the number text is "1.05" and the rest is unit
                    // text.
                    while (charPos < inStr.Length)
                    {
                        var curChar = inStr[charPos];

                        // Only ASCII digits count here. Digits from other scripts end the number
                        // part.
                        if (curChar >= '0' && curChar <= '9') // . does not necessarily be the decimal separator
                        {
                            lastNum = charPos;
                            charPos++;
                        }
                        else
                        {
                            string curCharStr = curChar.ToString();

                            if (curCharStr == culture.NumberFormat.NegativeSign ||
                                curCharStr == culture.NumberFormat.PositiveSign ||
                                curCharStr == culture.NumberFormat.NumberGroupSeparator ||
                                curCharStr == culture.NumberFormat.NumberDecimalSeparator)
                            {
                                lastNum = charPos;
                                charPos++;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // A lastNum of -1 means the text does not start with a number. The amount is
                    // then 0, and the whole string is treated as unit text because Substring(0)
                    // keeps every character.
                    if (lastNum >= 0)
                    {
                        // Text that the scan accepts but TryParse rejects gives 0 instead of an
                        // exception. A sign in a position that integerStyle does not allow is one
                        // such case.
                        if (double.TryParse(inStr.Substring(0, lastNum + 1), integerStyle, culture, out this.value) == false)
                            this.value = 0;
                    }
                    else
                    {
                        this.value = 0;
                    }

                    // When lastNum is -1, this takes the whole input as unit text.
                    string unitsStr = inStr.Substring(lastNum + 1).Trim();
                    if (string.IsNullOrWhiteSpace(unitsStr))
                    {
                        this.units = defaultUnits;
                    }
                    else
                    {
                        // The unit text is lower-cased here after being upper-cased above, so
                        // matching works on lower-case text. Any unit text that
                        // TryParseDensityUnit does not recognise falls back to defaultUnits
                        // without an error.
                        if (DensityUnits.TryParseDensityUnit(unitsStr.ToLower(), out this.units) == false)
                            this.units = defaultUnits;
                    }
                }
                catch (Exception ex)
                {
                    // Unparsable numbers and unknown units fall back to 0 and defaultUnits above.
                    // This wrapper therefore only reports failures raised inside the block by
                    // something other than those checks.
                    throw new ArgumentException("Invalid Density format", ex);
                }
            }
        }

        #endregion constructors

        #region Properties

        /// <summary>
        /// Gets or privately sets the amount being encapsulated by this class instance.
        /// </summary>
        [DataMember(Name = "Value")]
        public double Value
        {
            get
            {
                return this.value;
            }
            // The private setter lets the data contract serializer restore Value. Only Value and
            // Units are members of the contract.
            private set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Gets or privately sets the qualifier for how to interpret this value.
        /// </summary>
        [DataMember(Name = "Units")]
        public DensityUnit Units
        {
            get
            {
                return this.units;
            }
            private set
            {
                this.units = value;
            }
        }

        /// <summary>
        /// Indicates whether the local instance of this struct has a value of 0.0.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // The check is for an exact zero. NaN and infinite values are not empty, while
                // blank input parsed by the string constructors is empty.
                return this.value == 0;
            }
        }

        /// <summary>
        /// Indicates whether the value of this struct is equal to Double.NegativeInfinity or Double.PositiveInfinity.
        /// </summary>
        public bool IsInfinity
        {
            get
            {
                return double.IsInfinity(this.value);
            }
        }

        /// <summary>
        /// Indicates whether the value of this struct is equal to Double.NaN..
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return double.IsNaN(this.value);
            }
        }

        /// <summary>
        /// Indicates whether the value of this struct is not equal to Double.NaN..
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !IsInvalid;
            }
        }

        /// <summary>
        /// Indicates the converted value of this instance in <see cref="DensityUnit.KGM3"/>.
        /// </summary>
        /// <returns>A <see cref="DensityUnit.KGM3"/> measure.</returns>
        public double KilogramsPerCubicMetre
        {
            // The conversion runs on every read, and the stored units are not changed.
            get { return ToKilogramsPerCubicMetre().Value; }
        }

        #endregion
        /// <summary>
        /// Gets the units of measure options for density.
        /// </summary>
        /// <value>The density units of measure options.</value>
        public static IEnumerable<Tuple<DensityUnit, string, string>> DensityUnitOfMeasureOptions
        {
            get { return DensityUnits.DensityUnitOfMeasureOptions; }
        }

        /// <summary>
        /// Gets the common units of measure options for density.
        /// </summary>
        /// <value>The common density units of measure options.</value>
        public static IEnumerable<Tuple<DensityUnit, string, string>> CommonDensityUnitOfMeasureOptions
        {
            get { return DensityUnits.CommonDensityUnitOfMeasureOptions; }
        }


        /// <summary>
        /// Rounds the current value to the specified number of decimal points.
        /// </summary>
        /// <param name="decimals">The number of decimal points to round this value to.</param>
        /// <returns>The rounded Density.</returns>
        public Density Round(int decimals)
        {
            // Rounding happens in the current units and uses Math.Round's default to-even rule, so
            // 2.5 with 0 decimals gives 2. Decimals must be between 0 and 15.
            return new Density(Math.Round(value, decimals), units);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToGramsPerCubicCentimetre()
        {
            return ToUnitType(DensityUnit.GCM3);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToGramsPerCubicDecimetre()
        {
            return ToUnitType(DensityUnit.GDM3);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToGramsPerCubicMetre()
        {
            return ToUnitType(DensityUnit.GM3);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToTenThousandKilogramsPerCubicMetre()
        {
            return ToUnitType(DensityUnit.TenMGM3);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToGramsPerLitre()
        {
            return ToUnitType(DensityUnit.GL);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToGramsPerUSGallon()
        {
            return ToUnitType(DensityUnit.GGalUS);
        }

        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToGramsPerUKGallon()
        {
            return ToUnitType(DensityUnit.GGalUK);
        }
        /// <summary>
        /// Converts the current values to a value Density unit type.
        /// </summary>
        public Density ToKilogramsPerCubicMetre()
        {
            return ToUnitType(DensityUnit.KGM3);
        }

        /// <summary>
        /// Converts the current values to a specified Density unit type.
        /// </summary>
        /// <param name="unitType">A Density unit type.</param>
        /// <returns>Converted values in specified units.</returns>
        public Density ToUnitType(DensityUnit unitType)
        {
            return DensityUnits.ToUnitType(this, unitType);
        }

        /// <summary>
        /// Converts the current values to a specified Density unit type.
        /// </summary>
        /// <param name="unit">A Density unit</param>
        /// <returns>Converted values in specified units.</returns>
        public Density ToUnitType(Unit unit)
        {
            return DensityUnits.ToUnitType(this, unit);
        }
        #region Format

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string representation using the specified format and the formatting conventions of the current culture.
        /// </summary>
        /// <param name="format">A format string.</param>
        /// <returns>The string representation of the value of this instance as specified by format.</returns>
        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string representation using the specified format. You specify a parameter that supplies culture-specific formatting information.
        /// </summary>
        /// <param name="format">A format string.</param>
        /// <param name="formatProvider">A <see cref="CultureInfo"/> provider that contains language specific information about how to interpret the format string parameter.</param>
        /// <returns>The string representation of the value of this instance as specified by format and provider.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            CultureInfo culture = (CultureInfo)formatProvider;
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            // Infinite and NaN values skip the format entirely. NaN always shows as "--" for every
            // format and culture.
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

            // Null or empty falls back to the display preference format. The amount stays in this
            // instance's own units here, and only ToDensityDisplayString converts first.
            if ((format == null) || (format.Length == 0))
                format = DensityPreferences.DisplayDensityFormat;

            //convert to the culture language of formatting when we replace the values.
            format = format.ToUpper(CultureInfo.InvariantCulture);

            // "G" expands to a two-decimal pattern with grouping and a trailing unit symbol. In
            // en-US, 1234.5 becomes "1,234.50 " followed by the symbol.
            if (string.Compare(format, "G", true, culture) == 0)
            {
                format = "#,##0.00 U";
            }

            // After upper-casing, V and v both become the '0' digit placeholder. U is not a
            // numeric format character, so double.ToString copies it through and it is replaced
            // below.
            format = format.Replace("V", "0");
            format = Value.ToString(format, culture);

            // Only the span from the first to the last 'U' is examined. A single U becomes the
            // unit symbol and "UU" becomes the unit name. Any longer span leaves the letters as
            // they are. For example, 998.2 with "0.0 U" gives "998.2 " followed by the symbol.
            int sIdx = format.IndexOf("U");
            if (sIdx > -1)
            {
                int eIdx = format.LastIndexOf("U");
                switch (eIdx - sIdx + 1)
                {
                    case 1:
                        format = format.Replace("U", DensityUnits.GetUnitOfMeasureSymbol(this.units));

                        break;
                    case 2:
                        format = format.Replace("UU", DensityUnits.GetUnitOfMeasureName(this.units));
                        break;
                }
            }

            return format;
        }

        public string ToDensityDisplayString()
        {
            // This converts to the preferred display unit before formatting. ToString() and the
            // string cast format the stored units as they are.
            return ToUnitType(DensityPreferences.DisplayDensityUoM).ToString(DensityPreferences.DisplayDensityFormat);
        }

        public string ToDensityDisplayValueString()
        {
            return ToUnitType(DensityPreferences.DisplayDensityUoM).ToString(DensityPreferences.DisplayDensityValueFormat);
        }

        public string DensityUnitName()
        {
            // This returns the preference unit name, not the name of this instance's Units.
            return DensityPreferences.DisplayDensityUnitName;
        }
        public string DensityUnitAbbreviation()
        {
            return DensityPreferences.DisplayDensityUnitAbbreviation;
        }
        #endregion Format

        public static explicit operator Density(string value)
        {
            return new Density(value, CultureInfo.CurrentCulture);
        }

        public static explicit operator string(Density value)
        {
            // The display format is applied to the stored units, with no conversion to the
            // preferred unit.
            return value.ToString(DensityPreferences.DisplayDensityFormat, CultureInfo.CurrentCulture);
        }

        #region Overrides

        /// <summary>
        /// Determines whether this instance is equal to the specified object.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns><c>true</c> if the values are equal; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Density)
                return this.Equals((Density)obj);
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Gets hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The hash is taken from the kg/m3 value so that the same quantity stated in different
            // units aims for one hash, in step with the unit-converting Equals.
            return ToKilogramsPerCubicMetre().Value.GetHashCode();
        }

        /// <summary>
        /// Gets a string representation of the value.
        /// </summary>
        /// <returns>The display string.</returns>
        public override string ToString()
        {
            return ToString(DensityPreferences.DisplayDensityFormat, CultureInfo.CurrentCulture);
        }

        #endregion overrides
        #region parse methods

        /// <summary>
        /// Parses the specified string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A Density.</returns>
        public static Density Parse(string value)
        {
            // The current culture is used. Unreadable numbers give 0 and unknown units give the
            // display default, not an exception.
            return new Density(value);
        }

        /// <summary>
        /// Parses the specified string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>A Density.</returns>
        public static Density Parse(string value, CultureInfo culture)
        {
            return new Density(value, culture);
        }

        #endregion parse methods
        #region Create Density
        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromKilogramsPerCubicMetre(double value)
        {
            return new Density(value, DensityUnit.KGM3);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromKilogramsPerCubicMetre(double? value)
        {
            // A null amount returns Invalid, a NaN in kg/m3.
            if (value.HasValue)
                return new Density(value.Value, DensityUnit.KGM3);
            else
                return Density.Invalid;
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerCubicCentimetre(double value)
        {
            return new Density(value, DensityUnit.GCM3);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerCubicCentimetre(double? value)
        {
            // A null amount returns Invalid, which is stated in kg/m3 and not in g/cm3.
            if (value.HasValue)
                return new Density(value.Value, DensityUnit.GCM3);
            else
                return Density.Invalid;
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerCubicDecimetre(double value)
        {
            return new Density(value, DensityUnit.GDM3);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerLitre(double value)
        {
            return new Density(value, DensityUnit.GL);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerCubicMetre(double value)
        {
            return new Density(value, DensityUnit.GM3);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerUsGallon(double value)
        {
            return new Density(value, DensityUnit.GGalUS);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromGramsPerUkGallon(double value)
        {
            return new Density(value, DensityUnit.GGalUK);
        }

        /// <summary>
        /// Creates a <see cref="Density"/>.
        /// </summary>
        /// <param name="value">A double precision floating point-point number.</param>
        /// <returns>A object that represents the well-known density.</returns>
        public static Density FromTenThousandKilogramsPerCubicMetre(double value)
        {
            return new Density(value, DensityUnit.TenMGM3);
        }

        #endregion Create Density

        #region Parse Units

        /// <summary>
        /// Parses the Density unit.
        /// </summary>
        /// <param name="value">The value to use to create the unit type.</param>
        /// <returns>The <see cref="DensityUnit"/> named by the value.</returns>
        public static DensityUnit ParseDensityUnit(string value)
        {
            // Enum.Parse ignores case here. It throws for null, empty or unknown names, unlike the
            // string constructor, which falls back to defaults. A numeric string is accepted even
            // if no unit has that number.
            return (DensityUnit)Enum.Parse(typeof(DensityUnit), value, true);
        }
        #endregion Parse Units

        #region operators
        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>A density</returns>
        public static Density operator +(Density left, Density right)
        {
            return left.Add(right);
        }

        /// <summary>
        /// Subtracts the value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>A density</returns>
        public static Density operator -(Density left, Density right)
        {
            return left.Subtract(right);
        }

        /// <summary>
        /// Multiplies the value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>A density</returns>
        public static Density operator *(Density left, Density right)
        {
            return left.Multiply(right);
        }

        /// <summary>
        /// Multiplies the value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>A density</returns>
        public static Density operator *(Density left, double right)
        {
            return left.Multiply(right);
        }


        /// <summary>
        /// Divides the value.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>A density</returns>
        public static Density operator /(Density left, Density right)
        {
            return left.Divide(right);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> has the values.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if the left value is less than the right value. otherwise, <c>false</c>.</returns>
        public static bool operator <(Density left, Density right)
        {
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> has the values.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if the left value is less than or equal to the right value. otherwise, <c>false</c>.</returns>
        public static bool operator <=(Density left, Density right)
        {
            // Because this combines CompareTo and Equals, two Invalid values are neither less than
            // nor equal to each other here, so the result is false.
            return left.CompareTo(right) < 0 || left.Equals(right);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> has the same values.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if the left value is equal to the right value. otherwise, <c>false</c>.</returns>
        public static bool operator ==(Density left, Density right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> has different values.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if the left value is not equal to the right value. otherwise, <c>false</c>.</returns>
        public static bool operator !=(Density left, Density right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> has the values.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if the left value is greater than or equal to the right value. otherwise, <c>false</c>.</returns>
        public static bool operator >=(Density left, Density right)
        {
            return left.CompareTo(right) > 0 || left.Equals(right);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> has the values.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns><c>true</c> if the left value is greater than the right value. otherwise, <c>false</c>.</returns>
        public static bool operator >(Density left, Density right)
        {
            return left.CompareTo(right) > 0;
        }
        #endregion operators
        #region Methods

        /// <summary>
        /// Adds the specified <see cref="Density"/>, converted to the units of this instance.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>The sum in the units of this instance.</returns>
        public Density Add(Density value)
        {
            // The right-hand value is converted into this instance's units, and the result keeps
            // those units. For example, 2 g/cm3 plus 500 kg/m3 is 2 + 0.5 = 2.5 g/cm3.
            return new Density(this.Value + value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Adds the specified amount.
        /// </summary>
        /// <param name="value">The amount.</param>
        /// <returns>The sum in the units of this instance.</returns>
        public Density Add(double value)
        {
            // The raw amount is taken to be in this instance's units and is not converted.
            return new Density(this.Value + value, this.Units);
        }

        /// <summary>
        /// Subtracts the specified <see cref="Density"/>, converted to the units of this instance.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>The difference in the units of this instance.</returns>
        public Density Subtract(Density value)
        {
            return new Density(this.Value - value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Subtracts the specified amount.
        /// </summary>
        /// <param name="value">The amount.</param>
        /// <returns>The difference in the units of this instance.</returns>
        public Density Subtract(double value)
        {
            return new Density(this.Value - value, this.Units);
        }

        /// <summary>
        /// Multiplies by the specified <see cref="Density"/>, converted to the units of this instance.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>The product in the units of this instance.</returns>
        public Density Multiply(Density value)
        {
            // The result is the product of the two amounts, both in this instance's units,
            // labelled with this unit.
            return new Density(this.Value * value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>
        /// Multiplies by the specified amount.
        /// </summary>
        /// <param name="value">The amount.</param>
        /// <returns>The product in the units of this instance.</returns>
        public Density Multiply(double value)
        {
            return new Density(this.Value * value, this.Units);
        }

        /// <summary>
        /// Divides by the specified <see cref="Density"/>, converted to the units of this instance.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>The quotient in the units of this instance.</returns>
        public Density Divide(Density value)
        {
            // Dividing by a zero amount follows IEEE rules and gives infinity or NaN instead of
            // throwing.
            return new Density(this.Value / value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>
        /// Divides by the specified amount.
        /// </summary>
        /// <param name="value">The amount.</param>
        /// <returns>The quotient in the units of this instance.</returns>
        public Density Divide(double value)
        {
            // A zero divisor gives an infinite or NaN amount, not an exception.
            return new Density(this.Value / value, this.Units);
        }

        /// <summary>
        /// Adds one to the value.
        /// </summary>
        /// <returns>The incremented <see cref="Density"/>.</returns>
        public Density Increment()
        {
            // One is added in the current units, so 1 g/cm3 becomes 2 g/cm3 and 1 kg/m3 becomes 2
            // kg/m3.
            return new Density(this.Value + 1, this.Units);
        }

        /// <summary>
        /// Subtracts one from the value.
        /// </summary>
        /// <returns>The decremented <see cref="Density"/>.</returns>
        public Density Decrement()
        {
            return new Density(this.Value - 1, this.Units);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> is less than the specified value.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>
        /// 	<c>true</c> if this instance is less than <paramref name="value"/>; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLessThan(Density value)
        {
            return this.CompareTo(value) < 0;
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> is less than or equal to the specified value.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>
        /// 	<c>true</c> if this instance is less than or equal to <paramref name="value"/>; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLessThanOrEqualTo(Density value)
        {
            return this.CompareTo(value) < 0 || this.Equals(value);
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> is greater than the specified value.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>
        /// 	<c>true</c> if this instance is greater than <paramref name="value"/>; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGreaterThan(Density value)
        {
            return this.CompareTo(value) > 0;
        }

        /// <summary>
        /// Determines whether the <see cref="Density"/> is greater than or equal to the specified value.
        /// </summary>
        /// <param name="value">The <see cref="Density"/> value.</param>
        /// <returns>
        /// 	<c>true</c> if this instance is greater than or equal to <paramref name="value"/>; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGreaterThanOrEqualTo(Density value)
        {
            return this.CompareTo(value) > 0 || this.Equals(value);
        }

        #endregion
        #region Static fields

        /// <summary>
        /// Represents a <see cref="Density"/> with a value of 0.0.
        /// </summary>
        public static readonly Density Zero = new Density(0, DensityUnit.KGM3);


        /// <summary>
        /// Represents a <see cref="Density"/> with a value of <see cref="double.PositiveInfinity"/>.
        /// </summary>
        public static readonly Density Infinity = new Density(double.PositiveInfinity, DensityUnit.KGM3);

        /// <summary>
        /// Represents a <see cref="Density"/> with a value of <see cref="double.NaN"/>.
        /// </summary>
        public static readonly Density Invalid = new Density(double.NaN, DensityUnit.KGM3);

        /// <summary>
        /// This NaN marks a missing amount in the nullable constructor, and it is the same value
        /// held by Invalid.
        /// </summary>
        public static readonly double InvalidValue = double.NaN;

        #endregion Static fields

        #region Equalable


        public bool Equals(Density other)
        {
            // The other value is converted into this instance's units, and the two doubles are
            // compared exactly with no tolerance. A NaN amount never equals anything, including
            // Invalid itself. Use the overload with decimals to compare rounded values.
            if (this.value == other.ToUnitType(this.units).Value)
                return true;
            else
                return false;
        }

        public bool Equals(Density other, int decimals)
        {
            if (IsInvalid && other.IsInvalid)
                return true;
            if (IsInfinity && other.IsInfinity)
                return true;
            // Math.Round accepts only 0 to 15 decimals and throws ArgumentOutOfRangeException
            // outside that range.
            return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
        }
        #endregion Equalable

        #region Comparable

        public int CompareTo(Density other)
        {
            // double.CompareTo places NaN before every number and reports two NaNs as equal. So
            // Invalid sorts first, and CompareTo(Invalid) is 0 even though Equals never matches
            // NaN.
            return value.CompareTo(other.ToUnitType(units).Value);
        }

        #endregion
    }
}
