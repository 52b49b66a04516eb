/*
 * Represents an angular acceleration as a double plus an AngularAccelerationUnit, and moves it
 * between text, XML and other units. Conversions, comparisons, equality checks and mixed-unit
 * arithmetic all go through ToUnitType, which hands the work to AngularAccelerationUnits. Binary
 * results keep the left operand's unit. Display behaviour comes from shared static state:
 * DisplayUoM (whose setter also sets DisplayUnit) and DisplayFormat apply to every instance. The
 * static constructor starts DisplayUoM at DEG_PER_S2, while Zero, Infinity and Invalid are stored
 * in RAD_PER_S2. Text parsing splits a leading number from a trailing unit token and falls back to
 * a default unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Extensions;


namespace ElleVo.Common.Units
{
  public struct AngularAcceleration : IFormattable, IComparable<AngularAcceleration>, IEquatable<AngularAcceleration>
  {
    #region Static fields

    /// <summary>
    /// Backing field for DisplayUoM; it is written only through that property, so DisplayUnit stays
    /// in step.
    /// </summary>
    private static AngularAccelerationUnit displayUoM;
    /// <summary>
    /// A lower-case 'u' works as the unit placeholder because ToString upper-cases the format
    /// before substituting the unit symbol; the comma turns on group separators.
    /// </summary>
    private static string displayFormat = "#,##0.000000 u";

    public static readonly AngularAcceleration Zero;
    public static readonly AngularAcceleration Infinity;
    /// <summary>
    /// Holds a NaN value; IsInvalid tests for NaN, and ToString prints it as "--".
    /// </summary>
    public static readonly AngularAcceleration Invalid;

    #endregion

    #region Constructors

    static AngularAcceleration()
    {
      Zero = new AngularAcceleration(0, AngularAccelerationUnit.RAD_PER_S2);
      Infinity = new AngularAcceleration(double.PositiveInfinity, AngularAccelerationUnit.RAD_PER_S2);
      Invalid = new AngularAcceleration(double.NaN, AngularAccelerationUnit.RAD_PER_S2);

      // Goes through the property rather than the field so that DisplayUnit is also looked up.
      // AngularAccelerationUnits.Units must contain a unit whose Code matches DEG_PER_S2;
      // otherwise First throws and type initialization fails.
      DisplayUoM = DefaultAngularAccelerationUnit;
    }

    public AngularAcceleration(AngularAcceleration speed)
    {
      this.value = speed.Value;
      this.units = speed.Units;
    }

    /// <summary>
    /// A bare number is taken as RAD_PER_S2, unlike the string constructors, whose default unit is
    /// DisplayUoM.
    /// </summary>
    public AngularAcceleration(Double value)
    {
      this.value = value;
      this.units = AngularAccelerationUnit.RAD_PER_S2;
    }

    public AngularAcceleration(Double value, AngularAccelerationUnit units)
    {
      this.value = value;
      this.units = units;
    }



    /// <summary>
    /// A missing Value attribute makes the explicit double conversion throw; reading UoM is
    /// delegated to GetAttributeValue.
    /// </summary>
    public AngularAcceleration(XElement xElement)
    {
      this.value = (double)xElement.Attribute("Value");
      this.units = xElement.GetAttributeValue<AngularAccelerationUnit>("UoM");
    }

    /// <summary>
    /// Any failure reading either attribute, including a null element, replaces both parts with
    /// defaultValue's, so read and default parts are never mixed.
    /// </summary>
    public AngularAcceleration(XElement xElement, AngularAcceleration defaultValue)
    {
      try
      {
        this.value = (double)xElement.Attribute("Value");
        this.units = xElement.GetAttributeValue<AngularAccelerationUnit>("UoM");
      }
      catch
      {
        this.value = defaultValue.Value;
        this.units = defaultValue.units;
      }
    }

    /// <summary>
    /// Writes the same Value and UoM attribute names that the XElement constructors read.
    /// </summary>
    public XElement ToXElement(XName name)
    {
      return new XElement(name,
          new XAttribute("Value", this.value),
          new XAttribute("UoM", this.units));
    }

    public AngularAcceleration(string value)
        : this(value, System.Globalization.CultureInfo.CurrentCulture)
    {
    }

    public AngularAcceleration(string inStr, AngularAccelerationUnit speedUom)
      : this(inStr, null, speedUom)
    {
    }

    public AngularAcceleration(string inStr, CultureInfo culture)
      : this(inStr, culture, DisplayUoM)
    {
    }

    /// <summary>
    /// Example with en-US: " -3.5 abc " is trimmed and upper-cased to "-3.5 ABC". The scan stops at
    /// the space, so "-3.5" parses to -3.5. "abc" is lower-cased again and looked up, with
    /// defaultUnits used if it is not recognised.
    /// </summary>
    public AngularAcceleration(string inStr, CultureInfo culture, AngularAccelerationUnit defaultUnits)
    {
      // Null, empty or whitespace input yields zero in defaultUnits rather than an error.
      if (string.IsNullOrWhiteSpace(inStr))
      {
        value = 0;
        units = defaultUnits;
        return;
      }

      if (culture == null)
        culture = System.Globalization.CultureInfo.CurrentCulture;
      try
      {
        // Group separators are stripped up front, so under en-US "1,234.5" becomes "1234.5" before
        // scanning.
        inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, string.Empty);

        // Scan string for prefix to numeric value
        var i = 0;
        // Collects the longest prefix of digits, signs and separators; any other character,
        // including an exponent letter or a space, ends the number part.
        while (i < inStr.Length)
        {
          var c = inStr[i];
          if (c >= '0' && c <= '9')
          {
            i++;
            continue;
          }

          var s = c.ToString();
          if (s == culture.NumberFormat.NegativeSign || s == culture.NumberFormat.PositiveSign || s == culture.NumberFormat.NumberGroupSeparator || s == culture.NumberFormat.NumberDecimalSeparator)
          {
            i++;
            continue;
          }

          break;
        }
        // Parse first part for number
        if (i > 0)
        {
          // A prefix made only of accepted characters can still be malformed, e.g. "1-2" or "..";
          // TryParse then fails and the value becomes 0 instead of throwing.
          if (!double.TryParse(inStr.Substring(0, i),
                              NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                              NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                              NumberStyles.AllowThousands | NumberStyles.AllowExponent, culture,
                              out value))
          {
            value = 0;
          }
        }
        else
          value = 0;

        // Parse second part for unit of speed
        var unitstr = inStr.Substring(i).Trim();
        // An absent or unrecognised unit token falls back to defaultUnits, so "5" parses as 5 in
        // that unit.
        if (string.IsNullOrWhiteSpace(unitstr))
          units = defaultUnits;
        else
        {
          // The text was upper-cased for scanning, so it is lower-cased here before the unit
          // lookup.
          if (!AngularAccelerationUnits.TryParseAngularAccelerationUnit(unitstr.ToLower(), out units))
          {
            units = defaultUnits;
          }
        }
      }
      catch (Exception ex)
      {
        // Any unexpected failure while scanning or parsing surfaces as ArgumentException, with the
        // original as its inner exception.
        throw new ArgumentException("Invalid speed format", ex);
      }

    }

    /// <summary>
    /// Returns null both for a null element and when the XElement constructor throws, so callers
    /// can test for a missing or unreadable quantity.
    /// </summary>
    public static explicit operator AngularAcceleration?(XElement element)
    {
      if (element == null)
        return null;

      try
      {
        return new AngularAcceleration(element);
      }
      catch
      {
        return null;
      }
    }

    #endregion

    #region Instance fields

    private AngularAccelerationUnit units;
    private double value;

    #endregion

    #region Properties

    public double Value
    {
      get { return this.value; }
      private set { this.value = value; }
    }
    public AngularAccelerationUnit Units
    {
      get { return this.units; }
      private set { this.units = value; }
    }

    /// <summary>
    /// True only for an exact zero; tiny non-zero results of arithmetic do not count as empty.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return this.value == 0;
      }
    }

    /// <summary>
    /// Covers both positive and negative infinity.
    /// </summary>
    public bool IsInfinity
    {
      get
      {
        return double.IsInfinity(this.value);
      }
    }

    public bool IsInvalid
    {
      get
      {
        return double.IsNaN(this.value);
      }
    }

    public bool IsValid
    {
      get { return !this.IsInvalid; }
    }

    public double DegreesPerSecond2
    {
      get { return this.ToDegreesPerSecond2().Value; }
    }

    public double RadiansPerSecond2
    {
      get { return this.ToRadiansPerSecond2().Value; }
    }

    public static AngularAccelerationUnit DefaultAngularAccelerationUnit
    {
      get { return AngularAccelerationUnit.DEG_PER_S2; }
    }

    public static AngularAccelerationUnit DisplayUoM
    {
      get { return displayUoM; }
      set
      {
        displayUoM = value;
        // First throws InvalidOperationException if no entry in AngularAccelerationUnits.Units has
        // a Code equal to the enum's integer value; displayUoM has already been assigned by then.
        DisplayUnit = AngularAccelerationUnits.Units.First(s => s.Code == (int)displayUoM);
      }
    }

    /// <summary>
    /// Has its own public setter, so it can be changed apart from DisplayUoM.
    /// </summary>
    public static Unit DisplayUnit { get; set; }

    public static string DisplayUnitName
    {
      get { return AngularAccelerationUnits.GetUnitOfMeasureName(DisplayUoM); }
    }

    public static string DisplayFormat
    {
      get { return displayFormat; }
      set { displayFormat = value; }
    }

    public static string DisplayValueFormat
    {
      // Asks RemoveCharacters to strip ',' and 'u' from DisplayFormat, leaving a number-only
      // pattern.
      get { return DisplayFormat.RemoveCharacters(",u".ToCharArray()); }
    }

    /// <summary>
    /// Converts to the shared DisplayUoM, so the result changes whenever DisplayUoM is reassigned.
    /// </summary>
    public double DisplayValue
    {
      get
      {
        return this.ToUnitType(DisplayUoM).Value;
      }
    }

    public static IEnumerable<Tuple<AngularAccelerationUnit, string, string>> AngularAccelerationUnitOfMeasureOptions
    {
      get { return AngularAccelerationUnits.AngularAccelerationUnitOfMeasureOptions; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Negates the value in the same unit; Invalid maps to Invalid and infinities flip sign.
    /// </summary>
    public AngularAcceleration Inverse()
    {
      if (this.IsInvalid)
        return AngularAcceleration.Invalid;

      return new AngularAcceleration(-this.value, this.units);
    }

    /// <summary>
    /// Rounds in the current unit, so the same quantity stored in another unit rounds differently.
    /// </summary>
    public AngularAcceleration Round(int decimals)
    {
      return new AngularAcceleration(Math.Round(this.value, decimals), this.units);
    }

    public AngularAcceleration ToDegreesPerSecond2()
    {
      return this.ToUnitType(AngularAccelerationUnit.DEG_PER_S2);
    }

    public AngularAcceleration ToRadiansPerSecond2()
    {
      return this.ToUnitType(AngularAccelerationUnit.RAD_PER_S2);
    }

    public AngularAcceleration ToDisplay()
    {
      if (this.Units == DisplayUoM)
        return this;
      return this.ToUnitType(DisplayUoM);
    }

    public AngularAcceleration ToUnitType(AngularAccelerationUnit unitType)
    {
      return AngularAccelerationUnits.ToUnitType(this, unitType);
    }

    public string ToString(string format)
    {
      return this.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// formatProvider must be null or a CultureInfo, since it is cast directly and any other
    /// provider throws InvalidCastException.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
      var culture = (CultureInfo)formatProvider ?? System.Globalization.CultureInfo.CurrentCulture;

      if (double.IsPositiveInfinity(this.value))
        return culture.NumberFormat.PositiveInfinitySymbol;

      if (double.IsNegativeInfinity(this.value))
        return culture.NumberFormat.NegativeInfinitySymbol;

      if (double.IsNaN(this.value))
        return "--";

      // A null or empty format falls back to the shared DisplayFormat.
      if (format == null || format.Length == 0)
        format = DisplayFormat;

      // Upper-casing lets 'u' and 'v' act as placeholders; "g" in either case selects a fixed
      // pattern with two decimals and a unit symbol.
      format = format.ToUpper(CultureInfo.InvariantCulture);
      if (string.Compare(format, "G", true, culture) == 0)
        format = "#,##0.00 U";

      // 'V' becomes the digit placeholder '0', so "V.VV U" formats like "0.00 U".
      format = format.Replace("V", "0");
      // Custom numeric formatting copies the letter U through literally, leaving it for
      // substitution below; e.g. the default format with 1234.5 in en-US gives "1,234.500000 U".
      format = this.Value.ToString(format, culture);

      var startPos = format.IndexOf("U");
      if (startPos > -1)
      {
        var endPos = format.LastIndexOf("U");
        // The span from the first to the last 'U' decides the outcome: one letter becomes the unit
        // symbol and two become the unit name. A longer span, or Us separated by other text,
        // leaves the letters unchanged.
        switch (format.Substring(startPos, endPos - startPos + 1).Length)
        {
          case 1:
            format = format.Replace("U", AngularAccelerationUnits.GetUnitOfMeasureSymbol(this.units));
            break;
          case 2:
            format = format.Replace("UU", AngularAccelerationUnits.GetUnitOfMeasureName(this.units));
            break;
        }
      }

      return format;
    }

    public string ToDisplayString()
    {
      // Converts first, so the number and its unit placeholder both reflect DisplayUoM.
      return this.ToUnitType(DisplayUoM).ToString(AngularAcceleration.DisplayFormat);
    }

    public override bool Equals(object obj)
    {
      if (obj is AngularAcceleration)
        return this.Equals((AngularAcceleration)obj);
      // Arguments of any other type are left to ValueType.Equals.
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      // Hashes the RAD_PER_S2 value rather than the stored one, so the unit an instance was
      // created in does not feed the hash directly.
      return this.ToRadiansPerSecond2().Value.GetHashCode();
    }

    public override string ToString()
    {
      return this.ToString(AngularAcceleration.DisplayFormat, System.Globalization.CultureInfo.CurrentCulture);
    }
    #endregion

    #region static methods

    public static AngularAcceleration Parse(string value)
    {
      return new AngularAcceleration(value);
    }

    public static AngularAcceleration Parse(string value, System.Globalization.CultureInfo culture)
    {
      return new AngularAcceleration(value, culture);
    }

    public static AngularAcceleration Parse(string value, System.Globalization.CultureInfo culture, AngularAccelerationUnit defaultUoM)
    {
      return new AngularAcceleration(value, culture, defaultUoM);
    }

    public static AngularAcceleration Parse(string value, AngularAccelerationUnit defaultUoM)
    {
      return new AngularAcceleration(value, System.Globalization.CultureInfo.CurrentCulture, defaultUoM);
    }

    public static AngularAcceleration FromRadiansPerSecond2(double value)
    {
      return new AngularAcceleration(value, AngularAccelerationUnit.RAD_PER_S2);
    }

    public static AngularAcceleration FromDegreesPerSecond2(double value)
    {
      return new AngularAcceleration(value, AngularAccelerationUnit.DEG_PER_S2);
    }

    public static AngularAcceleration FromRevolutionsPerSecond2(double value)
    {
      return new AngularAcceleration(value, AngularAccelerationUnit.REV_PER_S2);
    }

    public static AngularAccelerationUnit ParseAngularAccelerationUnit(string value)
    {
      // Matches enum member names case-sensitively and throws for unknown text, unlike the string
      // constructors, which fall back to a default unit.
      return (AngularAccelerationUnit)System.Enum.Parse(typeof(AngularAccelerationUnit), value);
    }
    #endregion

    #region Operators

    public static AngularAcceleration operator +(AngularAcceleration left, AngularAcceleration right)
    {
      return left.Add(right);
    }

    public static AngularAcceleration operator -(AngularAcceleration left, AngularAcceleration right)
    {
      return left.Subtract(right);
    }

    /// <summary>
    /// Multiplying or dividing two accelerations combines their values in the left unit, and the
    /// result is still labelled as an acceleration in that unit.
    /// </summary>
    public static AngularAcceleration operator *(AngularAcceleration left, AngularAcceleration right)
    {
      return left.Multiply(right);
    }

    public static AngularAcceleration operator /(AngularAcceleration left, AngularAcceleration right)
    {
      return left.Divide(right);
    }

    public static bool operator <(AngularAcceleration left, AngularAcceleration right)
    {
      return left.CompareTo(right) < 0;
    }

    public static bool operator <=(AngularAcceleration left, AngularAcceleration right)
    {
      // The equal case uses Equals, which compares the right side converted into the left's unit.
      return ((left.CompareTo(right) < 0) || left.Equals(right));
    }

    public static bool operator ==(AngularAcceleration left, AngularAcceleration right)
    {
      // Each struct is boxed separately, so neither ReferenceEquals check can succeed and the
      // result comes from Equals.
      if (ReferenceEquals(left, right))
        return true;

      if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
        return false;

      return left.Equals(right);
    }

    public static bool operator !=(AngularAcceleration left, AngularAcceleration right)
    {
      return !(left == right);
    }

    public static bool operator >=(AngularAcceleration left, AngularAcceleration right)
    {
      return ((left.CompareTo(right) > 0) || left.Equals(right));
    }

    public static bool operator >(AngularAcceleration left, AngularAcceleration right)
    {
      return left.CompareTo(right) > 0;
    }

    /// <summary>
    /// The result keeps this instance's unit; the argument is converted into it first.
    /// </summary>
    public AngularAcceleration Add(AngularAcceleration value)
    {
      return new AngularAcceleration(this.Value + value.ToUnitType(this.Units).Value, this.Units);
    }

    /// <summary>
    /// The raw double is taken to be in this instance's unit.
    /// </summary>
    public AngularAcceleration Add(double value)
    {
      return new AngularAcceleration(this.Value + value, this.Units);
    }

    public AngularAcceleration Subtract(AngularAcceleration value)
    {
      return new AngularAcceleration(this.Value - value.ToUnitType(this.Units).Value, this.Units);
    }

    public AngularAcceleration Subtract(double value)
    {
      return new AngularAcceleration(this.Value - value, this.Units);
    }

    public AngularAcceleration Multiply(AngularAcceleration value)
    {
      return new AngularAcceleration(this.Value * value.ToUnitType(this.units).Value, this.Units);
    }

    public AngularAcceleration Multiply(double value)
    {
      return new AngularAcceleration(this.Value * value, this.Units);
    }

    public AngularAcceleration Divide(AngularAcceleration value)
    {
      return new AngularAcceleration(this.Value / value.ToUnitType(this.units).Value, this.Units);
    }

    public AngularAcceleration Divide(double value)
    {
      // Division by zero follows IEEE rules, giving infinity or NaN rather than an exception.
      return new AngularAcceleration(this.Value / value, this.Units);
    }

    /// <summary>
    /// Steps by 0.1 in the current unit, whatever that unit is.
    /// </summary>
    public AngularAcceleration Increment()
    {
      return new AngularAcceleration(this.Value + 0.1, this.Units);
    }

    public AngularAcceleration Decrement()
    {
      return new AngularAcceleration(this.Value - 0.1, this.Units);
    }

    public bool IsLessThan(AngularAcceleration value)
    {
      return this.CompareTo(value) < 0;
    }

    public bool IsLessThanOrEqualTo(AngularAcceleration value)
    {
      return ((this.CompareTo(value) < 0) || this.Equals(value));
    }

    public bool IsGreaterThan(AngularAcceleration value)
    {
      return this.CompareTo(value) > 0;
    }

    public bool IsGreaterThanOrEqualTo(AngularAcceleration value)
    {
      return ((this.CompareTo(value) > 0) || this.Equals(value));
    }

    /// <summary>
    /// Parses with the current culture and uses DisplayUoM as the default unit.
    /// </summary>
    public static explicit operator AngularAcceleration(string value)
    {
      return new AngularAcceleration(value, System.Globalization.CultureInfo.CurrentCulture);
    }

    public static explicit operator string(AngularAcceleration value)
    {
      return value.ToString(DisplayFormat, System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Exact double comparison after converting other into this unit, so Invalid never equals
    /// Invalid here; the decimals overload allows a tolerance.
    /// </summary>
    public bool Equals(AngularAcceleration other)
    {
      if (this.value == other.ToUnitType(this.units).Value)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Two NaNs, or two infinities of either sign, count as equal. Otherwise both values are
    /// rounded in this unit: e.g. 1.0004 and 1.0001 with decimals 3 both round to 1.000 and match.
    /// </summary>
    public bool Equals(AngularAcceleration other, int decimals)
    {
      if (this.IsInvalid && other.IsInvalid)
        return true;

      if (this.IsInfinity && other.IsInfinity)
        return true;

      return (Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals));
    }

    /// <summary>
    /// Uses double.CompareTo on the value converted into this unit, which sorts NaN below every
    /// number.
    /// </summary>
    public int CompareTo(AngularAcceleration other)
    {
      return this.value.CompareTo(other.ToUnitType(this.units).Value);
    }
    #endregion
  }
}
