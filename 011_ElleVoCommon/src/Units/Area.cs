namespace ElleVo.Common.Units
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    /// <summary>
    /// A value type representing an Area (also used for covariances of lengths), with square
    /// metres as the SI base unit.
    /// </summary>
    /// <remarks>
    /// The value is stored together with its unit of measure and can be converted to any other area unit.
    /// </remarks>
    [DataContract(Name = "Area")]
    public partial struct Area : IFormattable, IComparable<Area>, IComparable, IEquatable<Area>, IUnit<Area>
    {
        /// <summary>Represents the largest possible value of Area.</summary>
        public static readonly Area Infinity = new Area(double.PositiveInfinity, AreaUnit.M2);

        private static AreaUnit displayUoM = AreaUnit.M2;

        private static string displayFormat = "#,##0.000 u";

        /// <summary>
        /// Private area units of measure.
        /// </summary>
        private AreaUnit units;

        /// <summary>
        /// Private numeric area value.
        /// </summary>
        private double value;

        static Area()
        {
            // Goes through the property setter so that DisplayUnit is filled in at type load.
            DisplayUoM = AreaUnit.M2;
        }

        /// <summary>Gets the base unit of measure.</summary>
        public static AreaUnit BaseUnit => AreaUnit.M2;

        /// <summary>Gets all units of measure.</summary>
        public static AreaUnit[] AllUnits { get; } = Enum.GetValues(typeof(AreaUnit)).Cast<AreaUnit>().Distinct().ToArray();

        /// <summary>An invalid area value using the not-a-number double value.</summary>
        public static Area Invalid => new Area(double.NaN, BaseUnit);

        /// <summary>A zeroed area value in the base unit.</summary>
        public static Area Zero => new Area(0d, BaseUnit);

        /// <summary>
        /// Gets or sets the unit areas are displayed in. Setting it also updates <see cref="DisplayUnit"/>.
        /// </summary>
        public static AreaUnit DisplayUoM
        {
            get => displayUoM;
            set
            {
                displayUoM = value;
                DisplayUnit = AreaUnits.Units[(int)displayUoM];
            }
        }

        /// <summary>Gets the display unit of measure; follows <see cref="DisplayUoM"/>.</summary>
        public static Unit DisplayUnit { get; private set; }

        /// <summary>
        /// Gets or sets the display format: V or 0/# for the value, U for the unit symbol, UU for the unit name.
        /// </summary>
        public static string DisplayFormat
        {
            get => displayFormat;
            set => displayFormat = value;
        }

        /// <summary>Gets the display format without the unit.</summary>
        public static string DisplayValueFormat => displayFormat.Replace("u", string.Empty).Replace("U", string.Empty).Trim();

        /// <summary>Gets the units of measure options.</summary>
        public static IEnumerable<Tuple<AreaUnit, string, string>> AreaUnitOfMeasureOptions => AreaUnits.AreaUnitOfMeasureOptions;

        public static Area FromUnit(double value, Unit unit)
        {
            return new Area(value, (AreaUnit)unit.Code);
        }

        public static Area FromUnit(double? value, Unit unit)
        {
            if (value.HasValue) return new Area(value.Value, (AreaUnit)unit.Code);
            return Invalid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area" /> struct.
        /// </summary>
        public Area(Area area)
        {
            this.value = area.Value;
            this.units = area.Units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area" /> struct in square metres.
        /// </summary>
        public Area(double value)
        {
            this.value = value;
            this.units = AreaUnit.M2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area" /> struct in square metres; null gives
        /// an invalid area.
        /// </summary>
        public Area(double? value)
        {
            this.value = value ?? double.NaN;
            this.units = AreaUnit.M2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area" /> struct with the specified value and unit.
        /// </summary>
        public Area(double value, AreaUnit units)
        {
            this.value = value;
            this.units = units;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area" /> struct from an XML element written
        /// by <see cref="ToXElement"/>.
        /// </summary>
        public Area(XElement xElement)
        {
            this.value = (double)xElement.Attribute("Value");
            this.units = ParseAreaUnit((string)xElement.Attribute("UoM"));
        }

        /// <summary>
        /// Reads the area from an XML element; any read failure gives the default value.
        /// </summary>
        public Area(XElement xElement, Area defaultValue)
        {
            try
            {
                this.value = (double)xElement.Attribute("Value");
                this.units = ParseAreaUnit((string)xElement.Attribute("UoM"));
            }
            catch
            {
                this.value = defaultValue.Value;
                this.units = defaultValue.units;
            }
        }

        public static explicit operator Area?(XElement element)
        {
            if (element == null) return null;
            try { return new Area(element); } catch { return null; }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XAttribute("Value", value), new XAttribute("UoM", units));
        }

        /// <summary>
        /// Initializes a new instance from text in the current culture; text without a unit takes
        /// the display unit.
        /// </summary>
        public Area(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        public Area(string inStr, CultureInfo culture)
            : this(inStr, culture, DisplayUoM)
        {
        }

        /// <summary>
        /// Initializes a new instance from text such as "12.5 m2" or "3 ha".
        /// </summary>
        /// <exception cref="System.ArgumentException">Invalid area format</exception>
        public Area(string inStr, CultureInfo culture, AreaUnit defaultUnits)
        {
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

                if (i == 0 || !double.TryParse(
                        inStr.Substring(0, i),
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
                        culture,
                        out this.value))
                {
                    this.value = 0;
                }

                var uomStr = inStr.Substring(i).Trim();
                if (string.IsNullOrWhiteSpace(uomStr))
                    this.units = defaultUnits;
                else if (AreaUnits.TryParseAreaUnit(uomStr, out var uom))
                    this.units = uom;
                else if (AreaUnits.TryParseAreaUnit(uomStr.ToLowerInvariant(), out uom))
                    this.units = uom;
                else
                    this.units = defaultUnits;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid area format", ex);
            }
        }

        /// <summary>Gets the value in <see cref="Units"/>.</summary>
        [DataMember(Name = "Value")]
        public double Value { get => this.value; private set => this.value = value; }

        /// <summary>Gets the units of measure.</summary>
        [DataMember(Name = "Units")]
        public AreaUnit Units { get => this.units; private set => this.units = value; }

        /// <summary>Gets the area in square metres.</summary>
        public double SquareMetres => ToUnitType(AreaUnit.M2).Value;

        /// <summary>Gets the value in the display unit.</summary>
        public double DisplayValue => ToUnitType(DisplayUoM).Value;

        public bool IsEmpty => this.value == 0d;

        public bool IsInfinity => double.IsInfinity(this.value);

        public bool IsInvalid => double.IsNaN(this.value);

        public bool IsValid => !this.IsInvalid;

        public Area Round(int decimals)
        {
            return new Area(Math.Round(this.value, decimals), this.units);
        }

        /// <summary>Gets the area in square metres.</summary>
        public Area ToSquareMetres() => ToUnitType(AreaUnit.M2);

        /// <summary>Gets the area in the display unit.</summary>
        public Area ToDisplay() => ToUnitType(DisplayUoM);

        public Area ToUnitType(AreaUnit unitType)
        {
            return AreaUnits.ToUnitType(this, unitType);
        }

        public Area ToUnitType(Unit unit)
        {
            if ((int)this.units == unit.Code)
                return this;
            return new Area(Unit.ConvertUnit(this.value, AreaUnits.Units[(int)this.units], unit), (AreaUnit)unit.Code);
        }

        public string ToString(string format)
        {
            return this.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Formats the area: V for the value (or a numeric pattern), U for the unit symbol and UU
        /// for the unit name, for example "#,##0.000 u".
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

            if (double.IsPositiveInfinity(this.value))
                return culture.NumberFormat.PositiveInfinitySymbol;
            if (double.IsNegativeInfinity(this.value))
                return culture.NumberFormat.NegativeInfinitySymbol;
            if (double.IsNaN(this.value))
                return "--";

            if (string.IsNullOrEmpty(format))
                format = DisplayFormat;

            format = format.ToUpper(CultureInfo.InvariantCulture);
            if (string.Compare(format, "G", true, culture) == 0)
                format = "#,##0.000 U";

            format = format.Replace("V", "0");
            format = this.Value.ToString(format, culture);

            var iUoM = format.IndexOf("U");
            if (iUoM > -1)
            {
                var iUoMEnd = format.LastIndexOf("U");
                switch (iUoMEnd - iUoM + 1)
                {
                    case 1:
                        format = format.Replace("U", AreaUnits.GetUnitOfMeasureSymbol(this.units));
                        break;
                    case 2:
                        format = format.Replace("UU", AreaUnits.GetUnitOfMeasureName(this.units));
                        break;
                }
            }

            return format;
        }

        /// <summary>Formats the area in the display unit with the display format.</summary>
        public string ToDisplayString()
        {
            return ToDisplay().ToString(DisplayFormat);
        }

        public override string ToString()
        {
            return this.ToString(DisplayFormat, CultureInfo.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Area area && this.Equals(area);
        }

        public override int GetHashCode()
        {
            return this.SquareMetres.GetHashCode();
        }

        public static Area Parse(string value)
        {
            return new Area(value);
        }

        public static Area Parse(string value, CultureInfo culture)
        {
            return new Area(value, culture);
        }

        public static Area Parse(string value, CultureInfo culture, AreaUnit defaultUnits)
        {
            return new Area(value, culture, defaultUnits);
        }

        /// <summary>Creates a new Area in square metres.</summary>
        public static Area FromSquareMetres(double value)
        {
            return new Area(value, AreaUnit.M2);
        }

        /// <summary>Creates a new Area in square metres; null gives Invalid.</summary>
        public static Area FromSquareMetres(double? value)
        {
            return value.HasValue ? new Area(value.Value, AreaUnit.M2) : Invalid;
        }

        /// <summary>Creates a new Area in the display unit.</summary>
        public static Area FromDisplay(double value = 0)
        {
            return new Area(value, DisplayUoM);
        }

        /// <summary>
        /// Parses the unit of measure from its enum name, such as "M2".
        /// </summary>
        public static AreaUnit ParseAreaUnit(string value)
        {
            return (AreaUnit)Enum.Parse(typeof(AreaUnit), value);
        }

        public static Area operator +(Area left, Area right) => left.Add(right);

        public static Area operator -(Area left, Area right) => left.Subtract(right);

        public static Area operator -(Area value) => new Area(-value.Value, value.Units);

        public static Area operator *(Area left, double right) => left.Multiply(right);

        public static Area operator *(double left, Area right) => right.Multiply(left);

        public static Area operator /(Area left, double right) => left.Divide(right);

        public static Area operator /(Area left, Area right) => left.Divide(right);

        public static bool operator <(Area left, Area right) => left.CompareTo(right) < 0;

        public static bool operator <=(Area left, Area right) => left.CompareTo(right) < 0 || left.Equals(right);

        public static bool operator >(Area left, Area right) => left.CompareTo(right) > 0;

        public static bool operator >=(Area left, Area right) => left.CompareTo(right) > 0 || left.Equals(right);

        public static bool operator ==(Area left, Area right) => left.Equals(right);

        public static bool operator !=(Area left, Area right) => !left.Equals(right);

        public static explicit operator Area(string value) => new Area(value, CultureInfo.CurrentCulture);

        public static explicit operator string(Area value) => value.ToString(DisplayFormat, CultureInfo.CurrentCulture);

        /// <summary>Adds an area; the result keeps this value's units.</summary>
        public Area Add(Area value) => new Area(this.Value + value.ToUnitType(this.Units).Value, this.Units);

        public Area Add(double value) => new Area(this.Value + value, this.Units);

        public Area Subtract(Area value) => new Area(this.Value - value.ToUnitType(this.Units).Value, this.Units);

        public Area Subtract(double value) => new Area(this.Value - value, this.Units);

        public Area Multiply(double value) => new Area(this.Value * value, this.Units);

        public Area Divide(double value) => new Area(this.Value / value, this.Units);

        /// <summary>Divides by another area converted into this value's units.</summary>
        public Area Divide(Area value) => new Area(this.Value / value.ToUnitType(this.Units).Value, this.Units);

        public Area Absolute() => new Area(Math.Abs(this.Value), this.Units);

        /// <summary>
        /// Compares to another value after converting it to this value's units. Two invalid values
        /// are equal.
        /// </summary>
        public bool Equals(Area other)
        {
            if (this.IsInvalid || other.IsInvalid)
                return this.IsInvalid && other.IsInvalid;
            return this.value == other.ToUnitType(this.units).Value;
        }

        public bool Equals(Area other, int decimals)
        {
            if (this.IsInvalid && other.IsInvalid)
                return true;
            if (this.IsInfinity && other.IsInfinity)
                return true;
            return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
        }

        public int CompareTo(Area other)
        {
            return this.value.CompareTo(other.ToUnitType(this.units).Value);
        }

        public int CompareTo(object obj)
        {
            if (obj is Area area)
                return CompareTo(area);
            throw new ArgumentException("Object is not an Area.");
        }
    }
}
