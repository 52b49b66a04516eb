using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// The Scale structure represents a custom value type for working
    /// with scale values and conversions between Unity scales and parts-per scales.
    /// </summary>
    public struct Scale : IFormattable, IComparable<Scale>, IEquatable<Scale>, IUnit<Scale>
    {
        /// <summary>
        /// Define an infinite scale.
        /// </summary>
        /// <remarks>
        /// This will allow the runtime to do proper floating
        /// point comparisons against operations that lead to
        /// overflows
        /// </remarks>
        public static readonly Scale Infinity = new Scale(double.PositiveInfinity, ScaleUnit.Unity);

        /// <summary>
        /// Represents the a unity Scale.  i.e. there is no distance scale error.
        /// </summary>
        public static readonly Scale One = new Scale(1, ScaleUnit.Unity);

        /// <summary>
        /// Value of the scale.
        /// </summary>
        private double value;

        /// <summary>
        /// Units that the scale value is represented in.
        /// </summary>
        private ScaleUnit units;

        /// <summary>
        /// Gets the standard base UOM that this unit structure will use for its internal representations.
        /// </summary>
        public static ScaleUnit BaseUnit { get { return ScaleUnit.Unity; } }

        /// <summary>
        /// Gets a collection of all supported unit of measures for the implemented type.
        /// </summary>
        public static ScaleUnit[] AllUnits { get; } = System.Enum.GetValues(typeof(ScaleUnit)).Cast<ScaleUnit>().ToArray();

        /// <summary>
        /// Represents invalid numeric value.
        /// </summary>
        public static Scale Invalid { get; } = new Scale(double.NaN, BaseUnit);

        /// <summary>
        /// Empty scale (no value)
        /// </summary>
        public static Scale Zero { get; } = new Scale(0d, BaseUnit);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="other">
        /// A Scale object to copy.
        /// </param>
        public Scale(Scale other)
        {
            value = other.Value;
            units = other.Units;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Scale value.</param>
        /// <param name="units">Units that the scale value is represented in.</param>
        public Scale(double value, ScaleUnit units)
        {
            this.value = value;
            // No checks: NaN, infinities, negatives and any units value are stored as given.
            this.units = units;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">A string value representation of the scale.</param>
        public Scale(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">A string value representation of the scale.</param>
        /// <param name="culture">
        /// A CultureInfo object providing culture and language specific
        /// information for parsing the provided value.
        /// </param>
        public Scale(string value, CultureInfo culture)
        {
            string valueString = null;
            int startingUnits = 0;
            string unitString = null;

            // Parse out the scale value and the associated units from the provided value.
            if (value == null || value.Length == 0)
            {
                // Null or empty text gives 0 in Unity, the same as Zero. A null XElement gives One
                // instead.
                this.value = 0;
                units = ScaleUnit.Unity;
                return;
            }

            // Everything below, including the FormatException for bad units, leaves this
            // constructor as ArgumentException with the cause as InnerException.
            try
            {
                // First normalize the data (trim and remove group separators).
                value = value.ToUpper(CultureInfo.InvariantCulture)
                             .Replace(culture.NumberFormat.NumberGroupSeparator, "");

                // First check for infinity or empty condition.
                if (value == "INFINITY")
                {
                    // The whole text must be INFINITY in any letter case, with no spaces or sign.
                    // The result matches the Infinity field: positive infinity in Unity.
                    this.value = Scale.Infinity.Value;
                    this.units = Scale.Infinity.Units;
                    return;
                }

                // "EMPTY", in any letter case, parses like null or empty text.
                if (value == "EMPTY")
                {
                    this.value = 0;
                    units = ScaleUnit.Unity;
                    return;
                }

                // Find the last number since the front part can contain legal
                // minus (-) signs indicating negative scale factors.
                startingUnits = value.Length - 1;
                // Scan backward for the last numeric character, and treat everything after it as
                // unit text. Scanning from the end keeps leading minus signs and exponent signs
                // with the number. For example, "-12.5 PPM" splits into "-12.5" and " PPM".
                for (; startingUnits >= 0; startingUnits--)
                {
#pragma warning disable CA1866 // Use char overload, the C# version of this method does not have a set that has 1 non unicode char for decimal, I don't see "."(dec) ",".
                    // Char.IsNumber is true for any Unicode number character, not only 0-9, so
                    // such a character also ends the unit suffix.
                    if (Char.IsNumber(value, startingUnits))
#pragma warning restore CA1866 // Use char overload
                    {
                        // Step past the digit so it stays in the value part. When no character is
                        // numeric, the loop ends at -1 and Substring below throws
                        // ArgumentOutOfRangeException, which the outer catch turns into
                        // ArgumentException. "-INFINITY" ends this way too.
                        startingUnits++;
                        break;
                    }
                }

                // The unit text is trimmed here and again in the switch. The value text keeps any
                // surrounding spaces, which double.Parse tolerates.
                unitString = value.Substring(startingUnits).Trim();
                valueString = value.Substring(0, startingUnits);

                // Assign scale value.
                try
                {
                    // Parsed with the culture's decimal separator, since group separators were
                    // already stripped above. An exponent such as "1.5E-3" is accepted.
                    this.value = double.Parse(valueString, culture);
                }
                catch (Exception e)
                {
                    // Wraps the parse error, and the outer catch wraps it once more. The original
                    // exception sits two InnerException levels down.
                    throw new ArgumentException("value", e);
                }

                // Determine unit values
                switch (unitString.ToUpper(CultureInfo.InvariantCulture).Trim().Replace("PARTS PER MILLION", "PPM"))
                {
                    // The long form "parts per million" is folded to PPM first; this is the text
                    // the "UU" format writes. There is no long form for billion.
                    case "PPM":
                        units = ScaleUnit.PartsPerMillion;
                        break;
                    case "PPB":
                        units = ScaleUnit.PartsPerBillion;
                        break;
                    case "UNITY":
                        units = ScaleUnit.Unity;
                        break;
                    // No unit text means Coefficient, not Unity. "0.9996" parses to 0.9996
                    // Coefficient, while "0.9996 unity" gives Unity.
                    case "":
                        units = ScaleUnit.Coefficient;
                        break;
                    default:
                        // Any other suffix, including "COEFFICIENT", lands here and reaches the
                        // caller as ArgumentException.
                        throw new FormatException("Invalid units");
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("value", e);
            }
        }

        /// <summary>
        /// Construct a new instance from the supplied xml element.
        /// </summary>
        /// <param name="xElement">
        /// The xml element to construct the instance to.
        /// </param>
        public Scale(XElement xElement)
        {
            if (xElement != null)
            {
                // The double cast reads the attribute through XmlConvert, so the text is
                // culture-invariant and "INF", "-INF" and "NaN" are accepted. A missing Value
                // attribute throws ArgumentNullException and bad text throws FormatException;
                // neither is caught here.
                value = (Double)xElement.Attribute("Value");
                // Unity is the fallback passed for ScaleUnits.
                units = xElement.GetAttributeValue<ScaleUnit>("ScaleUnits", ScaleUnit.Unity);
            }
            else
            {
                // A null element yields One (1.0 Unity), not Zero as null text does.
                value = 1.0;
                units = ScaleUnit.Unity;
            }
        }

        /// <summary>
        /// Construct a new instance from the supplied xml element.
        /// </summary>
        /// <param name="xElement">
        /// The xml element to construct the instance to.
        /// </param>
        /// <param name="defaultValue">
        /// The default scale value if there is any parse problems.
        /// </param>
        public Scale(XElement xElement, Scale defaultValue)
        {
            // Any failure, including a null element or a bad ScaleUnits value after Value was
            // read, replaces both fields with the default.
            try
            {
                value = (Double)xElement.Attribute("Value");
                units = xElement.GetAttributeValue<ScaleUnit>("ScaleUnits", ScaleUnit.Unity);
            }
            catch
            {
                value = defaultValue.Value;
                units = defaultValue.units;
            }
        }

        /// <summary>
        /// Provide an explicit conversion from the Microsoft XML .NET XElement to a
        /// Scale structure, if the element is null or invalid, return a null object.
        /// </summary>
        /// <param name="element">
        /// The XML .NET XElement to be converted to a Scale structure.
        /// </param>
        /// <returns>
        /// A Scale structure representation of the supplied XElement, or null
        /// if the XElement is null or invalid.
        /// </returns>
        public static explicit operator Scale?(XElement element)
        {
            // Swallows every exception, so a missing or malformed Value attribute gives null just
            // like a null element. Callers cannot tell the cases apart.
            try
            {
                if (element != null) return new Scale(element);
                return null;
            }
            catch
            {
                return null;
            }
        }

        #region Properties.

        /// <summary>
        /// Gets the scale value.
        /// </summary>
        public double Value { get { return value; } set { this.value = value; } }

        /// <summary>
        /// Gets the units of measure this scale is represented in.
        /// </summary>
        public ScaleUnit Units { get { return units; } set { units = value; } }

        /// <summary>
        /// Gets a flag indicating whether this structure is currently equal to a
        /// zero scale value.
        /// </summary>
        public bool IsEmpty { get { return value == 0; } }

        /// <summary>
        /// Gets a flag indicating whether this structure currently represents an
        /// infinite value.
        /// </summary>
        public bool IsInfinity { get { return Double.IsInfinity(value); } }

        /// <summary>
        /// Gets a flag indicating whether this structure currently represents an
        /// invalid value.
        /// </summary>
        public bool IsInvalid { get { return Double.IsNaN(value); } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Rounds the value to the requested decimal place.
        /// </summary>
        /// <param name="decimals">Number of decimals to round to.</param>
        /// <returns></returns>
        public Scale Round(int decimals)
        {
            // Math.Round rounds halves to even, so 0.125 at 2 decimals gives 0.12. decimals
            // outside 0 to 15 throws ArgumentOutOfRangeException. Units are kept and no conversion
            // happens.
            return new Scale(Math.Round(this.value, decimals), this.units);
        }

        /// <summary>
        /// Provides a converted Scale structure representing this scale value in
        /// the specified units.
        /// </summary>
        /// <param name="unitType">
        /// The ScaleUnit type to convert the scale to.
        /// </param>
        /// <returns>
        /// A converted Scale structure.
        /// </returns>
        public Scale ToUnitType(ScaleUnit unitType)
        {
            return ScaleUnits.ToUnitType(this, unitType);
        }

        /// <summary>
        /// Provides a converted Scale structure representing this scale value in
        /// the specified units.
        /// </summary>
        /// <param name="unit">
        /// The Unit type to convert the scale to.
        /// </param>
        /// <returns>
        /// A converted Scale structure.
        /// </returns>
        public Scale ToUnitType(Unit unit)
        {
            return ScaleUnits.ToUnitType(this, unit);
        }

        /// <summary>
        /// Provides a converted Scale structure representing this scale value in
        /// Unity format. i.e. 0.9999, 1.023, etc.
        /// </summary>
        /// <returns>
        /// A converted Scale structure.
        /// </returns>
        public Scale ToUnity()
        {
            return this.ToUnitType(ScaleUnit.Unity);
        }

        /// <summary>
        /// Provides a converted Scale structure representing this scale value in
        /// parts-per million format. i.e. 100, 200, 35, etc.
        /// </summary>
        /// <returns>
        /// A converted Scale structure.
        /// </returns>
        public Scale ToPpm()
        {
            return this.ToUnitType(ScaleUnit.PartsPerMillion);
        }

        /// <summary>
        /// Provides a converted Scale structure representing this scale value in
        /// percent format. i.e. 0.0543, 0.235, 0.0342, etc.
        /// </summary>
        /// <returns>
        /// A converted Scale structure.
        /// </returns>
        public Scale ToCoefficient()
        {
            return this.ToUnitType(ScaleUnit.Coefficient);
        }

        /// <summary>
        /// Provides a converted Scale structure representing this scale value in
        /// parts-per billion format. i.e. 100, 200, 35, etc.
        /// </summary>
        /// <returns>
        /// A converted Scale structure.
        /// </returns>
        public Scale ToPpb()
        {
            return this.ToUnitType(ScaleUnit.PartsPerBillion);
        }

        /// <summary>
        /// Provide a flag indicating if the scale is representing a valid value.
        /// </summary>
        public bool IsValid { get { return !double.IsNaN(this.Value); } }

        /// <summary>
        /// Provide a flag indicating whether or not this scale structure is currently
        /// representing parts-per factors.
        /// </summary>
        public bool IsPartsPer { get { return this.units == ScaleUnit.PartsPerMillion; } }

        /// <summary>
        /// Provides a converted grid scale coordinate contained in a C
        /// double structure having this scale value represented
        /// in Unity form. if the scale is currently in Unity form,
        /// the raw value will simply be returned.
        /// </summary>
        /// <returns>
        /// A converted C double structure.
        /// </returns>
        public double Unity { get { return (this.Units == ScaleUnit.Unity) ? this.value : this.ToUnity().Value; } }

        /// <summary>
        /// Provides a converted grid scale coordinate contained in a C
        /// double structure having this scale value represented
        /// in parts per million form. if the scale is currently in ppm form,
        /// the raw value will simply be returned.
        /// </summary>
        /// <returns>
        /// A converted C double structure.
        /// </returns>
        public double PPM { get { return (this.Units == ScaleUnit.PartsPerMillion) ? this.value : this.ToPpm().Value; } }

        /// <summary>
        /// Provides a converted grid scale coordinate contained in a C
        /// double structure having this scale value represented
        /// in parts per billion form. if the scale is currently in ppb form,
        /// the raw value will simply be returned.
        /// </summary>
        /// <returns>
        /// A converted C double structure.
        /// </returns>
        public double PPB { get { return (this.Units == ScaleUnit.PartsPerBillion) ? this.value : this.ToPpb().Value; } }

        /// <summary>
        /// Provides the object contained in a string formatted by the supplied
        /// format specifier string.
        /// </summary>
        /// <param name="format">
        /// A string containing the format specifier to be applied
        /// </param>
        /// <returns>String representation of this object.</returns>
        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Provides a constructed XElement for this instance.
        /// </summary>
        /// <param name="name">
        /// The name of the newly created XML element.
        /// </param>
        /// <returns>
        /// A newly created XML element.
        /// </returns>
        public XElement ToXElement(XName name)
        {
            // Value goes through XmlConvert in invariant, round-trippable form, with INF, -INF or
            // NaN for non-finite values. ScaleUnits is the enum name, as in Value="25"
            // ScaleUnits="PartsPerMillion". These are the attribute names the XElement
            // constructors read.
            return new XElement(name
              , new XAttribute("Value", this.value)
              , new XAttribute("ScaleUnits", this.units)
            );
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Provides a flag indicating whether the value passed in is equal to
        /// this object instance.
        /// </summary>
        /// <param name="obj">The object to test for equality.</param>
        /// <returns>A flag telling whether the two objects are equal.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Scale)
                return Equals((Scale)obj);

            // A non-Scale argument, including null, goes to ValueType.Equals, which returns false
            // for it.
            return base.Equals(obj);
        }

        /// <summary>
        /// Provides the hash code for the Scale structure.
        /// </summary>
        /// <returns>The hash code for this structure.</returns>
        public override int GetHashCode()
        {
            // Hashes the Unity form, so the hash does not depend on which unit the value is stored
            // in.
            return this.ToUnity().Value.GetHashCode();
        }

        /// <summary>
        /// Provides the object contained in a string in the general format of
        /// the type using the format CurrentCulture.
        /// </summary>
        /// <returns>String representation of this object.</returns>
        public override string ToString()
        {
            // The "g" layout under en-US prints 25 ppm as "25.000 ppm" and 0.9996 Unity as
            // "0.999600000 " with a trailing space.
            return ToString("g", CultureInfo.CurrentCulture);
        }
        #endregion

        #region Parsers

        /// <summary>
        /// Parses a numeric from a string value.
        /// </summary>
        /// <param name="value">String numeric value.</param>
        /// <returns>Parsed Scale instance.</returns>
        public static Scale Parse(string value)
        {
            return new Scale(value);
        }

        /// <summary>
        /// Parses a numeric from a string value.
        /// </summary>
        /// <param name="value">String numeric value.</param>
        /// <param name="culture">
        /// CultureInfo instance contains NumberFormat to use in parsing value.
        /// </param>
        /// <returns>Parsed Scale instance.</returns>
        public static Scale Parse(string value, CultureInfo culture)
        {
            return new Scale(value, culture);
        }

        /// <summary>
        /// Parsers a scale from a Unity scale value.
        /// </summary>
        /// <param name="value">Scale representation is unity scale units.</param>
        /// <returns>Parsed Scale instance.</returns>
        public static Scale FromUnity(double value)
        {
            return new Scale(value, ScaleUnit.Unity);
        }

        /// <summary>
        /// Parsers a scale from a scale represented in parts-per million (ppm).
        /// </summary>
        /// <param name="value">Scale representation is parts-per millions (ppm) scale units.</param>
        /// <returns>Parsed Scale instance.</returns>
        public static Scale FromPpm(double value)
        {
            return new Scale(value, ScaleUnit.PartsPerMillion);
        }

        /// <summary>
        /// Parsers a scale from a scale represented in parts-per billion (ppb).
        /// </summary>
        /// <param name="value">Scale representation is parts-per billion (ppb) scale units.</param>
        /// <returns>Parsed Scale instance.</returns>
        public static Scale FromPpb(double value)
        {
            return new Scale(value, ScaleUnit.PartsPerBillion);
        }

        /// <summary>
        /// Parsers a scale from a scale represented in Coefficient.
        /// </summary>
        /// <param name="value">Scale representation is Coefficient units.</param>
        /// <returns>Parsed Scale instance.</returns>
        public static Scale FromCoefficient(double value)
        {
            return new Scale(value, ScaleUnit.Coefficient);
        }

        /// <summary>
        /// Parses a scale unit from a string value.
        /// </summary>
        /// <param name="value">String scale unit value.</param>
        /// <returns>Parsed scale unit value.</returns>
        public static ScaleUnit ParseScaleUnit(string value)
        {
            return (ScaleUnit)System.Enum.Parse(typeof(ScaleUnit), value);
        }

        /// <summary>
        /// Creates a Scale instance from an EPSG UnitOfMeasurement code.
        /// </summary>
        /// <param name="value">Scale value to be parsed.</param>
        /// <param name="epsgUomCode">EPSG UnitOfMeasurement code to be parsed.</param>
        /// <returns></returns>
        public static Scale FromEpsgUom(double value, int epsgUomCode)
        {
            // 9202 and 1041 both map to ppm, and 1028 and 1030 both map to ppb. The value is taken
            // as already being in that unit, with no conversion.
            if (epsgUomCode == ScaleUnits.EpsgUomUnity)
                return Scale.FromUnity(value);
            if (epsgUomCode == ScaleUnits.EpsgUomPpm)
                return Scale.FromPpm(value);
            if (epsgUomCode == ScaleUnits.EpsgUomCoefficient)
                return Scale.FromCoefficient(value);
            if (epsgUomCode == ScaleUnits.EpsgUomPartsPerMillionPerYear)
                return Scale.FromPpm(value);
            if (epsgUomCode == ScaleUnits.EpsgUomPartsPerBillion)
                return Scale.FromPpb(value);
            if (epsgUomCode == ScaleUnits.EpsgUomPartsPerBillionPerYear)
                return Scale.FromPpb(value);

            // Unmapped codes throw NotImplementedException, not ArgumentException.
            throw new NotImplementedException(string.Format("Scale conversion from {0} is not currently supported", epsgUomCode));
        }

        /// <summary>
        /// Creates a Scale instance from a unit.
        /// </summary>
        /// <param name="value">Scale value to be parsed.</param>
        /// <param name="unit">Unit whose code is to be parsed.</param>
        /// <returns></returns>
        public static Scale FromUnit(double? value, Unit unit)
        {
            // A missing value gives Invalid (NaN), not Zero. The unit code is read as a ScaleUnit
            // and mapped to its EPSG code before FromEpsgUom, so a unit that maps to none of its
            // codes throws there.
            return value.HasValue
                       ? FromEpsgUom(value.Value, ScaleUnits.GetScaleEpsgCode((ScaleUnit)unit.Code))
                       : Scale.Invalid;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Addition operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Scale value of operation.</returns>
        public static Scale operator +(Scale left, Scale right)
        {
            return left.Add(right);
        }

        /// <summary>
        /// Subtraction operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Scale value of operation.</returns>
        public static Scale operator -(Scale left, Scale right)
        {
            return left.Subtract(right);
        }

        /// <summary>
        /// Multiplication operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Scale value of operation.</returns>
        public static Scale operator *(Scale left, Scale right)
        {
            return left.Multiply(right);
        }

        /// <summary>
        /// Multiplication operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Scale value of operation.</returns>
        public static Scale operator *(Scale left, double right)
        {
            return left.Multiply(right);
        }

        /// <summary>
        /// Division operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Scale value of operation.</returns>
        public static Scale operator /(Scale left, Scale right)
        {
            return left.Divide(right);
        }

        /// <summary>
        /// Less than operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Boolean value of the comparison.</returns>
        public static bool operator <(Scale left, Scale right)
        {
            return (left.CompareTo(right) < 0);
        }

        /// <summary>
        /// Less than or equal to operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Boolean value of the comparison.</returns>
        public static bool operator <=(Scale left, Scale right)
        {
            // The Equals term covers the equal case. For NaN both terms are false: CompareTo
            // reports equality, but Equals uses ==, so Invalid <= Invalid is false.
            return ((left.CompareTo(right) < 0) || left.Equals(right));
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Boolean value of the comparison.</returns>
        public static bool operator ==(Scale left, Scale right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if ((object)left == null || (object)right == null)
                return false;

            // Equality converts right into left's units before comparing, as Equals(Scale) does.
            return (left.Equals(right));
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Boolean value of the comparison.</returns>
        public static bool operator !=(Scale left, Scale right)
        {
            return (!(left == right));
        }

        /// <summary>
        /// Greater than or equal to operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Boolean value of the comparison.</returns>
        public static bool operator >=(Scale left, Scale right)
        {
            // Same NaN behavior as the <= operator.
            return ((left.CompareTo(right) > 0) || left.Equals(right));
        }

        /// <summary>
        /// Greater than operator.
        /// </summary>
        /// <param name="left">Left side of operation.</param>
        /// <param name="right">Right side of operation.</param>
        /// <returns>Boolean value of the comparison.</returns>
        public static bool operator >(Scale left, Scale right)
        {
            return (left.CompareTo(right) > 0);
        }
        #endregion

        #region Individual Operator Methods

        /// <summary>
        /// Undertakes the Scale Add operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Add this Scale To.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Add(Scale value)
        {
            // Right is converted to left's units and the result keeps left's units. a + b and b +
            // a can therefore hold the same quantity in different units.
            return new Scale(this.Value + value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Add operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Add this Scale To.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Add(double value)
        {
            // Adds a raw number in this scale's own units, with no conversion: FromPpm(10).Add(5)
            // is 15 ppm.
            return new Scale(this.Value + value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Subtract operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Subtract this Scale From.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Subtract(Scale value)
        {
            // As with Add, right is converted to left's units and the result keeps them.
            return new Scale(this.Value - value.ToUnitType(this.Units).Value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Subtract operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Subtract this Scale From.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Subtract(double value)
        {
            return new Scale(this.Value - value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Multiply operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Multiply this Scale with.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Multiply(Scale value)
        {
            // Right is converted to left's units first, so the numeric product depends on the left
            // operand's units, and the result carries them.
            return new Scale(this.Value * value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Multiply operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Multiply this Scale with.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Multiply(double value)
        {
            // Plain factor with no conversion: FromPpm(10).Multiply(2) is 20 ppm.
            return new Scale(this.Value * value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Divide operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Divide this Scale By.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Divide(Scale value)
        {
            // Division by a zero scale follows double rules and never throws. Nonzero over zero
            // gives an infinity and zero over zero gives NaN; check IsInfinity or IsInvalid.
            return new Scale(this.Value / value.ToUnitType(this.units).Value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale Divide operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to Divide this Scale By.
        /// </param>
        /// <returns>
        /// The Scale structure containing the result of this operation.
        /// </returns>
        public Scale Divide(double value)
        {
            // Same double rules as Divide(Scale) for a zero divisor.
            return new Scale(this.Value / value, this.Units);
        }

        /// <summary>
        /// Undertakes the Scale IsLessThan operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to check if this Scale is less than.
        /// </param>
        /// <returns>
        /// Whether this Scale is less than the supplied value
        /// </returns>
        public bool IsLessThan(Scale value)
        {
            return (CompareTo(value) < 0);
        }

        /// <summary>
        /// Undertakes the Scale IsLessThanOrEqualTo operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to check if this Scale is less than or equal to.
        /// </param>
        /// <returns>
        /// Whether this Scale is less than or equal to the supplied value
        /// </returns>
        public bool IsLessThanOrEqualTo(Scale value)
        {
            return ((CompareTo(value) < 0) || Equals(value));
        }

        /// <summary>
        /// Undertakes the Scale IsGreaterThan operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to check if this Scale is greater than.
        /// </param>
        /// <returns>
        /// Whether this Scale is greater than the supplied value
        /// </returns>
        public bool IsGreaterThan(Scale value)
        {
            return (CompareTo(value) > 0);
        }

        /// <summary>
        /// Undertakes the Scale IsGreaterThanOrEqualTo operation and returns the result.
        /// </summary>
        /// <param name="value">
        /// The value to check if this Scale is greater than or equal to.
        /// </param>
        /// <returns>
        /// Whether this Scale is greater than or equal to the supplied value
        /// </returns>
        public bool IsGreaterThanOrEqualTo(Scale value)
        {
            return ((CompareTo(value) > 0) || Equals(value));
        }

        #endregion

        #region Conversions.

        /// <summary>
        /// Provide an explicit conversion from a string to a Scale structure.
        /// </summary>
        /// <param name="value">The String to be converted to a Scale structure.</param>
        /// <returns>A Scale structure representation of the supplied String.</returns>
        public static explicit operator Scale(string value) { return new Scale(value, CultureInfo.CurrentCulture); }

        /// <summary>
        /// Provide an explicit conversion from a Scale structure to a String.
        /// </summary>
        /// <param name="value">The Scale structure to be converted to a String.</param>
        /// <returns>A String representation of the supplied Scale structure.</returns>
        public static explicit operator string(Scale value) { return value.ToString("g", CultureInfo.CurrentCulture); }

        #endregion

        #region IEquatable<Scale> Members
        /// <summary>
        /// Indicates whether the current object is equal to another object of
        /// the same type.
        /// </summary>
        /// <param name="other">
        /// An object to compare with this object.
        /// </param>
        /// <returns>
        /// <c>true</c> if the current object is equal to the other parameter;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(Scale other)
        {
            // Exact == after converting other into this scale's units. NaN never equals anything,
            // so Invalid.Equals(Invalid) is false. Equals(other, decimals) treats two NaNs as
            // equal.
            return this.value == other.ToUnitType(this.units).Value;
        }

        /// <summary>
        /// Indicates whether the current measurement, when rounded to the specified number of decimal places,
        /// is equal to another measurement of the same type, once the other measurement has also been rounded to the specified number of decimal places.
        /// </summary>
        /// <param name="other">
        /// An object to compare with this object.
        /// </param>
        /// <param name="decimals">
        /// The number of decimal places to round the current and other measurements to.
        /// </param>
        /// <returns>
        /// <c>true</c> if the current object is equal to the other parameter;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(Scale other, int decimals)
        {
            // This check is needed because rounding keeps NaN and NaN == NaN is false.
            if (this.IsInvalid && other.IsInvalid)
                return true;

            // Two infinite values count as equal here without rounding.
            if (this.IsInfinity && other.IsInfinity)
                return true;

            // Both sides are rounded in this scale's units, with halves going to even. decimals
            // must be 0 to 15.
            return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
        }
        #endregion

        #region IComparable<Scale> Members
        /// <summary>
        /// Compare two Scale structures together in ascending order.
        /// </summary>
        /// <param name="other">
        /// Scale structure the current instance is to be compared to.
        /// </param>
        /// <returns>
        /// -1 if the current instance is less than the other supplied
        /// instance, 0 if both instances are equal and 1 if the
        /// current instance is greater than the supplied instance.
        /// </returns>
        public int CompareTo(Scale other)
        {
            // double.CompareTo puts NaN below every number, negative infinity included, and
            // reports two NaNs as equal. Invalid therefore sorts first, and Invalid < x holds for
            // any valid x.
            return this.value.CompareTo(other.ToUnitType(this.units).Value);
        }
        #endregion

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string representation using the specified format.
        /// </summary>
        /// <param name="format">
        /// A scale string format specifier, includes V (for a number scaler holder),
        /// C (for the prefix of value) and U (for the unit of the measurement).
        /// </param>
        /// <param name="formatProvider">
        /// An optional provider for number formatting only.
        /// </param>
        /// <returns>A string containing a formatted measurement.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A provider that is not a CultureInfo throws InvalidCastException here, before the
            // try, so it is not wrapped. A null provider falls back to the current culture.
            var nf = (CultureInfo)formatProvider;
            if (nf == null) nf = CultureInfo.CurrentCulture;
            int ustart = 0;
            int uend = 0;

            // Every failure below, including a null format reaching ToUpper, leaves as
            // ArgumentException.
            try
            {
                // Format the Unit size portion of the string.
                format = format.ToUpper(CultureInfo.InvariantCulture);

                // Test the scale value to determine whether the unit requires PPM or
                // unity scale parameters.
                if (String.Compare(format, "G", true, nf) == 0)
                {
                    // IsPartsPer is true only for PartsPerMillion, so ppm gets 3 decimals while
                    // Unity, Coefficient and PartsPerBillion get 9. The ',' placeholder groups
                    // digits with the culture's group separator.
                    if (this.IsPartsPer)
                        format = "#,##0.000 U";
                    else
                        format = "#,##0.000000000 U";
                }

                // Set the decimal zero settings.
                format = format.Replace("V", "0");

                // V placeholders were turned into 0 digit placeholders just above, so "V.VV U"
                // becomes "0.00 U". A format made only of U's skips number formatting, so "U" on a
                // ppm value returns just "ppm".
                if (format.Replace("U", "").Length > 0)
                    format = Value.ToString(format, nf);

                // Convert the numeric part.
                ustart = format.IndexOf("U");
                // U is looked up in the already formatted text, because the numeric formatter
                // copies U through as a literal. Unit names are inserted only afterwards, so their
                // letters are never read as format characters.
                if (ustart > -1)
                {
                    uend = format.LastIndexOf("U");
                    // This is the span from the first to the last U: "U" gives 1 and "UU" gives 2.
                    // Any other span, such as "U V U" with 5, leaves the U's unexpanded.
                    int ulen = format.Substring(ustart, (uend - ustart + 1)).Length;
                    switch (ulen)
                    {
                        case 1:
                            switch (Units)
                            {
                                // Unity and Coefficient print no unit text, and the string
                                // constructor reads a bare number as Coefficient. A formatted
                                // Unity value therefore parses back as Coefficient.
                                case ScaleUnit.Unity:
                                case ScaleUnit.Coefficient:
                                    format = format.Replace("U", "");
                                    break;
                                case ScaleUnit.PartsPerMillion:
                                    format = format.Replace("U", "ppm");
                                    break;
                                case ScaleUnit.PartsPerBillion:
                                    format = format.Replace("U", "ppb");
                                    break;
                            }
                            break;
                        case 2:
                            switch (Units)
                            {
                                case ScaleUnit.Unity:
                                    format = format.Replace("UU", "");
                                    break;
                                case ScaleUnit.PartsPerMillion:
                                    // This long form is the one the string constructor folds back
                                    // to PPM.
                                    format = format.Replace("UU", "parts per million");
                                    break;
                                case ScaleUnit.Coefficient:
                                    format = format.Replace("UU", "");
                                    break;
                            }
                            break;
                    }
                }

                // Return the formatted string.
                return format;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Invalid format", "value", e);
            }
        }
    }
}
