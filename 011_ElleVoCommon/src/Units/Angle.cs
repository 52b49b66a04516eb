using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// An Angle type based on decimal degrees
    /// </summary>
    /// <remarks>
    /// https://technet.microsoft.com/en-us/library/97d26kx6(v=vs.100).aspx
    /// Standard Format String provides dd°mm'ss.ss"
    /// Variant Formats:
    /// d° = "####0.#°"
    /// dd° = "###00.#°"
    /// d.d° = #0.#°"
    /// d.dd° = #0.##°"
    /// dd°mm' = "d° mm'"
    /// </remarks>
    [DataContract]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct Angle : IFormattable, IComparable, IComparable<Angle>, IEquatable<Angle>, IUnit<Angle>
    {
        #region Static Fields

        /// <summary>
        /// Derived parts are rounded to MaximumPrecisionDigits - 2 = 10 decimal places to drop
        /// binary noise such as 55.700000000017".
        /// </summary>
        static readonly int MaximumPrecisionDigits = 12;
        /// <summary>
        /// This is used only by NormalizePositive, to snap values just under 360 to 0.
        /// </summary>
        const double Epsilon = 1E-10;
        /// <summary>
        /// Format strings use d, m and s tokens, so "d.dd°" prints 12.5° as "12.50°".
        /// </summary>
        public static string DefaultDisplayFormat = @"d.dd°";
        public static string DefaultNonDegreeDisplayFormat = @"d.ddddddddu";
        public static string DefaultDisplayValueFormat = @"d.ddd";

        static AngleUnit displayUoM;
        static string displayFormat = "#,##0.000000 u";

        /// <summary>
        /// Empty is 0 in degrees, while Zero is 0 in radians; the two compare equal.
        /// </summary>
        public static readonly Angle Empty = new Angle(0D);

        public static readonly Angle Infinity = new Angle(double.PositiveInfinity);

        public static readonly Angle NegativeInfinity = new Angle(double.NegativeInfinity);

        /// <summary>
        /// NaN marks an invalid angle; see IsInvalid.
        /// </summary>
        public static readonly double InvalidValue = double.NaN;

        #endregion Static Fields

        #region Fields

        /// <summary>
        /// value is expressed in units, and every degree-based member converts through ToDegrees.
        /// The two fields must always change together.
        /// </summary>
        AngleUnit units;
        double value;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new angle from the value in degress
        /// </summary>
        /// <param name="decimalDegrees"></param>
        /// <param name="unit"></param>
        public Angle(double decimalDegrees, AngleUnit unit = AngleUnit.DEG)
        {
            // Despite the parameter name, the value is in unit, which need not be degrees.
            this.value = decimalDegrees;
            this.units = unit;
        }

        /// <summary>
        /// Creates a new angle from the value in degress
        /// </summary>
        /// <param name="decimalDegrees"></param>
        /// <param name="unit"></param>
        public Angle(double? decimalDegrees, AngleUnit unit = AngleUnit.DEG)
        {
            this.units = unit;
            // A null value gives an invalid (NaN) angle.
            this.value = decimalDegrees != null ? decimalDegrees.Value : InvalidValue;
        }

        /// <summary>
        /// Copy constructor for the Angle Structure
        /// </summary>
        /// <param name="angle"></param>
        public Angle(Angle angle)
        {
            this.value = angle.Value;
            this.units = angle.units;
        }

        /// <summary>
        /// Creates an Angle Structure out of a Degree value, with a minutes and seconds value of zero
        /// </summary>
        /// <param name="degrees"></param>
        public Angle(int degrees)
        {
            this.units = AngleUnit.DEG;
            this.value = Angle.ToDecimalDegrees(degrees);
        }

        /// <summary>
        /// Creates an Angle Structure out of a Degree and decimal Minutes value with zero seconds
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="decimalMinutes"></param>
        public Angle(int degrees, double decimalMinutes)
        {
            this.units = AngleUnit.DEG;
            this.value = Angle.ToDecimalDegrees(degrees, decimalMinutes);
        }

        /// <summary>
        /// Creates an Angle Structure out of a Degree and decimal Minutes value with zero seconds
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        public Angle(int degrees, int minutes, double seconds)
        {
            this.units = AngleUnit.DEG;
            this.value = Angle.ToDecimalDegrees(degrees, minutes, seconds);
        }

        /// <summary>
        /// Creates an angle from the Vectror and Speed providing the angle
        /// </summary>
        /// <param name="velocityEast"></param>
        /// <param name="velocityNorth"></param>
        /// <returns></returns>
        public Angle(Speed velocityEast, Speed velocityNorth)
        {
            try
            {
                // An invalid speed on either axis makes the angle invalid.
                if (velocityEast.IsValid && velocityNorth.IsValid)
                {
                    // AngleBetween from north is positive counter-clockwise, in the range (-180,
                    // 180]. Negating it makes the angle clockwise, and +360 % 360 maps it into [0,
                    // 360). An east velocity gives 90° and a west velocity gives -90 + 360 = 270°.
                    this.value = (-Vector.AngleBetween(new Vector(0, 1), new Vector(velocityEast.MetresPerSecond, velocityNorth.MetresPerSecond)) + 360.0) % 360.0;
                }
                else
                {
                    this.value = InvalidValue;
                }
            }
            catch
            {
                // Any failure gives NaN instead of throwing.
                this.value = InvalidValue;
            }
            this.units = AngleUnit.DEG;
        }

        /// <summary>
        /// Creates an angle structure from a string in the current culture
        /// </summary>
        /// <param name="value"></param>
        public Angle(string value)
            :this(value, CultureInfo.CurrentCulture, DefaultAngleUnit)
        {
        }

        /// <summary>
        /// Creates an angle structure from a string and specified culture info
        /// </summary>
        /// <param name="inStr"></param>
        /// <param name="culture"></param>
        /// <param name="defaultUnit"></param>
        public Angle(string inStr, CultureInfo culture, AngleUnit defaultUnit)
        {
            // Null or empty text gives 0° rather than an invalid angle.
            if (inStr == null || inStr.Length == 0)
            {
                this.value = 0.0;
                this.units = AngleUnit.DEG;
                return;
            }

            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            try
            {
                // The unit found in the text decides the branch. Degree text is split into degree,
                // minute and second fields; any other unit takes only the leading number.
                this.units = AngleUnits.ExtractAngleUnit(inStr, defaultUnit);

                if (this.units == AngleUnit.DEG)
                {
                    StringBuilder sb = new StringBuilder(inStr);
                    // Degree, minute and second marks become separators. For example, "12°30'15\""
                    // becomes "12 30 15" after trimming, which gives three fields.
                    sb.Replace("°", " ").Replace(@"'", " ").Replace(@"""", " ").Replace("  ", " ");
                    var value = sb.ToString().Trim();

                    var splitValue = value.Split(' ');
                    // The number of fields selects the layout. One field is a plain or packed
                    // number. Two fields are degrees and decimal minutes. Three or more are
                    // degrees, minutes and seconds.
                    switch (splitValue.Length)
                    {
                        case 0:
                            this.value = 0;
                            break;
                        // Both the NaN symbol and "N/A" give 0, not NaN. A seven-character field
                        // without a decimal separator is read as packed dddmmss: "1223015" is 122°
                        // 30' 15", or 122.5041667°. Eight characters with a leading '-' are read
                        // the same way with the sign, giving -122.5041667°. Anything else is
                        // parsed as decimal degrees.
                        case 1:
                            // Try general cases first
                            if (string.Compare(splitValue[0], culture.NumberFormat.PositiveInfinitySymbol, true, culture) == 0)
                                this.value = double.PositiveInfinity;
                            else if (string.Compare(splitValue[0], culture.NumberFormat.NegativeInfinitySymbol, true, culture) == 0)
                                this.value = double.NegativeInfinity;
                            else if (string.Compare(splitValue[0], culture.NumberFormat.NaNSymbol, true, culture) == 0)
                                this.value = 0.0;
                            // Checks for empty and "N/A", this should be moved to where this function is called and throw the indeterminate error
                            // Everyone can't decide on the value, but it doesn't hurt to accept it here.
                            else if (string.Compare(splitValue[0], "N/A") == 0)
                                this.value = 0.0;
                            // Degrees, Minutes, Seconds in 'ddmmss.ss' format
                            else if ((splitValue[0].Length == 7) && (splitValue[0].IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.CurrentCulture) == -1))
                                this.value = Angle.ToDecimalDegrees(
                                    Int32.Parse(splitValue[0].Substring(0, 3), culture),
                                    Int32.Parse(splitValue[0].Substring(3, 2), culture),
                                    Double.Parse(splitValue[0].Substring(5, 2), culture));
                            // Negative Degrees, Minutes, Seconds in 'dddmmss.ss' format
                            else if ((splitValue[0].Length == 8) && (splitValue[0][0] == '-') && (splitValue[0].IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.CurrentCulture) == -1))
                                this.value = Angle.ToDecimalDegrees(
                                    Int32.Parse(splitValue[0].Substring(0, 4), culture),
                                    Int32.Parse(splitValue[0].Substring(4, 2), culture),
                                    Double.Parse(splitValue[0].Substring(6, 2), culture));
                            else
                            // Decimal Degrees
                                this.value = Double.Parse(splitValue[0], culture);
                            break;
                        case 2:
                            // Degrees must be a whole number when minutes follow. "12 30.5" gives
                            // 12.5083333°, while "12.5 30" is rejected.
                            if (splitValue[0].IndexOf(culture.NumberFormat.NumberDecimalSeparator) != -1)
                                throw new ArgumentException("Invalid fractional value");

                            this.units = AngleUnit.DEG;
                            // The sign comes only from the degrees field, so "-12 30.5" gives
                            // -12.5083333°.
                            this.value = Angle.ToDecimalDegrees(
                                Int32.Parse(splitValue[0], culture),
                                (double)float.Parse(splitValue[1], culture));
                            break;
                        default:
                            // Only the first three fields are used and any further fields are
                            // ignored. For example, "-12 30 15" gives -12.5041667°.
                            if ((splitValue[0].IndexOf(culture.NumberFormat.NumberDecimalSeparator) != -1) ||
                                (splitValue[0].IndexOf(culture.NumberFormat.NumberDecimalSeparator) != -1))
                                throw new ArgumentException("Invalid fractional value");

                            this.units = AngleUnit.DEG;
                            this.value = Angle.ToDecimalDegrees(
                                Int32.Parse(splitValue[0], culture),
                                Int32.Parse(splitValue[1], culture),
                                Double.Parse(splitValue[2], culture));
                            break;
                    }
                }
                else
                {
                    if (String.IsNullOrWhiteSpace(inStr))
                    {
                        this.value = 0.0;
                        return;
                    }

                    if (culture == null)
                        culture = CultureInfo.CurrentCulture;

                    try
                    {
                        // Upper-casing lets a lowercase 'e' exponent match 'E' in the scan below.
                        // Group separators are removed, so in a culture that groups with ',' the
                        // text "1,000.5" reads as 1000.5.
                        inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");

                        //split by any character that is 'not' (negative and not) a number, and is not the decimal point,  postive sign or negative sign of any culture.
                        int valueEnd;

                        // This loop finds the end of the leading numeric text: digits, signs,
                        // separators, and 'E' after the first character. The first other character
                        // ends it, such as the space before a unit name, so "1.5E-3 RAD" yields
                        // "1.5E-3".
                        for (valueEnd = 0; valueEnd < inStr.Length; valueEnd++)
                        {
                            var c = inStr[valueEnd];
                            // Check for the ordinary values i.e. 0,1,2...9
                            if ((c >= '0' && c <= '9') || // Check for the ordinary values i.e. 0,1,2...9
                                 (valueEnd > 0 && c == 'E')) // Check for the scientific representation of these values
                                continue;
                            else if (c.ToString() == culture.NumberFormat.NegativeSign ||
                                c.ToString() == culture.NumberFormat.PositiveSign ||
                                c.ToString() == culture.NumberFormat.NumberGroupSeparator || // Ex. 1,000,230.50 , where ',' is a group separator
                                c.ToString() == culture.NumberFormat.NumberDecimalSeparator) // Ex. 1,000.50 and 1.000,50 , where ',' & '.' are decimal separator 
                                continue;
                            else
                                break;
                        }

                        // Convert extracted value if valueEnd is not zero.
                        if (valueEnd > 0)
                        {
                            // A prefix that does not parse, such as a lone sign, gives 0 instead
                            // of an error.
                            if (!Double.TryParse(
                                    inStr.Substring(0, valueEnd),
                                    NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
                                        NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                                    culture,
                                    out this.value))
                                this.value = 0.0;
                        }
                        else
                        {
                            // Text with no leading number also gives 0.
                            this.value = 0.0;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The outer catch wraps this again, so callers always see
                        // ArgumentException.
                        throw new ArgumentException("Invalid Angle format", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every parse failure surfaces as ArgumentException, with the cause kept as
                // InnerException.
                throw new ArgumentException("Invalid format", "value", ex);
            }
        }

        /// <summary>
        /// Creates a new angle from the given angle xml
        /// </summary>
        /// <param name="xElement"></param>
        public Angle(XElement xElement)
        {
            // The unit-aware layout needs both Value and UoM. Otherwise only the Degrees attribute
            // is read, and its explicit double cast throws if that attribute is absent.
            XAttribute xValue = xElement.Attribute("Value");
            XAttribute xUoM = xElement.Attribute("UoM");
            // New format
            if ((xValue != null) && (xUoM != null))
            {
                this.value = (double)xValue;
                this.units = xElement.GetAttributeValue<AngleUnit>("UoM");
            }
            else
            {
                // Original format
                this.value = (double)xElement.Attribute("Degrees");
                this.units = AngleUnit.DEG;
            }
        }

        /// <summary>
        /// Creates a new angle from the given angle xml with a default value
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="defaultValue"></param>
        public Angle(XElement xElement, double defaultValue)
        {
            if (xElement != null)
            {
                XAttribute xValue = xElement.Attribute("Value");
                XAttribute xUoM = xElement.Attribute("UoM");
                // New format
                if ((xValue != null) && (xUoM != null))
                {
                    this.value = (double)xValue;
                    this.units = xElement.GetAttributeValue<AngleUnit>("UoM");
                }
                else
                {
                    // Original format
                    this.value = (double?)xElement.Attribute("Degrees") ?? defaultValue;
                    this.units = AngleUnit.DEG;
                }
            }
            else
            {
                // With no element, defaultValue is taken in DefaultAngleUnit, which is degrees.
                this.value = defaultValue;
                this.units = DefaultAngleUnit;
            }
        }

        #endregion Constructors

        #region Xml Methods

        /// <summary>
        /// Creates a nullable angle from the given angle xml, null if the xml is missing or invalid
        /// </summary>
        /// <param name="element"></param>
        public static explicit operator Angle?(XElement element)
        {
            // A null element and any read failure both give null, so absent or unreadable XML is
            // kept apart from a zero angle.
            if (element == null)
                return null;

            try
            {
                return new Angle(element);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the angle to an xml element with the given name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement ToXElement(XName name)
        {
            // This writes the stored value in its own unit together with the unit. That is the
            // pair the XElement constructor reads first, so the unit survives a round trip.
            return new XElement(name,
                new XAttribute("Value", this.value),
                new XAttribute("UoM", this.Units));
        }

        #endregion Xml Methods

        #region Public Properties

        private string DebuggerDisplay
        {
            get
            {
                if (this.Units != AngleUnit.DEG)
                    return string.Format("{0:F6} {1} ({2:F6}°)", this.Value, AngleUnits.GetUnitOfMeasureSymbol(this.Units), this.DecimalDegrees);
                return string.Format("{0:F6}°", this.Value);
            }
        }

        [DataMember(Name = "Units")]
        public AngleUnit Units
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
        /// Gets or sets the angle in Decimal Degrees with a range from -180 to 180
        /// </summary>
        public double DecimalDegrees
        {
            get
            {
                // The value is converted, not normalized: 400° stays 400, and 3π rad reads as 540.
                return ToDegrees().Value;
            }
            private set
            {
                FromDegrees(value);
            }
        }

        /// <summary>
        /// Gets the Degrees portion of the angle
        /// </summary>
        public int Degrees
        {
            get
            {
                // This truncates toward zero, so -12.5° gives -12.
                return (int)Math.Truncate(DecimalDegrees);
            }
        }

        /// <summary>
        /// Gets the Minutes portion of the angle
        /// </summary>
        public int Minutes
        {
            get
            {
                // Minutes, Seconds and DecimalMinutes are always non-negative; only Degrees
                // carries the sign. Degrees is 0 between -1° and 1°, so -0.5° splits into 0° 30'
                // 0", and the sign must be read from DecimalDegrees.
                return (int)Math.Truncate(Math.Round(Math.Abs((DecimalDegrees - Degrees) * 60.0), Angle.MaximumPrecisionDigits - 2));
            }
        }

        /// <summary>
        /// Gets the Seconds portion of the angle
        /// </summary>
        public double Seconds
        {
            get
            {
                //Ex:The decimal degree value for 12d 24m 55.7s = 12.41547222.... (value has been rounded for explanation purpose), 
                //So a plain calculation would return 12d 24m 55.700000000017d
                //So to obtain the exact value, we need to round down to the specified decimal precision
                return Math.Round(((Math.Abs(DecimalDegrees - Degrees) * 60.0 - Minutes) * 60.0), Angle.MaximumPrecisionDigits - 2);

            }
        }

        /// <summary>
        /// Get just the decimal minutes portion of the angle
        /// </summary>
        public double DecimalMinutes
        {
            get
            {
                // 12.41547222° gives 0.41547222 × 60 = 24.9283332'. The result is rounded to 10
                // places to drop binary noise.
                return Math.Round(Math.Abs((this.DecimalDegrees - Math.Truncate(this.DecimalDegrees))) * 60.0, Angle.MaximumPrecisionDigits - 2);
            }
        }

        /// <summary>
        /// Gets the value of the Angle as total minutes
        /// </summary>
        public double TotalMinutes
        {
            get
            {
                return (this.DecimalDegrees * 60.0);
            }
        }

        /// <summary>
        /// Gets the value of the Angle as total milli arc seconds (as needed by IHO S-32 4.0 standard)
        /// </summary>
        public double TotalMilliArcSecond
        {
            get
            {
                return (this.DecimalDegrees * 60.0 * 60.0 * 1000.0);
            }
        }

        /// <summary>
        /// Gets the value of the Angle as total seconds
        /// </summary>
        public double TotalSeconds
        {
            get
            {
                return (this.TotalMinutes * 60.0);
            }
        }

        /// <summary>
        /// Indicates if the angle is empty
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // This is true only for an exact zero in the stored unit; NaN and infinities are
                // not empty.
                return (this.value == 0.0);
            }
        }

        /// <summary>
        /// Indicates if the angle is Infinity or NegativeInfinity
        /// </summary>
        public bool IsInfinity
        {
            get
            {
                return double.IsInfinity(this.value);
            }
        }

        /// <summary>
        /// Indicates if Angle is invalid
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return double.IsNaN(this.value);
            }
        }

        /// <summary>
        /// Indicates if the Angle is valid
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !this.IsInvalid;
            }
        }

        /// <summary>
        /// Gets the angle in Radians, assumed to be in the range 0 to 6.28318530718 (PI * 2)
        /// </summary>
        public double Radians
        {
            get
            {
                // The value is signed and not normalized: -90° gives -π/2.
                return (this.DecimalDegrees * Angle.RadiansPerDegree);
            }
        }

        /// <summary>
        /// Gets the angle in Gradians
        /// </summary>
        public double Gradians
        {
            get
            {
                // There are 400 grads in a turn, so 90° gives 100.
                return this.DecimalDegrees * Angle.GradsPerDegree;
            }
        }

        /// <summary>
        /// Units and Value are the serialized pair, and Value is in Units. DataContract
        /// serialization sets them through the private setters.
        /// </summary>
        [DataMember(Name = "Value")]
        public double Value
        {
            get
            {
                return this.value;
            }
            private set
            {
                this.value = value;
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Provides cast of the given angle to Degrees
        /// </summary>
        /// <returns></returns>
        public Angle ToDegrees()
        {
            return ToUnitType(AngleUnit.DEG);
        }

        /// <summary>
        /// Provides cast of the given angle to radians
        /// </summary>
        /// <returns></returns>
        public Angle ToRadians()
        {
            return ToUnitType(AngleUnit.RAD);
        }

        /// <summary>
        /// Provides cast of the given angle to Arc minutes
        /// </summary>
        /// <returns></returns>
        public Angle ToMinutes()
        {
            return ToUnitType(AngleUnit.MIN);
        }

        /// <summary>
        /// Provides cast of the given angle to Arc seconds
        /// </summary>
        /// <returns></returns>
        public Angle ToSeconds()
        {
            return ToUnitType(AngleUnit.SEC);
        }

        /// <summary>
        /// Provides for Angle conversion from the six angular measurements.
        /// http://www.sensorland.com/HowPage051.html
        /// </summary>
        /// <param name="unitType"></param>
        /// <returns></returns>
        public Angle ToUnitType(AngleUnit unitType)
        {
            return AngleUnits.ToUnitType(this, unitType);
        }

        /// <summary>
        /// Provides for Angle conversion to target Angle unit of measure type.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public Angle ToUnitType(Unit unit)
        {
            return AngleUnits.ToUnitType(this, unit);
        }

        /// <summary>
        /// Normalizes the angle to be: start inclusive and stop exclusive. 
        /// Angle range from 0 to 360°
        /// </summary>
        /// <value>
        /// The normalized angle.
        /// </value>
        public Angle NormalizePositive()
        {
            // C# % keeps the sign of the dividend, so -30° stays -30 here and is shifted to 330
            // below. 725° gives 5.
            double normalizedAngle = this.DecimalDegrees % 360;

            if (normalizedAngle < 0)
                normalizedAngle += 360;

            // Tiny negatives such as -1e-12° land within 1e-10 of 360 after the shift. They are
            // snapped to 0 so the range stays [0, 360).
            if (360 - normalizedAngle <= Angle.Epsilon)
                normalizedAngle = 0;

            // The result is returned in the caller's unit. NaN passes through unchanged.
            return new Angle(normalizedAngle, AngleUnit.DEG).ToUnitType(this.Units);
        }

        /// <summary>
        /// Normalizes the angle to be: start inclusive and stop exclusive. 
        /// Angle range from -180° to 180°
        /// </summary>
        public Angle Normalize()
        {
            // The result range is [-180, 180] with both ends kept. 190° gives -170, -190° gives
            // 170, 540° gives 180, and -180° stays -180. The result is in degrees whatever the
            // original unit.
            double newAngle = this.DecimalDegrees % 360;

            if (newAngle > 180)
                newAngle -= 360;
            else if (newAngle < -180)
                newAngle += 360;

            return Angle.FromDegrees(newAngle);
        }

        /// <summary>
        /// Gets the inverse of the current angle
        /// </summary>
        /// <returns></returns>
        public Angle Inverse()
        {
            if (this.IsInvalid)
                return Angle.Invalid;

            // The negation is done in degrees and converted back to the original unit.
            return new Angle(-this.DecimalDegrees, AngleUnit.DEG).ToUnitType(this.Units);
        }

        /// <summary>
        /// Reverses direction of the angle (+/- 180°)
        /// </summary>
        /// <returns></returns>
        public Angle Reverse()
        {
            if (this.IsInvalid)
                return Angle.Invalid;

            // 10° becomes 190 and then -170 after Normalize. The result is converted back to the
            // original unit.
            var result = new Angle(this.DecimalDegrees + 180.0, AngleUnit.DEG);
            result = result.Normalize();
            return result.ToUnitType(this.Units);
        }

        /// <summary>
        /// Provides the to string method using the string format and default culture info
        /// </summary>
        /// <param name="format"></param>
        public string ToString(string format)
        {
            return this.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Provides the cealing method
        /// </summary>
        /// <returns></returns>
        public Angle Ceiling()
        {
            // The result is always in whole degrees: 12.3° gives 13° and -12.3° gives -12°.
            return new Angle(Math.Ceiling(this.DecimalDegrees), AngleUnit.DEG);
        }

        /// <summary>
        /// Provides the floor method
        /// </summary>
        /// <returns></returns>
        public Angle Floor()
        {
            // The result is always in whole degrees: 12.7° gives 12° and -12.3° gives -13°.
            return new Angle(Math.Floor(this.DecimalDegrees), AngleUnit.DEG);
        }

        /// <summary>
        /// Gets the angle sign (-1, 0, 1)
        /// </summary>
        /// <returns></returns>
        public int Sign()
        {
            // This uses decimal degrees, so -0.5° has sign -1.
            return this.DecimalDegrees < 0 ? -1 : (this.DecimalDegrees > 0 ? 1 : 0);
        }

        public override bool Equals(object obj)
        {
            return obj is Angle && this.Equals((Angle)obj);
        }

        public override int GetHashCode()
        {
            return this.DecimalDegrees.GetHashCode();
        }

        /// <summary>
        /// Provides the default string representation of the angle
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (this.Units == AngleUnit.DEG)
                return this.ToString(DefaultDisplayFormat, CultureInfo.CurrentCulture);
            return this.ToString(DefaultNonDegreeDisplayFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Provides the angle in degrees using the default display format
        /// </summary>
        /// <returns></returns>
        public string ToDisplayAngleString()
        {
            return this.ToDegrees().ToString(DefaultDisplayFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Provides the angle value in the display unit of measure without the degree symbol
        /// </summary>
        /// <returns></returns>
        public string ToDisplayAngleValueString()
        {
            var angle = this.ToDegrees();
            angle = angle.ToUnitType(DisplayUoM);
            // A non-degree display unit goes through ToNonDegreeString, which reads "d.dd°" as
            // "0.00°". So 1.5708 rad prints "1.57°", and trimming the ° leaves "1.57".
            return angle.ToString(DefaultDisplayFormat, CultureInfo.CurrentCulture).TrimEnd('°');
        }

        /// <summary>
        /// Provides the angle value in the display unit of measure for csv output
        /// </summary>
        /// <returns></returns>
        public string ToDisplayAngleValueCsvString()
        {
            var angle = this.ToDegrees();
            angle = angle.ToUnitType(DisplayUoM);
            // Invariant culture keeps '.' as the decimal separator, so removing commas strips only
            // group separators that would split a CSV field.
            return angle.ToString(DefaultDisplayFormat, CultureInfo.InvariantCulture).TrimEnd('°').Replace(",", "");
        }

        #endregion Public Methods

        #region Static Properties

        /// <summary>
        /// Gets the default Angle Unit of Measure to be used.  For the Angle structure this value is decimal degress
        /// </summary>
        public static AngleUnit DefaultAngleUnit
        {
            get
            {
                return AngleUnit.DEG;
            }
        }

        public static AngleUnit DisplayUoM
        {
            get
            {
                return displayUoM;
            }
            set
            {
                displayUoM = value;
                // DisplayUoM must match a Code in AngleUnits.Units; otherwise First throws
                // InvalidOperationException.
                DisplayUnit = AngleUnits.Units.First(s => s.Code == (int)displayUoM);
            }
        }

        public static Unit DisplayUnit { get; set; }

        public static string DisplayUnitName
        {
            get
            {
                return AngleUnits.GetUnitOfMeasureName(Angle.DisplayUoM);
            }
        }

        public static string DisplayFormat
        {
            get
            {
                return displayFormat;
            }
            set
            {
                displayFormat = value;
            }
        }

        public static string DisplayValueFormat
        {
            get
            {
                return Angle.DisplayFormat.RemoveCharacters(",u".ToCharArray());
            }
        }

        /// <summary>
        /// Gets the Base AngleUnit of Measure for this measurement type.
        /// </summary>
        public static AngleUnit BaseUnit { get; }

        public static AngleUnit[] AllUnits { get; }

        /// <summary>
        /// Returns an angle of NaN
        /// </summary>
        public static Angle Invalid { get; }

        /// <summary>
        /// Returns an angle of zero
        /// </summary>
        public static Angle Zero { get; }
        #endregion Static Properties

        #region Static Constructor

        static Angle()
        {
            // BaseUnit is radians, so Zero and Invalid are stored in radians. Empty, Infinity and
            // NegativeInfinity are in degrees and are set by the field initializers, which run
            // before this body.
            Angle.BaseUnit = AngleUnit.RAD;
            AllUnits = Enum.GetValues(typeof(AngleUnit)).Cast<AngleUnit>().Distinct().ToArray();
            Angle.Zero = new Angle(0.0, Angle.BaseUnit);
            Angle.Invalid = new Angle(double.NaN, Angle.BaseUnit);
            // This is set last through the property so that DisplayUnit is filled as well.
            Angle.DisplayUoM = DefaultAngleUnit;
        }

        #endregion Static Constructor

        #region Static Methods

        #region Conversion Factors
        //From:http://www.convertunits.com/info/angle/
        //   1 degree = 1.0 x 60 minutes
        //   1 degree = 1.0 x 3600 seconds
        //   1 degree = 0.9 grad
        //   1 grad = 54 minutes of arc
        //   1 grad = 3240 seconds of arc
        //   1 radian = 57.295779529431 degrees
        //   1 radian = 3437.7467707658 minutes of arc
        //   1 radian = 206264.80624595 seconds of arc
        //   1 radian = 63.661971830986 grad

        public const double RadiansPerDegree = Math.PI / 180.0;
        public const double DegreesPerRadian = 180.0 / Math.PI;
        public const double DegreesPerArcMinute = 1.0 / 60.0;
        public const double DegreesPerArcSecond = 1.0 / (60.0 * 60.0);
        public const double ArcSecondsPerDegree = (60.0 * 60.0);
        public const double DegreesPerGrad = 0.9;
        /// <summary>
        /// This is 1 / 0.9, so 90° is 100 grads.
        /// </summary>
        public const double GradsPerDegree = 1.0 / DegreesPerGrad;
        #endregion Conversion Factors

        #region Casting Methods

        /// <summary>
        /// From a value in the given unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Angle FromUnit(double value, Unit unit)
        {
            // Unit.Code is cast straight to AngleUnit, so Unit codes must match AngleUnit values.
            return new Angle(value, (AngleUnit)unit.Code);
        }

        /// <summary>
        /// From a nullable value in the given unit, invalid if no value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Angle FromUnit(double? value, Unit unit)
        {
            if (value.HasValue)
                return Angle.FromUnit(value.Value, unit);
            return Angle.Invalid;
        }

        /// <summary>
        /// From a value in the given angle unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Angle FromUnit(double value, AngleUnit unit)
        {
            return new Angle(value, unit);
        }

        /// <summary>
        /// From a nullable value in the given angle unit, invalid if no value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Angle FromUnit(double? value, AngleUnit unit)
        {
            if (value.HasValue)
                return Angle.FromUnit(value.Value, unit);
            return Angle.Invalid;
        }

        /// <summary>
        /// From Radians
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        public static Angle FromRadians(double radians)
        {
            return new Angle(radians, AngleUnit.RAD);
        }   //End FromRadians()

        /// <summary>
        /// To Radians
        /// </summary>
        /// <returns></returns>
        public static double ToRadians(Angle value)
        {
            return (value.DecimalDegrees * Angle.RadiansPerDegree);
        } //End ToRadians()

        /// <summary>
        /// From Degree to Radian
        /// </summary>
        /// <returns></returns>
        public static double DegreeToRadian(double angle)
        {
            return (angle * Angle.RadiansPerDegree);
        }

        /// <summary>
        /// From Radian to Degree
        /// </summary>
        /// <returns></returns>
        public static double RadianToDegree(double angle)
        {
            return (angle * Angle.DegreesPerRadian);
        }

        /// <summary>
        /// From Degrees
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static public Angle FromDegrees(double value)
        {
            return new Angle(value, AngleUnit.DEG);
        }

        /// <summary>
        /// From Degrees
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static public Angle FromDegrees(double? value)
        {
            if (value == null)
                return Angle.Invalid;
            return new Angle(value, AngleUnit.DEG);
        }

        /// <summary>
        /// From Arc Minutes (aka minutes of arc)
        /// </summary>
        /// <returns></returns>
        public static Angle FromArcMinutes(double value)
        {
            return new Angle(value, AngleUnit.MIN);
        }

        /// <summary>
        /// From Arc Seconds
        /// </summary>
        /// <returns></returns>
        public static Angle FromArcSecond(double value)
        {
            return new Angle(value, AngleUnit.SEC);
        }

        /// <summary>
        /// From degrees, minutes, seconds
        /// </summary>
        /// <param name="isPositive"></param>
        /// <param name="degrees"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static Angle FromDMS(bool isPositive, int degrees, int minutes, double seconds)
        {
            // All parts are taken as magnitudes and the sign comes only from isPositive, so
            // (false, 0, 30, 0) gives -0.5°.
            Angle value = Angle.FromDegrees( Math.Abs(degrees) + Math.Abs(minutes) / 60.0 + Math.Abs(seconds) / (Angle.ArcSecondsPerDegree));
            if (!isPositive)
                return value.Inverse();
            return value;
        }

        /// <summary>
        /// From degrees, decimal minutes
        /// </summary>
        /// <param name="isPositive"></param>
        /// <param name="degrees"></param>
        /// <param name="minutes"></param>
        /// <returns></returns>
        public static Angle FromDM(bool isPositive, int degrees, double minutes)
        {
            Angle value = Angle.FromDegrees(Math.Abs(degrees) + Math.Abs(minutes) / 60.0);
            if (!isPositive)
                return value.Inverse();
            return value;
        }

        /// <summary>
        /// Gets an Angle from a GRAD value
        /// </summary>
        /// <param name="value">a GRAD type Angle (Gradian)</param>
        public static Angle FromGrad(double value)
        {
            return new Angle(value, AngleUnit.GRAD);
        }

        /// <summary>
        /// From Milli Arc Seconds
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Angle FromMilliarcSecond(double value)
        {
            return new Angle(value, AngleUnit.MSEC);
        }

        /// <summary>
        /// Gets an Angle from a MicroRadian value
        /// </summary>
        /// <param name="value">a MicroRadian type Angle (Microradian)</param>
        public static Angle FromMicroRadian(double value)
        {
            return new Angle(value, AngleUnit.URAD);
        }

        /// <summary>
        /// Gets an Angle from a CentesimalMinute value
        /// </summary>
        /// <param name="value">A CentesimalMinute type Angle (Centesimal Minute)</param>
        public static Angle FromCentesimalMinute(double value)
        {
            return new Angle(value, AngleUnit.C);
        }

        /// <summary>
        /// Obtains an Angle from a CentesimalSecond value
        /// </summary>
        /// <param name="value">A CentesimalSecond type Angle (Centesimal Second)</param>
        public static Angle FromCentesimalSecond(double value)
        {
            return new Angle(value, AngleUnit.CC);
        }

        /// <summary>
        /// Obtains an Angle from a MIL 6400 value
        /// </summary>
        /// <param name="value">A MIL type Angle (MIL 6400)</param>
        public static Angle FromMil6400(double value)
        {
            return new Angle(value, AngleUnit.MIL);
        }

        /// <summary>
        /// Creates an angle from a UoM 9107 value
        /// SexagesimalDMS -> Sexagesimal degree - minute - second. (Represented using unit of measure 9107.)
        /// In format DDD°MM’SSS.SSS” SSS.SSS is three place precision, e.g. 122°10’30.5”
        /// </summary>
        /// <param name="value">A SexagesimalDMS (9107) type Angle (Sexagesimal degree - minute - second)</param>
        public static Angle FromSexagesimalDMS(double dms)
        {
            // The sign is removed first and applied to the total, so -122.10305 gives
            // -122.1751389°.
            bool isNegative = ((dms < 0.0) ? true : false);

            dms = Math.Abs(dms); // work with positive degrees

            double dmsTruncated = Math.Truncate(dms);
            var degrees = (int)dmsTruncated;
            // The value packs DDD.MMSSsss. For 122.10305, degrees are 122, minutes are
            // trunc(12210.305) - 12200 = 10, and seconds are 1221030.5 - 1220000 - 1000 = 30.5,
            // giving 122.1751389°.
            var minutes = (int)Math.Truncate(dms * 100.0) - (degrees * 100);
            // Rounding to 10 places removes binary noise such as 30.4999999999.
            var seconds = Math.Round(dms * 10000.0 - (degrees * 10000) - (minutes * 100), MaximumPrecisionDigits - 2);

            // Truncating dms × 100 can land one minute low when dms × 10000 is slightly high,
            // leaving seconds at 100. This moves that 100 back into minutes.
            if (seconds >= 100)
            {
                minutes++;
                seconds -= 100;
            }

            double value = degrees + (minutes / 60.0) + (seconds / Angle.ArcSecondsPerDegree);

            if (isNegative)
                value *= -1;

            return new Angle(value, AngleUnit.DEG);
        }

        /// <summary>
        /// Sexagesimal degree - minute. Represented using unit of measure 9110.
        /// Format DDD°MM.MMM’, MM.MMM is three place precision (decimal minutes), e.g. 170°30.500’.
        /// </summary>
        /// <param name="dm"></param>
        /// <returns></returns>
        public static Angle FromSexagesimalDM(double dm)
        {
            bool isNegative = ((dm < 0.0) ? true : false);

            dm = Math.Abs(dm); // work with positive degrees

            double dmTruncated = Math.Truncate(dm);
            var degrees = (int)dmTruncated;
            // The value packs DDD.MMmmm: 170.305 gives 30.5 minutes, which is 170.5083333°.
            var decimalMinutes = Math.Round((dm - degrees) * 100.0, MaximumPrecisionDigits - 2);

            // Only rounding a fraction just under 1 can reach 100 minutes, and that carries into
            // degrees.
            if (decimalMinutes >= 100)
            {
                degrees++;
                decimalMinutes -= 100;
            }

            double value = degrees + (decimalMinutes / 60.0);

            if (isNegative)
                value *= -1;

            return new Angle(value, AngleUnit.DEG);
        }

   

        /// <summary>
        /// Creates an angle from a UoM 9106 value
        /// SexagesimalDMSs -> Sexagesimal degree - minute - second. Represented using unit of measure 9106.
        ///                    In format DDD°MM’SSS.SSS”, SSS.SSS is three place precision; point is followed by 2 digits indicating seconds,
        ///                    and by 2 or more digits describing decimal seconds, e.g. 122°10’30.2564”
        /// </summary>
        /// <param name="value">A SexagesimalDMSs (9106) type Angle (Sexagesimal degree - minute - second)</param>
        public static Angle FromSexagesimalDMSs(double dms)
        {
            // Four seconds decimals are packed as an integer scaled by 10000. For example,
            // 1221030.2564 becomes 122.10302564, which is 122° 10' 30.2564".
            return Angle.FromSexagesimalDMS(dms / 10000.0);
        }

        /// <summary>
        /// Gets an Angle equivalent to that provided in the string representation
        /// </summary>
        /// <param name="value">Angle representation in string form</param>
        public static Angle Parse(string value)
        {
            return new Angle(value, CultureInfo.CurrentCulture, DefaultAngleUnit);
        }

        /// <summary>
        /// Gets an Angle equivalent to that provided in the string representation
        /// </summary>
        /// <param name="value">Angle representation in string form</param>
        public static Angle Parse(string value, CultureInfo culture)
        {
            // This uses DisplayUoM as the default unit, where Parse(string) uses degrees.
            return new Angle(value, culture, Angle.DisplayUoM);
        }

        /// <summary>
        /// Gets an Angle equivalent to that provided in the string representation
        /// </summary>
        /// <param name="value">Angle representation in string form</param>
        public static Angle Parse(string value, CultureInfo culture, Unit unit)
        {
            return new Angle(value, culture, (AngleUnit)unit.Code);
        }

        /// <summary>
        /// Gets the tilt an object experiences given a pitch on one side and a roll on the other
        /// </summary>
        /// <param name="pitch"></param>
        /// <param name="roll"></param>
        /// <returns></returns>
        public static Angle Tilt(Angle pitch, Angle roll)
        {
            // The sign of tanPitch disappears when squared. Pitch 3° and roll 4° give
            // atan(sqrt(0.05241² + 0.06993²)) ≈ 4.99°. The result is non-negative and held in
            // radians.
            double tanPitch = -Math.Tan(pitch.Radians);
            return Angle.FromRadians(Math.Atan(Math.Sqrt(Math.Pow(Math.Tan(roll.Radians), 2) + Math.Pow(tanPitch, 2))));
        }
        #endregion Casting Methods

        #region Conversion
        /// <summary>
        /// Sexagesimal degree - minute - second conversion to decimal degrees
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static double ToDecimalDegrees(int degrees, int minutes, double seconds)
        {
            // The sign comes only from degrees, and minutes and seconds must be non-negative:
            // (-12, 30, 0) gives -12.5. A negative angle under 1° cannot be written this way
            // because -0 is 0; use FromDMS with isPositive false instead.
            if (degrees >= 0)
                return degrees + (minutes / 60.0) + (seconds / (Angle.ArcSecondsPerDegree));
            else
                return -(-degrees + (minutes / 60.0) + (seconds / (Angle.ArcSecondsPerDegree)));
        }

        /// <summary>
        /// Sexagesimal Degrees and Decimal Minutes conversion to decimal degrees
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="decimalMinutes"></param>
        /// <returns></returns>
        public static double ToDecimalDegrees(int degrees, double decimalMinutes)
        {
            // The sign comes only from degrees, as in the overload with seconds.
            if (degrees >= 0)
                return degrees + (decimalMinutes / 60.0);
            else
                return -(-degrees + (decimalMinutes / 60.0));
        }

        /// <summary>
        /// Sexagesimal Degrees Conversion to decimal degrees
        /// </summary>
        /// <param name="degrees"></param>
        /// <returns></returns>
        public static double ToDecimalDegrees(int degrees)
        {
            return Convert.ToDouble(degrees);
        }

        public static void DecimalDegreesToDD(double decimalDegrees, int precision, out int degreesSign, out double degrees)
        {
            degreesSign = 0;

            degreesSign = (decimalDegrees < 0.0) ? -1 : 1;

            degrees = 0.0;
            degrees = Math.Abs(decimalDegrees);
            degrees = Math.Round(degrees, precision, MidpointRounding.AwayFromZero);

            // Only the magnitude wraps at 360. 359.996 at two places rounds to 360.00 and becomes
            // 0.00; the sign is still returned separately.
            if (degrees >= 360.0)
            {
                degrees = degrees - 360.0;
            }
        }

        public static void DecimalDegreesToDDMM(double decimalDegrees, int precision, out int degreesSign, out int degrees, out double minutes)
        {
            degreesSign = 0;

            degreesSign = (decimalDegrees < 0.0) ? -1 : 1;

            var bDegrees = Math.Abs(decimalDegrees);

            degrees = 0;
            degrees = (int)Math.Floor(bDegrees);

            minutes = 0.0;
            minutes = Math.Round((bDegrees - degrees) * 60.0, precision, MidpointRounding.AwayFromZero);

            // Rounding can push minutes to 60, which carries into degrees. 12.99999° at two places
            // gives 59.9994' → 60.00', printed as 13° 00.00'.
            if (minutes >= 60.0)
            {
                minutes = 0.0;
                degrees = degrees + 1;

                if (degrees >= 360)
                {
                    degrees = degrees - 360;
                }
            }
        }

        public static void DecimalDegreesToDDMMSS(double decimalDegrees, int precision, out int degreesSign, out int degrees, out int minutes, out double seconds)
        {
            degreesSign = 0;

            degreesSign = (decimalDegrees < 0.0) ? -1 : 1;

            var bDegrees = Math.Abs(decimalDegrees);

            degrees = 0;
            degrees = (int)Math.Floor(bDegrees);

            var cMinutes = (bDegrees - degrees) * 60.0;

            minutes = 0;
            minutes = (int)Math.Floor(cMinutes);

            seconds = 0.0;
            // For 12.41547222° this gives 12°, 24.9283332' → 24', and 0.9283332 × 60 = 55.699992"
            // → 55.70" at two places.
            seconds = (cMinutes - minutes) * 60.0;
            seconds = Math.Round(seconds, precision, MidpointRounding.AwayFromZero);

            // Rounding can push seconds to 60, which carries into minutes and then degrees.
            // 10.9999999° at one place gives 59.99964" → 60.0", printed as 11° 00' 00.0".
            if (seconds >= 60.0)
            {
                seconds = 0.0;
                minutes = minutes + 1;

                if (minutes >= 60)
                {
                    minutes = 0;
                    degrees = degrees + 1;

                    if (degrees >= 360)
                    {
                        degrees = degrees - 360;
                    }
                }
            }
        }

        #endregion Conversion

        #region Format

        /// <summary>
        /// Returns the formatting string to use for the angle
        /// </summary>
        /// <param name="format"></param>
        /// <param name="formatProvider"></param>
        /// <param name="decimalDegrees"></param>
        /// <param name="useIndicator"></param>
        /// <returns></returns>
        public static string FormatAngleString(string format,
                                                IFormatProvider formatProvider,
                                                double decimalDegrees,
                                                bool useIndicator)
        {

            // This is a direct cast, so a provider that is not a CultureInfo throws
            // InvalidCastException here, before the try block. A null provider falls back to the
            // current culture.
            CultureInfo cultureInfo = (CultureInfo)formatProvider;

            if (cultureInfo == null)
                cultureInfo = CultureInfo.CurrentCulture;

            if (format == null || format.Length == 0)
                format = @"G";  // default

            int formatStringIndexL = 0;
            int formatStringIndexR = 0;

            //Convert the angle to the proper format
            string numericFormatStringRaw = null;
            string numericFormatString = null;

            try
            {
                //Handle angle symbols first
                if (double.IsPositiveInfinity(decimalDegrees))
                {
                    return cultureInfo.NumberFormat.PositiveInfinitySymbol;
                }
                if (double.IsNegativeInfinity(decimalDegrees))
                {
                    return cultureInfo.NumberFormat.NegativeInfinitySymbol;
                }
                if (double.IsNaN(decimalDegrees))
                {
                    // NaN prints as "N/A". The string constructor reads "N/A" back as 0, not as
                    // NaN.
                    return "N/A";
                }

                //Standard format for degrees 
                format = format.ToLower(cultureInfo);
                if (string.Compare(format, "g", true, cultureInfo) == 0)
                    format = Angle.DefaultDisplayFormat;

                //Replace the 'd' with an 'h' to allow more clean processing of digits
                // ex: format = "dd°mm.mm'";
                format = format.Replace("d", "h").ToUpper(cultureInfo);

                //Make sure there's only a single decimal point in the format
                if (format.IndexOf(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, StringComparison.InvariantCulture) !=
                    format.LastIndexOf(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, StringComparison.InvariantCulture))
                {
                    // This exception is caught below and rethrown as the general "Invalid string
                    // format" error.
                    throw new ArgumentException("Invalid decimal format specifier");
                }

                // Search for the S token, and set positions within the format string, if it exists
                formatStringIndexL = format.IndexOf("S", System.StringComparison.InvariantCulture);
                if (formatStringIndexL > -1)
                {
                    formatStringIndexR = format.LastIndexOf("S", System.StringComparison.InvariantCulture); ;
                    // Everything from the first S to the last S is treated as the seconds field.
                    // "SS.SS" becomes the numeric format "00.00".
                    numericFormatStringRaw = format.Substring(formatStringIndexL, formatStringIndexR - formatStringIndexL + 1);
                    numericFormatString = numericFormatStringRaw.Replace("S", "0");

                    int decimalSecondsPlaces = 0;
                    int decimalSeparatorIndex = numericFormatString.IndexOf(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, StringComparison.InvariantCulture);
                    if (decimalSeparatorIndex > -1)
                    {
                        // This counts the digits after the point. In "SS.SS" the last S is 4
                        // places after the first and the point sits at offset 2, so 4 - 2 = 2
                        // second places.
                        decimalSecondsPlaces = formatStringIndexR - formatStringIndexL - decimalSeparatorIndex;
                    }

                    // Search for the M and H tokens, and convert degree to DDMMSS.SSS
                    formatStringIndexL = format.IndexOf("M", System.StringComparison.InvariantCulture);
                    if (formatStringIndexL > -1)
                    {
                        int d;
                        int h;
                        int m;
                        double s;
                        // The split uses the number of printed second places, so a carry caused by
                        // rounding also shows in the minutes and degrees. For example, 10.9999999°
                        // printed with one second decimal comes out as 11° 00' 00.0".
                        Angle.DecimalDegreesToDDMMSS(decimalDegrees, decimalSecondsPlaces, out d, out h, out m, out s);

                        // Replacing the raw run with its formatted digits removes the S letters.
                        // Later searches for M and H then see only their own tokens.
                        format = format.Replace(numericFormatStringRaw, s.ToString(numericFormatString, formatProvider));

                        formatStringIndexR = format.LastIndexOf("M", System.StringComparison.InvariantCulture);
                        numericFormatStringRaw = format.Substring(formatStringIndexL, formatStringIndexR - formatStringIndexL + 1);
                        numericFormatString = numericFormatStringRaw.Replace("M", "0");
                        format = format.Replace(numericFormatStringRaw, m.ToString(numericFormatString, formatProvider));

                        // Search for the H token, if found, use it
                        formatStringIndexL = format.IndexOf("H", System.StringComparison.InvariantCulture);
                        if (formatStringIndexL > -1)
                        {
                            formatStringIndexR = format.LastIndexOf("H", System.StringComparison.InvariantCulture);
                            numericFormatStringRaw = format.Substring(formatStringIndexL, formatStringIndexR - formatStringIndexL + 1);
                            numericFormatString = numericFormatStringRaw.Replace("H", "0");

                            if (useIndicator)
                                format = format.Replace(numericFormatStringRaw, h.ToString(numericFormatString, formatProvider));
                            else if (d < 0 && h == 0)
                            {
                                format = format.Replace(numericFormatStringRaw, h.ToString(numericFormatString, formatProvider));// not correct, but it's what we need to deal with '-0.000000'.
                                format = format.Insert(0, "-"); // Need to add a negative prefix to the string now as the value sans sign (h) has suppressed the negative sign
                            }
                            else
                                format = format.Replace(numericFormatStringRaw, (d * h).ToString(numericFormatString, formatProvider));
                        }
                    }
                    else
                    {
                        // This branch handles S without M: the whole angle is printed as signed
                        // total arc seconds. For example, 0.5° with "ss.s" gives "1800.0".
                        double seconds = decimalDegrees * Angle.ArcSecondsPerDegree;
                        format = format.Replace(numericFormatStringRaw, seconds.ToString(numericFormatString, formatProvider));
                    }
                }
                //Search for the M and H tokens, and convert degree to DDMMMMMM
                else if ((formatStringIndexL = format.IndexOf("M", System.StringComparison.InvariantCulture)) > -1)
                {
                    // This branch handles M without S: degrees and decimal minutes. With
                    // "ddmm.mmmm" the H run is "HH" and the M run is "MM.MMMM", so 12.5° prints as
                    // "1230.0000".
                    formatStringIndexR = format.LastIndexOf("M", System.StringComparison.InvariantCulture);
                    numericFormatStringRaw = format.Substring(formatStringIndexL, formatStringIndexR - formatStringIndexL + 1);
                    numericFormatString = numericFormatStringRaw.Replace("M", "0");

                    int decimalMinutesPlaces = 0;
                    int decimalSeparatorIndex = numericFormatString.IndexOf(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, StringComparison.InvariantCulture);
                    if (decimalSeparatorIndex > -1)
                    {
                        // This counts decimal minute places the same way as seconds: "MM.MM" gives
                        // 2.
                        decimalMinutesPlaces = formatStringIndexR - formatStringIndexL - decimalSeparatorIndex;
                    }

                    int d;
                    int m;
                    double mm;
                    // The precision matches the printed minute places, so any carry into degrees
                    // agrees with the text.
                    Angle.DecimalDegreesToDDMM(decimalDegrees, decimalMinutesPlaces, out d, out m, out mm);

                    format = format.Replace(numericFormatStringRaw, mm.ToString(numericFormatString, formatProvider));

                    // Search for the H token, if found, use it
                    formatStringIndexL = format.IndexOf("H", System.StringComparison.InvariantCulture);
                    if (formatStringIndexL > -1)
                    {
                        formatStringIndexR = format.LastIndexOf("H", System.StringComparison.InvariantCulture);
                        numericFormatStringRaw = format.Substring(formatStringIndexL, formatStringIndexR - formatStringIndexL + 1);
                        numericFormatString = numericFormatStringRaw.Replace("H", "0");

                        if (useIndicator)
                            format = format.Replace(numericFormatStringRaw, m.ToString(numericFormatString, formatProvider));
                        else if (d < 0 && m == 0)
                        {
                            format = format.Replace(numericFormatStringRaw, m.ToString(numericFormatString, formatProvider)); // not correct, but it's what we need to deal with '-0.000000'.
                            format = format.Insert(0, "-"); // Need to add a negative prefix to the string now as the value sans sign (m) has suppressed the negative sign
                        }
                        else
                            format = format.Replace(numericFormatStringRaw, (d * m).ToString(numericFormatString, formatProvider));
                    }
                }
                //Search for the H tokens, and convert degree to DDDDDD.DDDD
                else if ((formatStringIndexL = format.IndexOf("H", System.StringComparison.InvariantCulture)) > -1)
                {

                    formatStringIndexR = format.LastIndexOf("H", System.StringComparison.InvariantCulture);
                    numericFormatStringRaw = format.Substring(formatStringIndexL, (formatStringIndexR - formatStringIndexL) + 1);
                    numericFormatString = numericFormatStringRaw.Replace("H", "0");

                    //Decrement for each actual decimal place indicated.
                    int decimalDegreesPlaces = 0;
                    int decimalSeparatorIndex = numericFormatString.IndexOf(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, StringComparison.InvariantCulture);
                    if (decimalSeparatorIndex > -1)
                    {
                        decimalDegreesPlaces = formatStringIndexR - formatStringIndexL - decimalSeparatorIndex;
                    }

                    int d;
                    double dd;
                    // Decimal degrees are rounded away from zero to the places shown. For example,
                    // 12.3456° with "d.dd°" prints "12.35°".
                    Angle.DecimalDegreesToDD(decimalDegrees, decimalDegreesPlaces, out d, out dd);

                    if (useIndicator)
                        format = format.Replace(numericFormatStringRaw, dd.ToString(numericFormatString, formatProvider));
                    else
                        format = format.Replace(numericFormatStringRaw, (d * dd).ToString(numericFormatString, formatProvider));
                }
                //Replace indicated degree symbols with actual; only '°' handled for now
                if (string.Compare(format, "°", true, cultureInfo) == 0)
                    return @"0°";
                // A format with no H, M or S tokens is returned as literal text.
                return format;
            }
            catch
            {
                //Can't process the string, return an error
                throw new ArgumentException(@"Invalid string format");
            }
        }
        #endregion Format

        #region Utility Methods

        /// <summary>
        /// Returns the shortest angle between two angles
        /// </summary>
        /// <param name="a1"></param>
        /// <param name="a2"></param>
        /// <returns></returns>
        public static Angle ShortestAngle(Angle a1, Angle a2)
        {
            double circle = 360;
            double diff;
            diff = ((a2.DecimalDegrees - a1.DecimalDegrees) % circle);
            // diff keeps the sign of a2 - a1, and (2·diff) % 360 - diff folds it into the shortest
            // signed turn from a1 to a2. From 10° to 350°: diff is 340, 680 % 360 = 320, and 320 -
            // 340 gives -20°. From 350° to 10° the result is +20°. For half turns, a diff of 180
            // gives -180 and a diff of -180 gives 180. The result is in degrees.
            Angle shortestAngle = Angle.FromDegrees((2.0 * diff) % circle - diff);
            return shortestAngle;
        }

        /// <summary>
        /// Builds an Angle dependent upon the value and the UoM code
        /// </summary>
        /// <param name="value"></param>
        /// <param name="epsgUomCode"></param>
        /// <returns></returns>
        public static Angle FromEpsgUom(double value, int epsgUomCode)
        {
            // The enum cast accepts any int. Codes without a case reach the default and throw
            // NotImplementedException.
            return Angle.FromEpsgUom(value, (AngleUoMCode)epsgUomCode);
        }

        /// <summary>
        /// Builds an Angle dependent upon the value and the UoM code
        /// </summary>
        /// <param name="value"></param>
        /// <param name="epsgUomCode"></param>
        /// <returns></returns>
        public static Angle FromEpsgUom(double value, AngleUoMCode epsgUomCode)
        {
            switch (epsgUomCode)
            {
                case AngleUoMCode.Radian:
                    return Angle.FromRadians(value);
                case AngleUoMCode.Degree:
                case AngleUoMCode.Degree1:
                    return Angle.FromDegrees(value);
                case AngleUoMCode.ArcMinute:
                    return Angle.FromArcMinutes(value);
                case AngleUoMCode.ArcSecond:
                    return Angle.FromArcSecond(value);
                case AngleUoMCode.Grad:
                    return Angle.FromGrad(value);
                // Gon and grad are the same unit.
                case AngleUoMCode.Gon:
                    return Angle.FromGrad(value);
                case AngleUoMCode.MicroRadian:
                    return Angle.FromMicroRadian(value);
                case AngleUoMCode.SexagesimalDMS:
                    return Angle.FromSexagesimalDMS(value);
                case AngleUoMCode.SexagesimalDM:
                    return Angle.FromSexagesimalDM(value);
                case AngleUoMCode.CentesimalMinute:
                    return Angle.FromCentesimalMinute(value);
                case AngleUoMCode.CentesimalSecond:
                    return Angle.FromCentesimalSecond(value);
                case AngleUoMCode.Mil6400:
                    return Angle.FromMil6400(value);
                case AngleUoMCode.SexagesimalDMSs:
                    return Angle.FromSexagesimalDMSs(value);
                case AngleUoMCode.MilliArcSecond:
                    return Angle.FromMilliarcSecond(value);
                // Rate codes build the plain angle with the same number; Angle holds no time unit.
                case AngleUoMCode.MilliArcSecondsPerYear:
                    return Angle.FromMilliarcSecond(value);
                case AngleUoMCode.RadiansPerSecond:
                    return Angle.FromRadians(value);
                case AngleUoMCode.ArcSecondsPerYear:
                    return Angle.FromArcSecond(value);
                default:
                    throw new NotImplementedException(string.Format("Angle conversion from {0} is not currently supported", epsgUomCode));
            }
        }

        /// <summary>
        /// Returns the angle indicating the angle between the two points in the X,Y plane.  This will normalize
        /// the angle to be
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="toPoint"></param>
        /// <returns></returns>
        public static Angle Bearing(System.Windows.Media.Media3D.Point3D fromPoint3D, System.Windows.Media.Media3D.Point3D toPoint3D)
        {
            var fromPoint = new Point(fromPoint3D.X, fromPoint3D.Y);
            Vector v = new System.Windows.Point(toPoint3D.X, toPoint3D.Y) - fromPoint;
            // Coincident points in the X,Y plane give Empty (0°); Z is ignored. AngleBetween is
            // positive counter-clockwise and its sign is not flipped here, so a target due +X
            // gives -90°, which becomes 270° after NormalizePositive.
            if (v.Length == 0) return Angle.Empty;

            // We need the vector from north to the direction we're facing so we use an arbitrary point with the same x
            // to form a line to the origin of our heading vector
            return new Angle(Vector.AngleBetween(new Vector(0, 1), v), AngleUnit.DEG)
                .NormalizePositive();
        }

        /// <summary>
        /// Returns the angle indicating the angle between the two points in the X,Y plane.  This will normalize
        /// the angle to be
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        /// <remarks>The angle returned will be between 0.0 and 360.0, inclusively</remarks>
        /// <seealso>Class.NormalizePositive()</seealso>
        public static Angle Bearing(Projected2D from, Projected2D to)
        {
            var fromPoint = new Point(from.Easting.Projected2DValue, from.Northing.Projected2DValue);
            Vector v = new Point(to.Easting.Projected2DValue, to.Northing.Projected2DValue) - fromPoint;

            return v.GetBearing();
        }

        /// <summary>
        /// Returns the angle from the X and Y value (in the X,Y plane) of interest as read in Radians
        /// to the  angle to be
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        /// <remarks>The angle returned will be between 0.0 and 360.0, inclusively</remarks>
        /// <seealso>Class.NormalizePositive()</seealso>
        public static Angle Bearing(Length x, Length y)
        {
            // Axis cases are answered exactly: (0, y≥0) is 0°, (0, y<0) is 180°, (x, 0) is 90° for
            // x > 0 and 270° for x < 0, and (0, 0) is 0°.
            if (x.Value == 0 )
                return new Angle(y.Value  >= 0 ? 0 : 180, AngleUnit.DEG);

            if (y.Value == 0)
                return new Angle(x.Value >= 0 ? 90 : 270, AngleUnit.DEG);

            // Atan2(x, y) with x first measures clockwise from +Y. (1, 1) gives 45°, and (-1, -1)
            // gives -135°, which becomes 225°.
            return Angle.FromRadians(Math.Atan2(x.Metres, y.Metres)).NormalizePositive();
        }

        /// <summary>
        /// Returns the angle from the X and Y value (in the X,Y plane) of interest as read in Radians
        /// to the  angle to be
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        /// <remarks>The angle returned will be between 0.0 and 360.0, inclusively</remarks>
        /// <seealso>Class.NormalizePositive()</seealso>
        public static Angle Bearing(double x, double y)
        {
            if (x.EQ(0))
                return new Angle(y >= 0 ? 0 : 180, AngleUnit.DEG);

            if (y.EQ(0))
                return new Angle(x >= 0 ? 90 : 270, AngleUnit.DEG);

            // The axis cases and Atan2 order are the same as in the Length overload.
            return Angle.FromRadians(Math.Atan2(x, y)).NormalizePositive();
        }

        public static Angle Bearing(Speed x, Speed y)
        {
            if (x.Value == 0)
                return new Angle(y.Value >= 0 ? 0 : 180, AngleUnit.DEG);

            if (y.Value == 0)
                return new Angle(x.Value >= 0 ? 90 : 270, AngleUnit.DEG);

            // The axis cases and Atan2 order are the same as in the Length overload, using metres
            // per second.
            return Angle.FromRadians(Math.Atan2(x.MetresPerSecond, y.MetresPerSecond)).NormalizePositive();
        }

        /// <summary>
        /// Gets the angle of a point in 3D space
        /// </summary>
        /// <param name="fromPoint">the current position</param>
        /// <param name="toPoint">the other position</param>
        /// <returns>
        /// The angle of this point in 3d space.
        /// </returns>
        public static Angle Inclination(System.Windows.Media.Media3D.Point3D fromPoint3D, System.Windows.Media.Media3D.Point3D toPoint3D)
        {
            var fromPoint = new System.Windows.Point(fromPoint3D.X, fromPoint3D.Y);
            System.Windows.Vector v = new System.Windows.Point(toPoint3D.X, toPoint3D.Y) - fromPoint;
            // The up vector puts the height change on X and the horizontal distance on Y, so the
            // angle is measured from the horizontal. With AngleBetween's sign, a target 1 up and 1
            // across gives -45° and one straight above gives -90°.
            System.Windows.Vector up = new System.Windows.Vector(toPoint3D.Z - fromPoint3D.Z, v.Length);
            // Identical points give Empty.
            if (up.Length == 0)
                return Angle.Empty;

            return new Angle(Vector.AngleBetween(new System.Windows.Vector(0, 1), up), AngleUnit.DEG)
                .Normalize();
        }

        public static Angle GetMean(IEnumerable<Angle> values, out Angle stdDev)
        {
            double xa = 0.0, ya = 0.0;
            int n = 0;
            // This is a circular mean that averages unit vectors, so 350° and 10° average to 0°,
            // not 180°.
            foreach (var value in values)
            {
                // Sum of all sin and all cos over n
                xa += Math.Cos(value.Radians);
                ya += Math.Sin(value.Radians);
                ++n;
            }
            // With no values, n is 0 and both averages become NaN, so the mean and stdDev are NaN.
            ya /= n;
            xa /= n;

            // -ln(R²) equals -2 ln R, which gives the circular standard deviation. For 350° and
            // 10°, R = 0.9848 and stdDev ≈ 0.175 rad, about 10.0°.
            stdDev = Angle.FromRadians(Math.Sqrt(-Math.Log(ya * ya + xa * xa)));

            // The mean is in radians, in the range (-π, π].
            return Angle.FromRadians(Math.Atan2(ya, xa));
        }
        #endregion Utility Methods

        #region Operator Overrides

        /// <summary>
        /// Plain numbers are taken as degrees.
        /// </summary>
        public static explicit operator Angle(double value)
        {
            return new Angle(value, AngleUnit.DEG);
        }

        public static explicit operator Angle(float value)
        {
            return new Angle(Convert.ToDouble(value), AngleUnit.DEG);
        }

        public static explicit operator double(Angle value)
        {
            // This always returns degrees, whatever Units holds.
            return value.DecimalDegrees;
        }

        public static explicit operator Angle(int value)
        {
            return new Angle(value);
        }

        public static explicit operator Angle(string value)
        {
            return new Angle(value, CultureInfo.CurrentCulture, Angle.DefaultAngleUnit);
        }

        public static explicit operator string(Angle value)
        {
            // This gives the same text as ToString("g").
            return value.ToString(@"g", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Overloads the add function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Angle operator +(Angle left, Angle right)
        {
            // Arithmetic works in degrees and always returns a degree angle, whatever the
            // operands' units.
            return new Angle(left.DecimalDegrees + right.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Overloads the subtraction function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Angle operator -(Angle left, Angle right)
        {
            return new Angle(left.DecimalDegrees - right.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Overloads the multiplication function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Angle operator *(Angle left, Angle right)
        {
            // Degree values multiply as plain numbers: 2° × 3° gives 6°.
            return new Angle(left.DecimalDegrees * right.DecimalDegrees, AngleUnit.DEG);
        }


        /// <summary>
        /// Overloads the multiplication function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Angle operator *(Angle left, double right)
        {
            return new Angle(left.DecimalDegrees * right, AngleUnit.DEG);
        }

        /// <summary>
        /// Overloads the division function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Angle operator /(Angle left, Angle right)
        {
            // Dividing by a zero angle gives infinity or NaN, not an exception.
            return new Angle(left.DecimalDegrees / right.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Overloads the division function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Angle operator /(Angle left, double right)
        {
            return new Angle(left.DecimalDegrees / right, AngleUnit.DEG);
        }

        /// <summary>
        /// Overloads the equals function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Angle left, Angle right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Overloads the not equals function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Angle left, Angle right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Overloads the greater than function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator >(Angle left, Angle right)
        {
            return left.DecimalDegrees > right.DecimalDegrees;
        }

        /// <summary>
        /// Overloads the greater than or equal to function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator >=(Angle left, Angle right)
        {
            return left.DecimalDegrees >= right.DecimalDegrees;
        }

        /// <summary>
        /// Overloads the less than function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator <(Angle left, Angle right)
        {
            return left.DecimalDegrees < right.DecimalDegrees;
        }

        /// <summary>
        /// Overloads the less than or equal than function
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator <=(Angle left, Angle right)
        {
            return left.DecimalDegrees <= right.DecimalDegrees;
        }

        #endregion Operator Overrides
        #endregion Static Methods

        #region Methods

    

        /// <summary>
        /// Provides the absolute value of the given Angle
        /// </summary>
        /// <returns></returns>
        public Angle Absolute()
        {
            return Angle.FromDegrees(Math.Abs(this.DecimalDegrees));
        }

        /// <summary>
        /// Provides the increment function for the given Angle
        /// </summary>
        /// <returns></returns>
        public Angle Increment()
        {
            return new Angle(this.DecimalDegrees + 1.0, AngleUnit.DEG);
        }

        /// <summary>
        /// Adds the given angle value to the current Angle
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Angle Add(Angle value)
        {
            return new Angle(this.DecimalDegrees + value.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Adds the given degrees to the current Angle
        /// </summary>
        /// <param name="degrees"></param>
        /// <returns></returns>
        public Angle AddDegrees(double degrees)
        {
            return new Angle(this.DecimalDegrees + degrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Provides the decrement function for the given Angle
        /// </summary>
        /// <returns></returns>
        public Angle Decrement()
        {
            return new Angle(this.DecimalDegrees - 1.0, AngleUnit.DEG);
        }

        /// <summary>
        /// Subtracts the given angle value from the current Angle
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Angle Subtract(Angle value)
        {
            return new Angle(this.DecimalDegrees - value.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Multiplies the angle by a scalar value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Angle Multiply(double value)
        {
            return new Angle(this.DecimalDegrees * value, AngleUnit.DEG);
        }

        /// <summary>
        /// Multiplies the angle by another angle value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Angle Multiply(Angle value)
        {
            return new Angle(this.DecimalDegrees * value.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Divides the angle by a scalar value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Angle Divide(double value)
        {
            return new Angle(this.DecimalDegrees / value, AngleUnit.DEG);
        }

        /// <summary>
        /// Divides the angle by another angle value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Angle Divide(Angle value)
        {
            return new Angle(this.DecimalDegrees / value.DecimalDegrees, AngleUnit.DEG);
        }

        /// <summary>
        /// Returns whether the angle if less than the given angle value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsLessThan(Angle value)
        {
            return this.DecimalDegrees < value.DecimalDegrees;
        }

        /// <summary>
        /// Returns whether the angle if less than the given angle value (as doubles)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsLessThan(double value)
        {
            return this.DecimalDegrees < value;
        }

        /// <summary>
        /// Returns whether the angle if less than or equal to the given angle value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsLessThanOrEqualTo(Angle value)
        {
            return this.DecimalDegrees <= value.DecimalDegrees;
        }

        /// <summary>
        /// Returns whether the angle if greater than the given angle value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsGreaterThan(Angle value)
        {
            return this.DecimalDegrees > value.DecimalDegrees;
        }

        /// <summary>
        /// Returns whether the angle if greater than or equal to the given angle value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsGreaterThanOrEqualTo(Angle value)
        {
            return this.DecimalDegrees >= value.DecimalDegrees;
        }

        /// <summary>
        /// Returns whether the angle is in the range of the two provided angle values
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public bool IsBetween(Angle value1, Angle value2)
        {
            // Both bounds are normalized to [-180, 180] and compared as plain numbers, with both
            // ends excluded. value1 must be the smaller bound; a span is not treated as wrapping
            // across ±180°.
            value1 = value1.Normalize();
            value2 = value2.Normalize();
            return (this.Normalize() > value1 && this.Normalize() < value2);
        }

        private static bool IsAngleBetween(double n, double start, double end)
        {
            //https://stackoverflow.com/questions/3293001/determining-whether-bearing-falls-within-a-range
            n = ((360 + n % 360) % 360);
            start = ((3600000 + start) % 360);
            end = ((3600000 + end) % 360);

            if (start < end)
            {
                return ((start <= n) && (n <= end));
            }
            else
            {
                return ((start <= n) || (n <= end));
            }
        }

        #endregion Methods

        #region public methods

        #region IComparable Member

        public int CompareTo(object obj)
        {
            if (obj is Angle)
            {
                Angle objAngle = (Angle)obj;
                return this.CompareTo(objAngle);
            }
            else
            {
                throw new ArgumentException("Object is not an angle.");
            }		}

        public int CompareTo(Angle other)
        {
            // double.CompareTo sorts NaN before every other angle.
            return this.DecimalDegrees.CompareTo(other.DecimalDegrees);
        }

        #endregion IComparable Member
        #region IEquatable<Angle> Member

        public bool Equals(Angle other)
        {
            // This compares degree values exactly, so an angle in radians equals one in degrees
            // when the conversions agree. double.Equals treats NaN as equal to NaN, so two invalid
            // angles are equal.
            return this.DecimalDegrees.Equals(other.DecimalDegrees);
        }

        public bool Equals(Angle other, int decimals)
        {
            // Check if they are invalid first to eliminate bad comparisons on invalid values
            if (this.IsInvalid && other.IsInvalid)
                return true;

            // Check if they are both infinity first to eliminate bad comparisons on invalid values
            if (this.IsInfinity && other.IsInfinity)
                return true;

            // decimals must be between 0 and 15, otherwise Math.Round throws.
            return Math.Round(this.DecimalDegrees, decimals).Equals(Math.Round(other.DecimalDegrees, decimals));
        }

        #endregion IEquatable<Angle> Member

        #region IFormattable impelmentation
        /// <summary>
        /// Provides a string representation of an angle given the format string and IFormatProvider
        /// </summary>
        /// <param name="format">
        /// Format options include 'd', 'g', 'n', 'D', 'DM', 'DMS'
        /// 'G' = dd°mm'ss.ss" 
        /// 'F' = dddd.dddd
        /// '' returns 'F' = dddd.dddd
        /// 'h' | 'H'
        ///     h°
        ///     h.h
        ///     h.hh etc.
        /// 'm' | 'M'
        ///     h.m
        ///     h.mm
        ///     h.mmm etc.
        /// 's' | 'S'
        ///     h.m.s
        ///     h.m.ss
        ///     h.m.ss.s
        ///     h.m.ss.ss etc.
        /// </param>
        /// <param name="formatProvider">
        /// Format Provider
        /// </param>
        /// <returns>
        /// string representation of the given class
        /// </returns>
        /// <seealso cref="https://docs.microsoft.com/en-us/dotnet/core/standard/base-types/formatting-types"/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Degree angles use the d/m/s token formatter. Every other unit is printed as a plain
            // number with its unit.
            if (this.Units == AngleUnit.DEG)
            {
                // If it's a degree based value and its empty, return degree string format
                if ((format == null || format.Length == 0))
                    format = @"G";
                // Passes back a standard format of DD°MM.MM'
                return Angle.FormatAngleString(format, formatProvider, this.DecimalDegrees, false);
            }

            // Otherwise, we use the other UoM
            return ToNonDegreeString(format, formatProvider);
        }

        /// <summary>
        /// Provides a string representation of an angle given the format string and IFormatProvider
        /// </summary>
        /// <param name="format">
        /// Format options are:
        /// 'd', 'dd', 'ddd', 'dddd', etc. of any length are converted to equal length values (zero filled) digits
        ///
        /// 'g' | 'G'
        ///     '#,###,##0.000000 u'
        /// 'u' - units
        ///     'a' - abbreviated unit of measure
        ///     'u' - full unit of measure
        /// </param>
        /// <param name="formatProvider"></param>
        /// <returns>
        /// string representation of the given class
        /// </returns>
        public string ToNonDegreeString(string format, IFormatProvider formatProvider)
        {
            // A provider that is not a CultureInfo throws InvalidCastException here. A null
            // provider falls back to the current culture.
            CultureInfo cultureInfo = (CultureInfo)formatProvider;

            if (cultureInfo == null)
                cultureInfo = CultureInfo.CurrentCulture;

            //Handle angle symbols first
            if (double.IsPositiveInfinity(this.value))
            {
                return cultureInfo.NumberFormat.PositiveInfinitySymbol;
            }
            if (double.IsNegativeInfinity(this.value))
            {
                return cultureInfo.NumberFormat.NegativeInfinitySymbol;
            }
            if (double.IsNaN(this.value))
            {
                // NaN prints "--" here but "N/A" from the degree formatter.
                return "--";
            }

            // Just standard output when empty format and degrees are presented to option 'G'
            if (format == null || format.Length == 0)
                format = DefaultDisplayValueFormat;

            // Passes back a standard format of 0.000000X
            format = format.ToUpper(CultureInfo.InvariantCulture);
            // The format is upper-cased so d and u match the D and U handling below. "G" expands
            // to a grouped two-decimal format using the culture's separators.
            if (string.Compare(format, "G", true, cultureInfo) == 0)
                format = "#" + CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator + @"##0" +
                          CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator + "00 U";

            // Replace the generic numeric digit designator with the 0 designator'
            format = format.Replace("D", "0");

            // Return just the string for the given angle value
            format = this.Value.ToString(format, cultureInfo);

            //Process any units chars and replace them appropriately
            int unitOfMeasureIndex = format.IndexOf("U");
            // U is not a numeric format character, so it survives ToString as literal text and is
            // replaced here. One U becomes the unit symbol, UU the unit name, and longer runs are
            // left as they are. For example, 1.5 rad with "d.dddu" gives "1.500" followed by the
            // radian symbol.
            if (unitOfMeasureIndex > -1)
            {
                int unitOfMeasureLastIndex = format.LastIndexOf("U");
                string unitsString = format.Substring(unitOfMeasureIndex, unitOfMeasureLastIndex - unitOfMeasureIndex + 1);
                switch (unitsString.Length)
                {
                    case 1:
                        format = format.Replace("U", AngleUnits.GetUnitOfMeasureSymbol(this.Units));
                        break;
                    case 2:
                        format = format.Replace("UU", AngleUnits.GetUnitOfMeasureName(this.Units));
                        break;
                    default:
                        break;
                }
            }

            return format;
        }

        #endregion IFormattable impelmentation

        #region Display Format string methods

        public static IEnumerable<string> AngleFormatOptions
        {
            get
            {
                // The d, m and s tokens are read by FormatAngleString, so "d° mm.mm'" prints 12.5°
                // as "12° 30.00'".
                return new[]
                {
                    //Display Format Options
                    "d°", "d.d°", "d.dd°", "d.ddd°", "d.dddd°", "d.ddddd°", "d.dddddd°", "d.ddddddd°",
                    "d", "d.d", "d.dd", "d.ddd", "d.dddd", "d.ddddd", "d.dddddd", "d.ddddddd",
                    "d° mm'", "d° mm.m'", "d° mm.mm'", "d° mm.mmm'", "d° mm.mmmm'", "d° mm.mmmmm'",
                    "d° mm' ss\"", "d° mm' ss.s\"", "d° mm' ss.ss\"", "d° mm' ss.sss\"", "d° mm' ss.ssss\""
                };
            }
        }

        public static IEnumerable<string> GeographicFormatOptions
        {
            get
            {
                return new[]
                {
                    // Prefixed Direction
                    // Display Format Options
                    "id°", "id.d°", "id.dd°", "id.ddd°", "id.dddd°", "id.ddddd°", "id.dddddd°", "id.ddddddd°", "id.dddddddd°",
                    // Display Format Options
                    "id° mm'", "id° mm.m'", "id° mm.mm'", "id° mm.mmm'", "id° mm.mmmm'", "id° mm.mmmmm'", "id° mm.mmmmmm'",
                    // Display Format Options
                    "id° mm' ss\"", "id° mm' ss.s\"", "id° mm' ss.ss\"", "id° mm' ss.sss\"", "id° mm' ss.ssss\"", "id° mm' ss.sssss\"",
                   // Hyphen Prefixed Direction
                    // Display Format Options
                    "i d°", "i d.d°", "i d.dd°", "i d.ddd°", "i d.ddddd°", "i d.dddddd°", "i d.ddddddd°", "i d.dddddddd°",
                    // Display Format Options
                    "i d° mm'", "i d° mm.m'", "i d° mm.mm'", "i d° mm.mmm'", "i d° mm.mmmm'", "i d° mm.mmmmm'", "i d° mm.mmmmmm'",
                    // Display Format Options
                    "i d° mm' ss\"", "i d° mm' ss.s\"", "i d° mm' ss.ss\"", "i d° mm' ss.sss\"", "i d° mm' ss.ssss\"", "i d° mm' ss.sssss\"",
                    // Post-Hyphen Direction
                    // Display Format Options
                    "d°i", "d.d°i", "d.dd°i", "d.ddd°i", "d.dddd°i", "d.ddddd°i", "d.dddddd°i", "d.ddddddd°i", "d.dddddddd°i",
                    // Display Format Options
                    "d° mm'i", "d° mm.m'i", "d° mm.mm'i", "d° mm.mmm'i", "d° mm.mmmm'i", "d° mm.mmmmm'i", "d° mm.mmmmmm'i",
                    // Display Format Options
                    "d° mm' ss\"i", "d° mm' ss.s\"i", "d° mm' ss.ss\"i", "d° mm' ss.sss\"i", "d° mm' ss.ssss\"i", "d° mm' ss.sssss\"i",
                    // Post-Hyphen Direction Space delimited
                    // Display Format Options
                    "d° i", "d.d° i", "d.dd° i", "d.ddd° i", "d.dddd° i", "d.ddddd° i", "d.dddddd° i", "d.ddddddd° i", "d.dddddddd° i",
                    // Display Format Options
                    "d° mm' i", "d° mm.m' i", "d° mm.mm' i", "d° mm.mmm' i", "d° mm.mmmm' i", "d° mm.mmmmm' i", "d° mm.mmmmmm' i",
                    // Display Format Options
                    "d° mm' ss\" i", "d° mm' ss.s\" i", "d° mm' ss.ss\" i", "d° mm' ss.sss\" i", "d° mm' ss.ssss\" i", "d° mm' ss.sssss\" i",
                    // Just Decimal Minutes
                    // Shift to the Right - DDMM.MMMM* where DDMM is the 'H' portion and MM.MMMMM is the 'M' portion.
                    "ddmm.mmmm", "iddmm.mmmm", "ddmm.mmmmi", "ddmm.mmmmm", "iddmm.mmmmm",  "ddmm.mmmmmi",
                    // Just Seconds
                    "ddmmss.sss", "iddmmss.sss", "ddmmss.sssi", "ddmmss.ssss", "iddmmss.ssss", "ddmmss.ssssi",
                    // Shift to the Right - DDDMM.MMM* where DDDMM is the 'H' portion  and MM.MMMMM is the 'M' portion.
                    "dddmm.mmmm", "idddmm.mmmm", "dddmm.mmmmi", "dddmm.mmmmm", "idddmm.mmmmm", "dddmm.mmmmmi",
                    // Shift to the Right - DDDMMSS.SSS*
                    "dddmmss.sss", "idddmmss.sss", "dddmmss.sssi",  "dddmmss.ssss", "idddmmss.ssss", "dddmmss.ssssi",

                    // Dynamic Display Options
                    "d.dddd", "d.ddddd", "d.dddddd", "d.ddddddd", "d.dddddddd"
                   };
            }
        }

        public static IEnumerable<string> GeographicImportFormatOptions
        {
            get
            {
                return new[]
                {
                    // Prefixed Direction
                    // Display Format Options
                    "id°", "id.d°", "id.dd°", "id.ddd°", "id.dddd°", "id.ddddd°", "id.dddddd°", "id.ddddddd°",
                    // Display Format Options
                    "id° mm'", "id° mm.m'", "id° mm.mm'", "id° mm.mmm'", "id° mm.mmmm'", "id° mm.mmmmm'",
                    // Display Format Options
                    "id° mm' ss\"", "id° mm' ss.s\"", "id° mm' ss.ss\"", "id° mm' ss.sss\"", "id° mm' ss.ssss\"",
                    // Hyphen Prefixed Direction
                    // Display Format Options
                    "i d°", "i d.d°", "i d.dd°", "i d.ddd°",
                    // Display Format Options
                    "i d° mm'", "i d° mm.m'", "i d° mm.mm'", "i d° mm.mmm'", "i d° mm.mmmm'", "i d° mm.mmmmm'",
                    // Display Format Options
                    "i d° mm' ss\"", "i d° mm' ss.s\"", "i d° mm' ss.ss\"", "i d° mm' ss.sss\"", "i d° mm' ss.ssss\"",
                    // Post-Hyphen Direction
                    // Display Format Options
                    "d°i", "d.d°i", "d.dd°i", "d.ddd°i",
                    // Display Format Options
                    "d° mm'i", "d° mm.m'i", "d° mm.mm'i", "d° mm.mmm'i", "d° mm.mmmm'i", "d° mm.mmmmm'i",
                    // Display Format Options
                    "d° mm' ss\"i", "d° mm' ss.s\"i", "d° mm' ss.ss\"i", "d° mm' ss.sss\"i", "d° mm' ss.ssss\"i",
                    // Post-Hyphen Direction Space delimited
                    // Display Format Options
                    "d° i", "d.d° i", "d.dd° i", "d.ddd° i", "d.dddd° i", "d.ddddd° i", "d.dddddd° i", "d.ddddddd° i",
                    // Display Format Options
                    "d° mm' i", "d° mm.m' i", "d° mm.mm' i", "d° mm.mmm' i", "d° mm.mmmm' i", "d° mm.mmmmm' i",
                    // Display Format Options
                    "d° mm' ss\" i", "d° mm' ss.s\" i", "d° mm' ss.ss\" i", "d° mm' ss.sss\" i", "d° mm' ss.ssss\" i",
                    // Comma delimited formats
                    "i,d°,mm'", "i,d°,mm.m'", "i,d°,mm.mm'", "i,d°,mm.mmm'", "i,d°,mm.mmmm'", "i,d°,mm.mmmmm'",
                    "i,d°,mm',ss\"", "i,d°,mm',ss.s\"", "i,d°,mm',ss.ss\"", "i,d°,mm',ss.sss\"", "i,d°,mm',ss.ssss\"",
                    // Just Decimal Minutes
                    // Shift to the Right - DDMM.MMMM* where DDMM is the 'H' portion and MM.MMMMM is the 'M' portion.
                    "i,ddmm.mmmm", "dddmm.mmmm,i", "ddmm.mmmm",
                    // Just Seconds
                    "i,ddmmss.sss", "dddmmss.sss,i", "ddmmss.sss"
                   };
            }
        }

        public static IEnumerable<Tuple<AngleUnit, string, string>> AngleUnitOfMeasureOptions
        {
            get
            {
                return AngleUnits.AngleUnitOfMeasureOptions;
            }
        }

        #endregion Display Format string methods
        #endregion

    }
}
