namespace ElleVo.Common.Units
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    using ElleVo.Common.Extensions;

    /// <summary>
    /// A value type representing a Pressure, using units of Pascals, or SI/metric.
    /// </summary>
    /// <remarks>
    /// The value is stored together with its unit of measure and can be converted to any other pressure unit.
    /// </remarks>
    [DataContract(Name = "Pressure")]
    public struct Pressure : IFormattable, IComparable<Pressure>, IEquatable<Pressure>, IUnit<Pressure>
    {
        /// <summary>Represents the largest possible value of Pressure. This field is constant.</summary>
        public static readonly Pressure Infinity = new Pressure(double.PositiveInfinity, PressureUnit.PA);

        /// <summary>
        /// Represents the invalid value is defined to be double.NaN, or "not a number".
        /// </summary>
        private static readonly double InvalidValue = double.NaN;

        /// <summary>
        /// Private pressure units of measure.
        /// </summary>
        private PressureUnit units;

        /// <summary>
        /// Private numeric pressure value.
        /// </summary>
        private double value;

        /// <summary>Gets the base unit of measure.</summary>
        /// <value>The base unit of measure.</value>
        public static PressureUnit BaseUnit => PressureUnit.PA;

        /// <summary>Gets all units of measure.</summary>
        /// <value>All units of measure.</value>
        public static PressureUnit[] AllUnits { get; } = Enum.GetValues(typeof(PressureUnit)).Cast<PressureUnit>().ToArray();

        /// <summary>
        /// An invalid pressure value using the not-a-number double value. <seealso cref="double.NaN"/>
        /// </summary>
        public static Pressure Invalid => new Pressure(double.NaN, BaseUnit);

        /// <summary>
        /// A zeroed pressure value in the base unit.
        /// </summary>
        public static Pressure Zero => new Pressure(0d, BaseUnit);
        
        public static Pressure FromUnit(double value, Unit unit)
        {
            // unit.Code is cast directly with no range check, so it must hold a PressureUnit
            // value.
            return new Pressure(value, (PressureUnit)unit.Code);
        }
        
        public static Pressure FromUnit(double? value, Unit unit)
        {
            // A null value gives Invalid (NaN in Pascals) rather than the given unit.
            if (value.HasValue) return new Pressure(value.Value, (PressureUnit)unit.Code);
            return Invalid;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure" /> struct.
        /// </summary>
        /// <param name="pressure">The pressure.</param>
        public Pressure(Pressure pressure)
        {
            this.value = pressure.Value;
            this.units = pressure.Units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure" /> struct with the specified pressure value in Pa.
        /// </summary>
        /// <param name="value">The pressure value as a double Pascal unit.</param>
        public Pressure(double value)
        {
            this.value = value;
            this.units = PressureUnit.PA;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure" /> struct with the specified pressure value in Pa.
        /// </summary>
        /// <param name="value">The pressure value as a double Pascal unit.</param>
        public Pressure(double? value)
        {
            // A null value becomes NaN, so the result reports IsInvalid in Pascals.
            this.value = value.HasValue ? value.Value : InvalidValue;
            this.units = PressureUnit.PA;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure" /> struct with the specified pressure value.
        /// </summary>
        /// <param name="value">The pressure value as a double.</param>
        /// <param name="units">The units of measure for the pressure value.</param>
        public Pressure(double value, PressureUnit units)
        {
            this.value = value;
            this.units = units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure" /> struct from an XML element.
        /// </summary>
        public Pressure(XElement xElement)
        {
            this.value = (double)xElement.Attribute("Value");
            this.units = xElement.GetAttributeValue<PressureUnit>("UoM");
        }

        public Pressure(XElement xElement, Pressure defaultValue)
        {
            try
            {
                // A missing Value attribute or unreadable number makes the cast throw. The read is
                // culture-invariant.
                this.value = (double)xElement.Attribute("Value");
                this.units = xElement.GetAttributeValue<PressureUnit>("UoM");
            }
            catch
            {
                // Both fields are overwritten, so a value read before a failure on UoM is never
                // paired with the default's unit.
                this.value = defaultValue.Value;
                this.units = defaultValue.units;
            }
        }

        public static explicit operator Pressure?(XElement element)
        {
            if (element == null) return null;
            // A null element, or any failure while reading it, gives null rather than an
            // exception.
            try { return new Pressure(element); } catch { return null; }
        }
        
        public XElement ToXElement(XName name)
        {
            // The value is written culture-invariantly and the unit as its enum name, which is the
            // form the XElement constructors read back.
            return new XElement(name, new XAttribute("Value", value), new XAttribute("UoM", units));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure"/> struct.
        /// </summary>
        /// <param name="value">The value string.</param>
        public Pressure(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure"/> struct.
        /// Assigns a default value if the string could not be parsed.
        /// </summary>
        /// <param name="inStr">The value string.</param>
        /// <param name="culture">The culture info.</param>
        public Pressure(string inStr, CultureInfo culture)
            : this(inStr, culture, PressurePreferences.DisplayPressureUoM)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pressure"/> struct.
        /// </summary>
        /// <param name="inStr">The value string.</param>
        /// <param name="culture">The culture info.</param>
        /// <param name="defaultUnits">The default units.</param>
        /// <exception cref="System.ArgumentException">Invalid pressure format</exception>
        public Pressure(string inStr, CultureInfo culture, PressureUnit defaultUnits)
        {
            // Blank or whitespace-only text yields zero in the default units, not Invalid, so an
            // empty input box reads as a real zero reading.
            if (string.IsNullOrWhiteSpace(inStr))
            {
                this.value = 0;
                this.units = defaultUnits;
                return;
            }

            if (culture == null)
            {
                // A null culture means the current culture is used for separators and signs.
                culture = CultureInfo.CurrentCulture;
            }

            try
            {
                // Fully trim up the string. Drop any group separators.
                // Most importantly, handles negative and/or positive signed numbers w/ any trailing/leading spaces.
                inStr = inStr.Trim().Replace(culture.NumberFormat.NumberGroupSeparator, string.Empty);

                // Search for any data that DOESN'T look like a number (anything not 0-9, sign, or separator)
                // Start by going forwards to find the leading numeric data.
                int i = 0;
                // Scans the leading run of digits, signs and separators; the first other character
                // ends the number and starts the unit text. Only single-character sign and
                // separator symbols can match here. For en-US, "1,013.25 hPa" becomes "1013.25
                // hPa" by this point, the scan stops at the space with i = 7, the number is
                // 1013.25 and the unit text is "hPa".
                while (i < inStr.Length)
                {
                    var c = inStr[i];
                    if ((c >= '0' && c <= '9'))
                    {
                        i++;
                    }
                    else
                    {
                        var s = c.ToString();
                        if (s == culture.NumberFormat.NegativeSign ||
                            s == culture.NumberFormat.PositiveSign ||
                            s == culture.NumberFormat.NumberGroupSeparator ||
                            s == culture.NumberFormat.NumberDecimalSeparator)
                        {
                            i++;
                            continue;
                        }

                        break;
                    }
                }

                // When no leading number exists, as in "PA", the value is zero and the whole text
                // is tried as a unit.
                if (i > 0)
                {
                    // Any text the scan accepted but double cannot read, such as "1.2.3" or a lone
                    // "-", gives a value of zero, while the unit text after it is still parsed.
                    if (!double.TryParse(
                        inStr.Substring(0, i),
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                            NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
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

                string UoMStr = inStr.Substring(i).Trim();

                if (string.IsNullOrWhiteSpace(UoMStr))
                {
                    this.units = defaultUnits;
                }
                else
                {
                    PressureUnit uom;
                    // The unit text keeps its case, so "MPa" and "mPa" stay apart. Unit text that
                    // is not recognised falls back to the default units without raising an error.
                    if (PressureUnits.TryParsePressureUnit(UoMStr, out uom))
                    {
                        this.units = uom;
                    }
                    else
                    {
                        this.units = defaultUnits;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the parse is rethrown as ArgumentException, with the original
                // exception kept as the inner exception.
                throw new ArgumentException("Invalid pressure format", ex);
            }
        }

        /// <summary>Gets or sets the value.</summary>
        /// <value>The value.</value>
        [DataMember(Name = "Value")]
        public double Value { get => this.value; private set => this.value = value; }

        /// <summary>
        /// This is recomputed on every read from the current display preference, so it changes when
        /// the preference changes.
        /// </summary>
        public double DisplayPressureValue => ToUnitType(PressurePreferences.DisplayPressureUoM).Value;

        /// <summary>Gets or sets the units of measure.</summary>
        /// <value>The units of measure.</value>
        [DataMember(Name = "Units")]
        public PressureUnit Units { get => this.units; private set => this.units = value; }

        /// <summary>Gets a value indicating whether the value is zero.</summary>
        public bool IsEmpty => this.value == 0d;

        /// <summary>Gets a value indicating whether the value is infinite.</summary>
        public bool IsInfinity => double.IsInfinity(this.value);

        /// <summary>Gets a value indicating whether the value is invalid.</summary>
        public bool IsInvalid => double.IsNaN(this.value);

        /// <summary>Gets a value indicating whether the value is valid.</summary>
        public bool IsValid => !this.IsInvalid;

        /// <summary>Gets the value of Pressure in Pascals.</summary>
        /// <value>The value of pressure in Pascals.</value>
        public double Pascals => ToPascals().Value;

        /// <summary>Gets the value of Pressure in KiloPascals.</summary>
        /// <value>The value of pressure in KiloPascals.</value>
        public double KiloPascals => ToUnitType(PressureUnit.KPA).Value;

        /// <summary>Gets the value of Pressure in decibars (dbar).</summary>
        /// <remarks>Decibars (dbar) are the unit of pressure primarily used in oceanographic measurements, which is equal to 10,000 Pascals, 10 kPa.
        /// </remarks>
        /// <value>The value of pressure measured in decibars.</value>
        public double Decibars => ToDecibars().Value;

        /// <summary>Gets the value of Pressure in millibars.</summary>
        /// <value>The value of Pressure in millibars.</value>
        public double Millibars => ToMillibars().Value;

        /// <summary>Gets the Pressure in the Bar unit.</summary>
        /// <value>The Barometric pressure.</value>
        public double Bars => ToUnitType(PressureUnit.BAR).Value;

        /// <summary>Gets the value of Pressure in Pounds per Square Inch.</summary>
        /// <value>The value of Pressure in Pounds per Square Inch.</value>
        public double PoundsPerSquareInch => ToPoundsPerSquareInch().Value;

        /// <summary>Gets the value of Pressure in Atmosphere units.</summary>
        /// <value>The value of Pressure in Atmosphere.</value>
        public double Atmospheres => ToAtmospheres().Value;

        /// <summary>Gets the units of measure options.</summary>
        /// <value>The units of measure options.</value>
        public static IEnumerable<Tuple<PressureUnit, string, string>> PressureUnitOfMeasureOptions => PressureUnits.PressureUnitOfMeasureOptions;

        /// <summary>
        /// Gets the commonly used units of measure options.
        /// </summary>
        /// <value>The units of measure options.</value>
        public static IEnumerable<Tuple<PressureUnit, string, string>> CommonPressureUnitOfMeasureOptions => PressureUnits.CommonPressureUnitOfMeasureOptions;

        /// <summary>
        /// Rounds the specified number of decimals.
        /// </summary>
        /// <param name="decimals">The decimals.</param>
        /// <returns> A Pressure in the same unit type </returns>
        public Pressure Round(int decimals)
        {
            // Rounds in the stored units with Math.Round's default midpoint-to-even rule, so 2.5
            // becomes 2 and 3.5 becomes 4.
            return new Pressure(Math.Round(this.value, decimals), this.units);
        }

        /// <summary>
        /// Gets the pressure in Decibar.
        /// </summary>
        /// <returns>Returns the pressure in Decibar unit.</returns>
        public Pressure ToDecibars()
        {
            return ToUnitType(PressureUnit.DBAR);
        }

        /// <summary>
        /// Gets the pressure in millibars.
        /// </summary>
        /// <returns>Returns the pressure in millibar unit.</returns>
        public Pressure ToMillibars()
        {
            return ToUnitType(PressureUnit.MBAR);
        }

        /// <summary>
        /// Gets the pressure in Pounds per Square Inch.
        /// </summary>
        /// <returns>Returns the pressure in Pounds per Square Inch unit.</returns>
        public Pressure ToPoundsPerSquareInch()
        {
            return ToUnitType(PressureUnit.PSI);
        }

        /// <summary>Gets the pressure in Pascals.</summary>
        /// <returns>Returns the Pressure in Pascals unit.</returns>
        public Pressure ToPascals()
        {
            return ToUnitType(PressureUnit.PA);
        }

        /// <summary>Gets the pressure in HectoPascals.</summary>
        /// <returns>Returns the Pressure in HectoPascals unit.</returns>
        public Pressure ToHectoPascals()
        {
            return ToUnitType(PressureUnit.HPA);
        }

        /// <summary>Gets the pressure in Atmospheres.</summary>
        /// <returns>Returns the Pressure in Atmospheres unit.</returns>
        public Pressure ToAtmospheres()
        {
            return ToUnitType(PressureUnit.ATM);
        }

        /// <summary>Gets the pressure in millimetres of mercury.</summary>
        /// <returns>Returns the pressure in millimetres of mercury unit.</returns>
        public Pressure ToMillimetresOfMercury()
        {
            return ToUnitType(PressureUnit.MMHG);
        }

        /// <summary>Converts Pressure to specified Pressure units.</summary>
        /// <param name="unitType">Type of unit.</param>
        /// <returns>A Pressure in the specified unit type.</returns>
        public Pressure ToUnitType(PressureUnit unitType)
        {
            // All unit arithmetic in this type routes through this conversion.
            return PressureUnits.ToUnitType(this, unitType);
        }

        public Pressure ToUnitType(Unit unit)
        {
            return PressureUnits.ToUnitType(this, unit);
        }
        
        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <param name="format">Describe format to implement</param>
        /// <returns>The string representing the value.</returns>
        /// <remarks>
        /// Same thing as ToString, but passes the current culture.
        /// </remarks>
        public string ToString(string format)
        {
            return this.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Get the report string value of a Pressure using a formatting string... Formatting must reflect V for Value, and U for unit of measure
        /// for example "V U" or " VU"
        /// </summary>
        /// <returns>The value and UOM as formatted with the <paramref name="formatProvider"/> and <paramref name="format" />.</returns>
        /// <param name="format">Formatting should reflect V for Value, and U for unit of measure, for example, "V U" or " VU"</param>
        /// <param name="formatProvider">Culture under which to format.</param>
        /// <remarks>This is the only method that formats the string value of a Pressure.</remarks>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            CultureInfo culture = formatProvider as CultureInfo;
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }

            // Infinite and NaN values return only a marker, with no unit text, and the format
            // argument is ignored for them.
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

            // A null or empty format uses the display preference's format.
            if (format == null || format.Length == 0)
            {
                format = PressurePreferences.DisplayPressureFormat;
            }
            
            // Upper-casing first lets "v u" and "g" work the same as "V U" and "G".
            format = format.ToUpper(CultureInfo.InvariantCulture);
            if (string.Compare(format, "G", true, culture) == 0)
                format = "#,##0.00 U";
                
            // Force formatting of number with this pattern.
            // Some cultures are quick to insert currency symbols or other non-numeric prefixes
            format = format.Replace("V", "0");
            // Every V has become the digit placeholder 0, and letters that are not format
            // specifiers, such as U, are copied through as literals. "V U" becomes "0 U", so
            // 1013.25 prints as "1013 U" with no decimals. "G" becomes "#,##0.00 U", so the same
            // value prints as "1,013.25 U" in en-US.
            format = this.Value.ToString(format, culture);
            
            var iUoM = format.IndexOf("U");
            if (iUoM > -1)
            {
                var iUoMEnd = format.LastIndexOf("U");
                var sU = format.Substring(iUoM, iUoMEnd - iUoM + 1);
                // The span runs from the first U to the last, so only a single "U" (symbol) or an
                // adjacent "UU" (name) is replaced. A wider span, such as "U U", leaves the
                // letters in the output as they are.
                switch (sU.Length)
                {
                    case 1:
                        // Units are substituted only after the number has been formatted, so
                        // letters in a symbol or name are never read as format characters.
                        format = format.Replace("U", PressureUnits.GetUnitOfMeasureSymbol(this.units));
                        break;
                    case 2:
                        format = format.Replace("UU", PressureUnits.GetUnitOfMeasureName(this.units));
                        break;
                }
            }
            
            return format;
        }

        public string ToPressureDisplayString()
        {
            // The value is converted to the preferred unit first, so the symbol printed always
            // matches that unit.
            return ToUnitType(PressurePreferences.DisplayPressureUoM).ToString(PressurePreferences.DisplayPressureFormat);
        }

        public string ToPressureDisplayValueString()
        {
            return ToUnitType(PressurePreferences.DisplayPressureUoM).ToString(PressurePreferences.DisplayPressureValueFormat);
        }

        public string PressureUnitName()
        {
            // This depends only on the display preference, not on this instance's Units.
            return PressurePreferences.DisplayPressureUnitName;
        }

        public string PressureUnitAbbreviation()
        {
            // This depends only on the display preference, not on this instance's Units.
            return PressurePreferences.DisplayPressureUnitAbbreviation;
        }

        public override bool Equals(object obj)
        {
            if (obj is Pressure)
                return this.Equals((Pressure)obj);
            // For a boxed non-Pressure object, or for null, ValueType.Equals returns false because
            // the types differ.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash is taken from the Pascal value, not the stored value and unit, because
            // Equals compares values across units.
            return this.ToPascals().Value.GetHashCode();
        }

        public override string ToString()
        {
            // Output follows the current display preferences and culture, so the same value can
            // print differently when either changes.
            return this.ToString(PressurePreferences.DisplayPressureFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A Pressure value</returns>
        public static Pressure Parse(string value)
        {
            return new Pressure(value);
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>A Pressure value</returns>
        public static Pressure Parse(string value, CultureInfo culture)
        {
            return new Pressure(value, culture);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Pascals.
        /// </summary>
        /// <param name="value">The value of pressure measured in Pascals.</param>
        /// <returns>Returns the Pressure in Pascals.</returns>
        public static Pressure FromPascals(double value)
        {
            return new Pressure(value, PressureUnit.PA);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Pascals.
        /// </summary>
        /// <param name="value">The value of pressure measured in Pascals.</param>
        /// <returns>Returns the Pressure in Pascals.</returns>
        public static Pressure FromPascals(double? value)
        {
            if (value.HasValue)
                return new Pressure(value.Value, PressureUnit.PA);
            // A null value gives Invalid in Pascals, not a null Pressure.
            return Invalid;
        }

        /// <summary>
        /// Creates a new PressureValue with the pressure measured in Kilopascals.
        /// </summary>
        /// <param name="value">The value of pressure measured in Kilopascals.</param>
        /// <returns>Returns the pressure in Kilopascals.</returns>
        public static Pressure FromKiloPascals(double value)
        {
            return new Pressure(value, PressureUnit.KPA);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Kilopascals.
        /// </summary>
        /// <param name="value">The value of pressure measured in Kilopascals.</param>
        /// <returns>Returns the pressure in Kilopascals.</returns>
        public static Pressure FromKiloPascals(double? value)
        {
            if (value.HasValue)
                return new Pressure(value.Value, PressureUnit.KPA);
            return Invalid;
        }
        
        /// <summary>
        /// Creates a new PressureValue with the pressure measured in Hectopascals.
        /// </summary>
        /// <param name="value">The value of pressure measured in Hectopascals.</param>
        /// <returns>Returns the pressure in Hectopascals.</returns>
        public static Pressure FromHectoPascals(double value)
        {
            return new Pressure(value, PressureUnit.HPA);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Hectopascals.
        /// </summary>
        /// <param name="value">The value of pressure measured in Hectopascals.</param>
        /// <returns>Returns the pressure in Hectopascals.</returns>
        public static Pressure FromHectoPascals(double? value)
        {
            if (value.HasValue)
                return new Pressure(value.Value, PressureUnit.HPA);
            return Invalid;
        }

        public static Pressure FromDisplayPressureUnit(double value = 0)
        {
            // The unit is read from the preference at call time. The default value of 0 gives a
            // zero in that unit.
            return new Pressure(value, PressurePreferences.DisplayPressureUoM);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Decibars.
        /// </summary>
        /// <param name="value">The value of pressure measured in Decibars.</param>
        /// <returns>Returns the pressure in Decibars.</returns>
        public static Pressure FromDecibars(double value)
        {
            return new Pressure(value, PressureUnit.DBAR);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Bars.
        /// </summary>
        /// <param name="dataValue">The value of pressure measured in Bars.</param>
        /// <returns>Returns the pressure in Bars.</returns>
        public static Pressure FromBars(double dataValue)
        {
            return new Pressure(dataValue, PressureUnit.BAR);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Bars.
        /// </summary>
        /// <param name="dataValue">The value of pressure measured in Bars.</param>
        /// <returns>Returns the pressure in Bars.</returns>
        public static Pressure FromBars(double? dataValue)
        {
            if (dataValue.HasValue)
                return new Pressure(dataValue.Value, PressureUnit.BAR);
            return Invalid;
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Decibars.
        /// </summary>
        /// <param name="value">The value of pressure measured in Decibars.</param>
        /// <returns>Returns the pressure in Decibars.</returns>
        public static Pressure FromDecibars(double? value)
        {
            if (value.HasValue)
                return new Pressure(value.Value, PressureUnit.DBAR);
            return Invalid;
        }

        /// <summary>
        /// Creates a new PressureValue with the pressure measured in Atmosphere.
        /// </summary>
        /// <param name="value">The value of pressure measured in Atmosphere.</param>
        /// <returns>Returns pressure in Atmosphere.</returns>
        public static Pressure FromAtmospheres(double value)
        {
            return new Pressure(value, PressureUnit.ATM);
        }

        /// <summary>
        /// Creates a new PressureValue with the pressure measured in Atmosphere.
        /// </summary>
        /// <param name="value">The value of pressure measured in Atmosphere.</param>
        /// <returns>Returns pressure in Atmosphere.</returns>
        public static Pressure FromAtmospheres(double? value)
        {
            if (value.HasValue)
                return new Pressure(value.Value, PressureUnit.ATM);
            return Invalid;
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Pounds per Square Inch.
        /// </summary>
        /// <param name="value">The value of pressure measured in Pounds per Square Inch.</param>
        /// <returns>Returns Pressure in Pounds per Square Inch.</returns>
        public static Pressure FromPoundsPerSquareInch(double value)
        {
            return new Pressure(value, PressureUnit.PSI);
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Pounds per Square Inch.
        /// </summary>
        /// <param name="value">The value of pressure measured in Pounds per Square Inch.</param>
        /// <returns>Returns Pressure in Pounds per Square Inch.</returns>
        public static Pressure FromPoundsPerSquareInch(double? value)
        {
            if (value.HasValue)
                return new Pressure(value.Value, PressureUnit.PSI);
            return Invalid;
        }

        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Millibars.
        /// </summary>
        /// <param name="value">The value of pressure measured in Millibars.</param>
        /// <returns>Returns the pressure in Millibars.</returns>
        public static Pressure FromMillibars(double value)
        {
            return new Pressure(value, PressureUnit.MBAR);
        }
        
        /// <summary>
        /// Creates a new Pressure value with the pressure measured in Millibars.
        /// </summary>
        /// <param name="value">The value of pressure measured in Millibars.</param>
        /// <returns>Returns the pressure in Millibars.</returns>
        public static Pressure FromMillibars(double? value)
        {
            if (value.HasValue)  
                return new Pressure(value.Value, PressureUnit.MBAR);
            return Invalid;
        }

        /// <summary>
        /// Parses the unit of measure.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Unit of measure based on string input.</returns>
        public static PressureUnit ParsePressureUnit(string value)
        {
            // Unlike the string constructor, this matches enum names exactly and throws for null
            // or unknown text instead of falling back to a default.
            return (PressureUnit)Enum.Parse(typeof(PressureUnit), value);
        }

        /// <summary>Adds Pressure values together and generates a new Pressure value.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>The new Pressure value.</returns>
        public static Pressure operator +(Pressure left, Pressure right)
        {
            return left.Add(right);
        }

        /// <summary>Subtracts Pressure values.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>The new Pressure value.</returns>
        public static Pressure operator -(Pressure left, Pressure right)
        {
            return left.Subtract(right);
        }

        /// <summary>Multiplies a Pressure value by another Pressure value.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>The new Pressure value.</returns>
        public static Pressure operator *(Pressure left, Pressure right)
        {
            return left.Multiply(right);
        }

        /// <summary>Multiplies a Pressure by a number.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right double value.</param>
        /// <returns>The new Pressure value.</returns>
        public static Pressure operator *(Pressure left, double right)
        {
            return left.Multiply(right);
        }

        /// <summary>Divides a Pressure value by a Pressure value.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>The new Pressure value.</returns>
        public static Pressure operator /(Pressure left, Pressure right)
        {
            return left.Divide(right);
        }

        /// <summary> Returns true if left Pressure value is less than right Pressure value. </summary> <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>True if left Pressure value is less than right.</returns>
        public static bool operator <(Pressure left, Pressure right)
        {
            return left.CompareTo(right) < 0;
        }

        /// <summary>Returns true if left Pressure value is less than or equal to right Pressure value.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>True if left Pressure value is less than or equal to right.</returns>
        public static bool operator <=(Pressure left, Pressure right)
        {
            // This is true when CompareTo finds the left value below the right, or when Equals
            // finds them equal. Two Invalid values compare as 0 but are not Equal, so the result
            // is false for them.
            return left.CompareTo(right) < 0 || left.Equals(right);
        }

        /// <summary>Compares two Pressure values.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>True if left is the same as right.</returns>
        public static bool operator ==(Pressure left, Pressure right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (((object)left == null) || ((object)right == null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <summary>Compares two Pressure values.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>True if left is not the same as right.</returns>
        public static bool operator !=(Pressure left, Pressure right)
        {
            return !(left == right);
        }

        /// <summary>Returns true if left Pressure value is greater than or equal to right Pressure value.</summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>True if left Pressure value is greater than or equal to right.</returns>
        public static bool operator >=(Pressure left, Pressure right)
        {
            // This is true when CompareTo finds the left value above the right, or when Equals
            // finds them equal, so two Invalid values give false.
            return left.CompareTo(right) > 0 || left.Equals(right);
        }

        /// <summary>
        /// Returns true if left Pressure is greater than right Pressure.
        /// </summary>
        /// <param name="left">The left Pressure value.</param>
        /// <param name="right">The right Pressure value.</param>
        /// <returns>True if left Pressure value is greater than right.</returns>
        public static bool operator >(Pressure left, Pressure right)
        {
            return left.CompareTo(right) > 0;
        }

        /// <summary>
        /// Adds a Pressure value to another Pressure value.
        /// </summary>
        /// <param name="value">Pressure to add to.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Add(Pressure value)
        {
            // The result keeps the left operand's units: 1 kPa + 500 Pa = 1.5 kPa.
            return new Pressure(this.Value + value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Adds a number to a Pressure value.
        /// </summary>
        /// <param name="value">Number to add.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Add(double value)
        {
            // The number is taken in this value's own units: 1 kPa plus 500 gives 501 kPa, not 1.5
            // kPa.
            return new Pressure(this.Value + value, this.Units);
        }

        /// <summary>
        /// Subtracts a Pressure value from a Pressure value.
        /// </summary>
        /// <param name="value">Pressure to subtract.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Subtract(Pressure value)
        {
            // The right operand is converted into the left's units first: 1 kPa - 500 Pa = 0.5
            // kPa.
            return new Pressure(this.Value - value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Subtracts a number from a Pressure value.
        /// </summary>
        /// <param name="value">Number to subtract.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Subtract(double value)
        {
            return new Pressure(this.Value - value, this.Units);
        }

        /// <summary>
        /// Multiplies a Pressure value by another Pressure value.
        /// </summary>
        /// <param name="value">Pressure to multiply by.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Multiply(Pressure value)
        {
            // The right operand is converted into this value's units before multiplying: 2 kPa *
            // 500 Pa = 2 * 0.5 = 1 kPa.
            return new Pressure(this.Value * value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>
        /// Multiplies a Pressure value by a number.
        /// </summary>
        /// <param name="value">Number to multiply by.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Multiply(double value)
        {
            return new Pressure(this.Value * value, this.Units);
        }

        /// <summary>
        /// Divides a Pressure value by a another Pressure value.
        /// </summary>
        /// <param name="value">Pressure to divide by.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Divide(Pressure value)
        {
            // The right operand is converted into this value's units before dividing: 1 kPa / 500
            // Pa = 1 / 0.5 = 2 kPa.
            return new Pressure(this.Value / value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>
        /// Divides a Pressure value by a number.
        /// </summary>
        /// <param name="value">Value to divide by.</param>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Divide(double value)
        {
            return new Pressure(this.Value / value, this.Units);
        }

        /// <summary>
        /// Increments a Pressure value by 1.
        /// </summary>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Increment()
        {
            // The step is one unit of the current units: 1 in kPa adds 1000 Pa.
            return new Pressure(this.Value + 1, this.Units);
        }

        /// <summary>
        /// Decrements a Pressure value by 1.
        /// </summary>
        /// <returns>The new <see cref="Pressure" /> value.</returns>
        public Pressure Decrement()
        {
            return new Pressure(this.Value - 1, this.Units);
        }

        /// <summary>Returns true if the left Pressure value is less than right value.</summary>
        /// <param name="value">The right Pressure value.</param>
        /// <returns>True if the left value is less than right.</returns>
        public bool IsLessThan(Pressure value)
        {
            return this.CompareTo(value) < 0;
        }

        /// <summary>
        /// Returns true if the left Pressure value is less than or equal to right Pressure value.
        /// </summary>
        /// <param name="value">The right Pressure value.</param>
        /// <returns>True if the left value is less than or equal to right.</returns>
        public bool IsLessThanOrEqualTo(Pressure value)
        {
            // Two Invalid values are not Equal, so this returns false for them even though
            // CompareTo gives 0.
            return this.CompareTo(value) < 0 || this.Equals(value);
        }

        /// <summary>
        /// Returns true if the left Pressure value is greater than right.
        /// </summary>
        /// <param name="value">The right Pressure value.</param>
        /// <returns>True if the left value is greater than right.</returns>
        public bool IsGreaterThan(Pressure value)
        {
            return this.CompareTo(value) > 0;
        }

        /// <summary>
        /// Returns true if the left Pressure value is greater than or equal to right Pressure value.
        /// </summary>
        /// <param name="value">The right Pressure value.</param>
        /// <returns>True if the left value is greater than or equal to right.</returns>
        public bool IsGreaterThanOrEqualTo(Pressure value)
        {
            // As with the <= operator, two Invalid values give false here.
            return this.CompareTo(value) > 0 || this.Equals(value);
        }

        /// <summary>Makes an explicit conversion from <see cref="System.String" /> to <see cref="Pressure" /> .</summary>
        /// <param name="value">The Pressure value string.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator Pressure(string value)
        {
            // Parsing follows the current culture, and text without a unit takes the display
            // preference's unit.
            return new Pressure(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Makes an explicit conversion from <see cref="Pressure" /> to <see cref="System.String" /> .</summary>
        /// <param name="value">The <see cref="Pressure" />.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator string(Pressure value)
        {
            // This uses the same preference-driven format as ToString(), so its text depends on
            // current preferences.
            return value.ToString(PressurePreferences.DisplayPressureFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Compares to another value after converting it to this value's units.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>True if the two values are equal.</returns>
        public bool Equals(Pressure other)
        {
            // The other value is converted into this value's units and compared exactly. A NaN
            // value never equals anything here, including another Invalid value.
            if (this.value == other.ToUnitType(this.units).Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares to another value.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="decimals">The decimal places to compare.</param>
        /// <returns>True if the two values are equal.</returns>
        public bool Equals(Pressure other, int decimals)
        {
            // Two Invalid values count as equal here, and so do any two infinities, whatever their
            // signs.
            if (this.IsInvalid && other.IsInvalid)
                return true;
            if (this.IsInfinity && other.IsInfinity)
                return true;
            // Both sides are rounded in this value's units. For example, 1 kPa against 1000.4 Pa
            // with 0 decimals compares 1 with Math.Round(1.0004) = 1, so they are equal.
            return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
        }

        /// <summary>
        /// Compares to another Pressure value.
        /// </summary>
        /// <param name="other">A <see cref="Pressure" /> value to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and <paramref name="other"/>.</returns>
        public int CompareTo(Pressure other)
        {
            // The other value is converted into this value's units before the compare.
            // double.CompareTo orders NaN below every number and equal to NaN, so Invalid sorts
            // first.
            return this.value.CompareTo(other.ToUnitType(this.units).Value);
        }
    }
}
