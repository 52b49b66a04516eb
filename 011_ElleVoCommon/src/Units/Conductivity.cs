using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
  /// <summary>
  ///   Represents conductivity and their conversions.
  /// </summary>
  [DataContract]
  public struct Conductivity : IFormattable, IComparable<Conductivity>, IEquatable<Conductivity>
  {
    /// <summary>
    ///   A zero Conductivity value.
    /// </summary>
    public static readonly Conductivity Zero = new Conductivity(0, ConductivityUnit.SM);

    /// <summary>
    /// Infinity value because sometimes comparisons need to be done
    /// </summary>
    public static readonly Conductivity Infinity = new Conductivity(double.PositiveInfinity, ConductivityUnit.SM);

    /// <summary>
    ///   A empty Conductivity value representing a null value, sometimes comparisons need to be invalid
    /// </summary>
    public static readonly Conductivity Invalid = new Conductivity(double.NaN, ConductivityUnit.SM);

    /// <summary>
    /// InvalidStore value because sometimes results need to be nan
    /// </summary>
    public static readonly double InvalidValue = double.NaN;

    /// <summary>
    /// A default instance has value 0 and the enum's zero member as its units.
    /// </summary>
    private ConductivityUnit units;
    private double value;

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a Conductivity.
    /// </summary>
    /// <param name="conductivity"> Conductivity to copy </param>
    public Conductivity(Conductivity conductivity)
    {
      this.value = conductivity.Value;
      this.units = conductivity.Units;
    }

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a
    ///   <paramref name="value" /> measured in <see cref="ConductivityUnit.SM" />.
    /// </summary>
    /// <param name="value"> Value of the Conductivity </param>
    public Conductivity(double value)
    {
      this.value = value;
      this.units = ConductivityUnit.SM;
    }

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a
    ///   <paramref name="value" /> measured in <see cref="ConductivityUnit.SM" />.
    /// </summary>
    /// <param name="value"> Value of the Conductivity </param>
    public Conductivity(double? value)
    {
      // A null input becomes NaN, which is Invalid. This differs from the string constructor,
      // where empty input becomes 0.
      this.value = value.HasValue ? value.Value : InvalidValue;
      this.units = ConductivityUnit.SM;
    }

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a
    ///   <paramref name="value" /> and measured in the specified
    ///   <paramref name="units" />.
    /// </summary>
    /// <param name="value"> Value of the Conductivity </param>
    /// <param name="units"> Units the Conductivity is measured in </param>
    public Conductivity(double value, ConductivityUnit units)
    {
      this.value = value;
      this.units = units;
    }

    /// <summary>
    /// Initializes a new instance of a <see cref="Conductivity"/> casting from a XElement
    /// by converting value from Xml.
    /// </summary>
    /// <param name="xElement">The xElement to convert.</param>
    public Conductivity(XElement xElement)
    {
      // The explicit cast reads the attribute with invariant XML number rules. It throws when the
      // "Value" attribute is missing.
      this.value = (double)xElement.Attribute("Value");
      this.units = xElement.GetAttributeValue<ConductivityUnit>("UoM");
    }

    /// <summary>
    /// Any failure in reading either attribute replaces both value and units from defaultValue. A
    /// value that was read successfully is never paired with the default units.
    /// </summary>
    public Conductivity(XElement xElement, Conductivity defaultValue)
    {
      try {
        this.value = (double)xElement.Attribute("Value");
        this.units = xElement.GetAttributeValue<ConductivityUnit>("UoM");
      }
      catch {
        this.value = defaultValue.Value;
        this.units = defaultValue.units;
      }
    }

    /// <summary>
    /// Convert this XElement with Name given.
    /// </summary>
    /// <param name="name">The XLinq.XName of this element</param>
    /// <returns>XElement holding the value and unit of measure as attributes.</returns>
    public XElement ToXElement(XName name)
    {
      // The attribute names "Value" and "UoM" must stay the same as the ones the XElement
      // constructors read, or values written here will not read back.
      return new XElement(name,
        new XAttribute("Value", this.value),
        new XAttribute("UoM", this.units));
    }

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a
    ///   <paramref name="value" /> in the current UserPreferences Conductivity using default
    ///   formatting.
    /// </summary>
    /// <param name="value"> Value of the Conductivity </param>
    public Conductivity(string value)
      : this(value, CultureInfo.CurrentCulture)
    {
    }

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a
    ///   <paramref name="inStr" /> using the specified formatting
    ///   <paramref name="culture" />.
    /// </summary>
    /// <param name="inStr"> String describing the Conductivity </param>
    /// <param name="culture"> Formatting information for reading the value </param>
    public Conductivity(string inStr, CultureInfo culture)
      : this(inStr, culture, ConductivityPreferences.DisplayConductivityUoM)
    {
    }

    /// <summary>
    ///   Initializes a new instance of a <see cref="Conductivity" /> from a <paramref name="inStr" />
    ///   in the specified culture.
    /// </summary>
    /// <param name="inStr"> String describing the Conductivity </param>
    /// <param name="culture"> Formatting information for reading the value </param>
    /// <param name="defaultUnits"> Default Units of measure if not found in <paramref name="inStr" /> </param>
    public Conductivity(string inStr, CultureInfo culture, ConductivityUnit defaultUnits)
    {
      // Null, empty or whitespace input gives 0 in defaultUnits, not Invalid. This check runs
      // before the culture is resolved.
      if (string.IsNullOrWhiteSpace(inStr)) {
        this.value = 0;
        this.units = defaultUnits;
        return;
      }

      if (culture == null) {
        // A null culture falls back to the current culture, so the caller does not need to supply
        // one.
        culture = CultureInfo.CurrentCulture;
      }

      try {
        //just clear the inStr
        inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");

        var i = 0;

        //Find where the numeric part ends
        while (i < inStr.Length) {
          var c = inStr[i];
          if ((c >= '0') && (c <= '9')) {
            i++;
            continue;
          }

          if (c == 'E' && i > 0 && i + 1 < inStr.Length &&
              ((inStr[i + 1] >= '0' && inStr[i + 1] <= '9') ||
               ((inStr[i + 1] == '+' || inStr[i + 1] == '-') && i + 2 < inStr.Length &&
                inStr[i + 2] >= '0' && inStr[i + 2] <= '9'))) {
            i++;
            continue;
          }

          var o = c.ToString();
          if (o == culture.NumberFormat.NegativeSign ||
              o == culture.NumberFormat.PositiveSign ||
              o == culture.NumberFormat.NumberGroupSeparator ||
              o == culture.NumberFormat.NumberDecimalSeparator) {
            i++;
            continue;
          }

          break;
        }

        if (i > 0) { //there is a numeric value
          // A prefix that is present but does not parse, such as "--", gives a value of 0. It does
          // not throw.
          if (!double.TryParse(inStr.Substring(0, i),
              NumberStyles.AllowLeadingWhite
              | NumberStyles.AllowTrailingWhite
              | NumberStyles.AllowLeadingSign
              | NumberStyles.AllowDecimalPoint
              | NumberStyles.AllowThousands
              | NumberStyles.AllowExponent, culture, out this.value)) {
            this.value = 0;
          }
        }
        else {
          this.value = 0;
        }

        //Formulate unit final rest
        var outStr = inStr.Substring(i).Trim();
        // A missing or unrecognised unit falls back to defaultUnits without any error, so "5 xyz"
        // reads as 5 in the default units.
        if (string.IsNullOrWhiteSpace(outStr)) {
          this.units = defaultUnits;
        }
        else if (!ConductivityUnits.TryParseConductivityUnit(outStr.ToLower(), out this.units)) {
          this.units = defaultUnits;
        }
      }
      catch (Exception ex) {
        throw new ArgumentException("Invalid conductivity format", ex);
      }
    }

    /// <summary>
    ///   Gets the value of the Conductivity.
    /// </summary>
    /// <value> The value. </value>
    [DataMember(Name = "Value")]
    public double Value
    {
      // The private setters let the DataContract serializer assign Value and Units when
      // deserialising.
      get => this.value;
      private set => this.value = value;
    }

    /// <summary>
    ///   Gets the parsed measurement units.
    /// </summary>
    /// <value> The measurement units. </value>
    [DataMember(Name = "Units")]
    public ConductivityUnit Units
    {
      get => this.units;
      private set => this.units = value;
    }

    /// <summary>
    ///   Gets whether a Conductivity has no value.
    /// </summary>
    /// <value> true if this instance is empty otherwise, false. </value>
    public bool IsEmpty => this.value == 0;

    /// <summary>
    ///   Gets whether a Conductivity has an infinite Value.
    /// </summary>
    /// <value> true if this instance is infinite otherwise, false. </value>
    public bool IsInfinity => double.IsInfinity(this.value);

    /// <summary>
    ///   Gets whether a Conductivity is invalid in any way
    /// </summary>
    /// <value> true if this instance is invalid otherwise, false. </value>
    public bool IsInvalid => double.IsNaN(this.value);

    /// <summary>
    ///   Gets whether a Conductivity is valid
    /// </summary>
    /// <value> true if this instance is valid otherwise, false. </value>
    public bool IsValid => !this.IsInvalid;

    /// <summary>
    ///   Gets the value of the Conductivity measured in Siemens per metre.
    /// </summary>
    /// <value> The Siemens per metre value. </value>
    public double SiemensPerMetre => this.ToSiemensPerMetre().value;

    /// <summary>
    ///   Gets the value of the Conductivity measured in milli-Siemens per metre.
    /// </summary>
    /// <value> The milli-Siemens per metre value. </value>
    public double MilliSiemensPerMetre => this.ToMilliSiemensPerMetre().value;

    #region Static Methods

    public static IEnumerable<Tuple<ConductivityUnit, string, string>> ConductivityUnitOfMeasureOptions => ConductivityUnits.ConductivityUnitOfMeasureOptions;

    public static IEnumerable<Tuple<ConductivityUnit, string, string>> CommonConductivityUnitOfMeasureOptions => ConductivityUnits.CommonConductivityUnitOfMeasureOptions;

    #endregion

    /// <summary>
    ///   Round the value of a Conductivity.
    /// </summary>
    /// <param name="decimals">
    ///   Number of decimal places in the return value.
    /// </param>
    /// <returns>
    ///   The number nearest value to the current Conductivity in the given units and with
    ///   <paramref name="decimals" /> decimal places.
    /// </returns>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method takes a parameter")]
    public Conductivity Round(int decimals)
    {
      // Rounding happens in the current units and uses Math.Round's default rounding to even. For
      // example, 2.5 rounded to 0 decimals gives 2.
      return new Conductivity(Math.Round(this.value, decimals), this.units);
    }

    /// <summary>
    ///   Converts to siemens per metre.
    /// </summary>
    /// <returns> A new Conductivity measured in siemens per metre. </returns>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a conversion")]
    public Conductivity ToSiemensPerMetre()
    {
      return this.ToUnitType(ConductivityUnit.SM);
    }

    /// <summary>
    ///   Converts to milli-siemens per metre.
    /// </summary>
    /// <returns> A new Conductivity measured in milli-siemens per metre. </returns>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a conversion and takes a parameter")]
    public Conductivity ToMilliSiemensPerMetre()
    {
      return this.ToUnitType(ConductivityUnit.MSM);
    }

    /// <summary>
    ///   Converts to the specifed unit of measure.
    /// </summary>
    /// <param name="unitType"> The Conductivity unit of measure for the return value. </param>
    /// <returns> A new Conductivity. </returns>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a conversion and takes a parameter")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "0#", Justification = "This is the name of the unit")]
    public Conductivity ToUnitType(ConductivityUnit unitType)
    {
      return ConductivityUnits.ToUnitType(this, unitType);
    }

    /// <summary>
    ///   Converts to the specifed unit of measure.
    /// </summary>
    /// <param name="unitType"> The Conductivity unit of measure for the return value. </param>
    /// <returns> A new Conductivity. </returns>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is a conversion and takes a parameter")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "0#", Justification = "This is the name of the unit")]
    public Conductivity ToUnitType(Unit unitType)
    {
      return ConductivityUnits.ToUnitType(this, unitType);
    }

    /// <summary>
    ///   Returns a String representation of the Conductivity.
    /// </summary>
    /// <param name="format"> A standard or custom numeric format string. </param>
    /// <returns> A String representation of the Conductivity. </returns>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "4#", Justification = "User will decide format")]
    public string ToString(string format)
    {
      return this.ToString(format, CultureInfo.CurrentCulture);
    }

    /// <summary>
    ///   Returns a String representation of the Conductivity.
    /// </summary>
    /// <param name="format"> A standard or custom numeric format string. </param>
    /// <param name="formatProvider">
    ///   A format provider that supplies culture-specific formatting information.
    /// </param>
    /// <returns> A String representation of the Conductivity. </returns>
    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "CultureInfo not required")]
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", Justification = "Adding a CultureInfo does not resolve the issue")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1#", Justification = "Provider will be determined by user with instance of this class")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#", Justification = "will be property checked by the function")]
    public string ToString(string format, IFormatProvider formatProvider)
    {
      // A provider that is not a CultureInfo is ignored, and the current culture is used instead.
      var provider = formatProvider as CultureInfo;

      if (provider == null) {
        provider = CultureInfo.CurrentCulture;
      }

      // Infinity and NaN return early, so no format string is applied and no unit text is appended
      // to them.
      if (double.IsPositiveInfinity(this.value)) {
        return provider.NumberFormat.PositiveInfinitySymbol;
      }

      if (double.IsNegativeInfinity(this.value)) {
        return provider.NumberFormat.NegativeInfinitySymbol;
      }

      if (double.IsNaN(this.value)) {
        return "--";
      }

      // A null or empty format falls back to the user's preferred display format.
      if (format == null || format.Length == 0) {
        format = ConductivityPreferences.DisplayConductivityFormat;
      }

      // Upper-casing lets "u", "v" and "g" act like "U", "V" and "G". It also upper-cases every
      // other character of the format.
      format = format.ToUpper(CultureInfo.InvariantCulture);

      // "G" expands to a grouped, two-decimal pattern followed by the unit symbol. With en-US,
      // 1234.5 becomes "1,234.50" and then the symbol.
      if (string.Compare(format, "G", true, provider) == 0) {
        format = "#,##0.00 U";
      }

      // V is a placeholder for a value digit, so "V.VV U" formats like "0.00 U".
      format = format.Replace("V", "0");

      // The number is formatted first. U is not a numeric format character, so it passes through
      // as literal text and is replaced afterwards.
      format = this.Value.ToString(format, provider);

      var uStart = format.IndexOf("U");
      if (uStart > -1) {
        var uLast = format.LastIndexOf("U");
        // The span from the first U to the last U decides what is inserted. A span of one gives
        // the unit symbol ("0.00 U"), a span of two gives the unit name ("0.00 UU"), and any other
        // span leaves the text unchanged.
        switch (format.Substring(uStart, uLast - uStart + 1).Length) {
          case 1:
            format = format.Replace("U", ConductivityUnits.GetUnitOfMeasureSymbol(this.units));
            break;

          case 2:
            format = format.Replace("UU", ConductivityUnits.GetUnitOfMeasureName(this.units));
            break;
        }
      }

      return format;
    }

    /// <summary>
    ///   Returns a String representation of the Conductivity, using the current UserPreferences
    ///   Conductivity Format and Units.
    /// </summary>
    /// <returns></returns>
    public string ToConductivityDisplayString()
    {
      // The value is converted to the preferred display units before formatting, so the number and
      // the unit label always match.
      return this.ToUnitType(ConductivityPreferences.DisplayConductivityUoM).ToString(ConductivityPreferences.DisplayConductivityFormat);
    }

    /// <summary>
    ///   Returns a string representation of the Conductivity without the
    ///   units, using the current UserPreferences Conductivity format and units.
    /// </summary>
    /// <returns></returns>
    public string ToConductivityDisplayValueString()
    {
      return ToUnitType(ConductivityPreferences.DisplayConductivityUoM).ToString(ConductivityPreferences.DisplayConductivityValueFormat);
    }

    /// <summary>
    ///   The current user preferred conductivity unit name, based on the Conductivity
    ///   display units.
    /// </summary>
    /// <returns></returns>
    public string ConductivityUnitName()
    {
      // The result depends only on the user preferences, not on this instance or its units.
      return ConductivityPreferences.DisplayConductivityUnitName;
    }

    /// <summary>
    ///   The current user preferred conductivity unit abbreviation, based on the Conductivity
    ///   display units.
    /// </summary>
    /// <returns></returns>
    public string ConductivityUnitAbbreviation()
    {
      // The result depends only on the user preferences, not on this instance or its units.
      return ConductivityPreferences.DisplayConductivityUnitAbbreviation;
    }

    /// <summary>
    ///   Determines whether the specified <see cref="Conductivity" /> is equal to this instance.
    /// </summary>
    /// <param name="obj"> The <see cref="Conductivity" /> to compare with this instance. </param>
    /// <returns> <c>true</c> if the parameter is an <see cref="Conductivity" /> and has the same value as this instance; <c>false</c> otherwise. </returns>
    public override bool Equals(object obj)
    {
      // A boxed Conductivity is compared by quantity. Any other object, including null, falls
      // through to ValueType.Equals.
      if (obj is Conductivity length) {
        return this.Equals(length);
      }

      return base.Equals(obj);
    }

    /// <summary>
    ///   Returns a hash code for the current Conductivity.
    /// </summary>
    /// <returns> A 32-bit signed integer hash code. </returns>
    public override int GetHashCode()
    {
      // The hash is taken from the siemens-per-metre value, so the same quantity held in different
      // units hashes alike. This matches Equals, which also converts before comparing.
      return this.ToSiemensPerMetre().value.GetHashCode();
    }

    /// <summary>
    ///   Returns a string representation for the current Conductivity.
    /// </summary>
    /// <returns> A string representation for the current Conductivity. </returns>
    public override string ToString()
    {
      // This uses the preferred format but keeps the instance's own units.
      // ToConductivityDisplayString converts to the preferred units first.
      return this.ToString(ConductivityPreferences.DisplayConductivityFormat, CultureInfo.CurrentCulture);
    }

    /// <summary>
    ///   Parses the specified string to a Conductivity.
    /// </summary>
    /// <param name="value"> String to be parsed. </param>
    /// <returns> The resulting Conductivity object. </returns>
    public static Conductivity Parse(string value)
    {
      return new Conductivity(value);
    }

    /// <summary>
    ///   Parses the specified string to a Conductivity.
    /// </summary>
    /// <param name="value"> String to be parsed. </param>
    /// <param name="culture"> Format of the <paramref name="value" />. </param>
    /// <returns> The resulting Conductivity object. </returns>
    public static Conductivity Parse(string value, CultureInfo culture)
    {
      return new Conductivity(value, culture);
    }

    /// <summary>
    ///   Builds a new Conductivity from a value in siemens per metre.
    /// </summary>
    /// <param name="value"> Value in siemens per metre. </param>
    /// <returns> New Conductivity constructed from <paramref name="value" />. </returns>
    public static Conductivity FromSiemensPerMetre(double value)
    {
      return new Conductivity(value, ConductivityUnit.SM);
    }

    /// <summary>
    ///   Builds a new Conductivity from a value in milli-siemens per metre.
    /// </summary>
    /// <param name="value"> Value in milli-siemens per metre. </param>
    /// <returns> New Conductivity constructed from <paramref name="value" />. </returns>
    public static Conductivity FromMilliSiemensPerMetre(double? value)
    {
      // A null input gives Invalid rather than zero.
      if (value.HasValue) {
        return new Conductivity(value.Value, ConductivityUnit.MSM);
      }
      else {
        return Conductivity.Invalid;
      }
    }


    /// <summary>
    ///   Parses a Conductivity unit from a string.
    /// </summary>
    /// <param name="value"> A string that represents a Conductivity unit. </param>
    /// <returns> The Conductivity unit parsed from a string. </returns>
    public static ConductivityUnit ParseConductivityUnit(string value)
    {
      // Enum.Parse is case-sensitive and throws on unknown names. It also accepts numeric strings,
      // including values with no named member. The string constructor instead uses the lenient
      // ConductivityUnits lookup.
      return (ConductivityUnit)Enum.Parse(typeof(ConductivityUnit), value);
    }

    //- Operators




    /// <summary>
    ///   Adds the specified Conductivity values and returns the result.
    /// </summary>
    /// <param name="left">First Conductivity value.</param>
    /// <param name="right">Second Conductivity value.</param>
    /// <returns>
    ///   The Conductivity result of adding the given Conductivity values.
    /// </returns>
    public static Conductivity operator +(Conductivity left, Conductivity right)
    {
      return left.Add(right);
    }

    /// <summary>
    ///   Subtracts the specified Conductivity values and returns the result.
    /// </summary>
    /// <param name="left">First Conductivity value.</param>
    /// <param name="right">Second Conductivity value.</param>
    /// <returns>
    ///   The Conductivity result of subtracting the given Conductivity values.
    /// </returns>
    public static Conductivity operator -(Conductivity left, Conductivity right)
    {
      return left.Subtract(right);
    }

    /// <summary>
    ///   Multiplies the specified Conductivity values and returns the result.
    /// </summary>
    /// <param name="left">The first Conductivity to multiply.</param>
    /// <param name="right">The second Conductivity to multiply.</param>
    /// <returns>
    ///   The Conductivity result of multiplying the given Conductivity values.
    /// </returns>
    public static Conductivity operator *(Conductivity left, Conductivity right)
    {
      return left.Multiply(right);
    }

    /// <summary>
    /// Multiplies the specified Conductivity by a constant and returns the result.
    /// </summary>
    /// <param name="left">The Conductivity to multiply.</param>
    /// <param name="right">The constant to multiply.</param>
    /// <returns>
    ///   The Conductivity result of multiplying the given Conductivity by the constant.
    /// </returns>
    public static Conductivity operator *(Conductivity left, double right)
    {
      return left.Multiply(right);
    }

    /// <summary>
    ///   Divides the specified Conductivity values and returns the result.
    /// </summary>
    /// <param name="left">The first Conductivity to divide.</param>
    /// <param name="right">The second Conductivity to divide.</param>
    /// <returns>
    ///   The Conductivity result of dividing the given Conductivity values.
    /// </returns>
    public static Conductivity operator /(Conductivity left, Conductivity right)
    {
      return left.Divide(right);
    }

    public static Boolean operator <(Conductivity left, Conductivity right)
    {
      return left.CompareTo(right) < 0;
    }

    public static Boolean operator <=(Conductivity left, Conductivity right)
    {
      // This is written as "less than or Equals" rather than "CompareTo <= 0". With two Invalid
      // values, CompareTo gives 0 and Equals gives false, so the result is false. An Invalid left
      // side is still less than any number.
      return left.CompareTo(right) < 0 || left.Equals(right);
    }

    public static Boolean operator ==(Conductivity left, Conductivity right)
    {
      return left.Equals(right);
    }

    public static Boolean operator !=(Conductivity left, Conductivity right)
    {
      // This is defined as the negation of Equals, so two Invalid values are unequal here.
      return !(left == right);
    }

    public static Boolean operator >=(Conductivity left, Conductivity right)
    {
      return left.CompareTo(right) > 0 || left.Equals(right);
    }

    public static Boolean operator >(Conductivity left, Conductivity right)
    {
      return left.CompareTo(right) > 0;
    }

    #region Mathematical Methods
    // Add Operator

    public Conductivity Add(Conductivity value)
    {
      // The right operand is converted into the left operand's units, and the result keeps the
      // left operand's units.
      return new Conductivity(this.Value + value.ToUnitType(this.Units).value, this.Units);
    }

    /// <summary>
    /// The number is taken to be in this instance's current units.
    /// </summary>
    public Conductivity Add(double value)
    {
      return new Conductivity(this.Value + value, this.Units);
    }

    // Subtract Operator

    /// <summary>
    ///   Returns a new Conductivity that is a result of a subtraction operation
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public Conductivity Subtract(Conductivity value)
    {
      return new Conductivity(this.Value - value.ToUnitType(this.Units).value, this.Units);
    }

    /// <summary>
    ///   Returns a new Conductivity that is a result of a subtraction operation
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public Conductivity Subtract(double value)
    {
      return new Conductivity(this.Value - value, this.Units);
    }

    // Multiply Operator

    /// <summary>
    ///   Return new Conductivity that is a result of a multiplication operation.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public Conductivity Multiply(Conductivity value)
    {
      // The other value is converted into this instance's units first. The product is labelled
      // with this instance's units, not a squared unit.
      return new Conductivity(this.Value * value.ToUnitType(this.units).value, this.Units);
    }

    /// <summary>
    ///   Return new Conductivity that is a result of a multiplication operation.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public Conductivity Multiply(double value)
    {
      return new Conductivity(this.Value * value, this.Units);
    }

    /// <summary>
    ///   Return new Conductivity that is a result of a division operation.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public Conductivity Divide(Conductivity value)
    {
      // The divisor is converted into this instance's units first. A zero divisor gives infinity
      // or NaN, following double rules, and does not throw.
      return new Conductivity(this.Value / value.ToUnitType(this.units).value, this.Units);
    }

    /// <summary>
    ///   Return new Conductivity that is a result of a division operation.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public Conductivity Divide(double value)
    {
      // A zero divisor gives infinity or NaN, following double rules, and does not throw.
      return new Conductivity(this.Value / value, this.Units);
    }

    /// <summary>
    ///   Returns a new Conductivity incremented by 1
    /// </summary>
    /// <returns></returns>
    public Conductivity Increment()
    {
      // The 1 is added in the instance's current units, so an MSM value grows by 1 MSM.
      return new Conductivity(this.Value + 1, this.Units);
    }

    /// <summary>
    ///   Returns a new Conductivity decremented by 1
    /// </summary>
    /// <returns></returns>
    public Conductivity Decrement()
    {
      return new Conductivity(this.Value - 1, this.Units);
    }
    #endregion

    /// <summary>
    ///   Determine if this Conductivity is Less than the given value.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool IsLessThan(Conductivity value)
    {
      return this.CompareTo(value) < 0;
    }

    /// <summary>
    /// Determine if this Conductivity is Less than or equal to the given value.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool IsLessThanOrEqualTo(Conductivity value)
    {
      return this.CompareTo(value) < 0 || this.Equals(value);
    }

    public bool IsGreaterThan(Conductivity value)
    {
      return this.CompareTo(value) > 0;
    }
    public bool IsGreaterThanOrEqualTo(Conductivity value)
    {
      return this.CompareTo(value) > 0 || this.Equals(value);
    }


    /// <summary>
    ///   Returns a value indicating whether the value of this instance is equal to
    ///   the value of the specified <see cref="Conductivity" /> instance.
    /// </summary>
    /// <param name="other">
    ///   A Conductivity object to compare to this instance.
    /// </param>
    /// <returns>
    ///   <c>true</c> if the given value is equal to the value of this
    ///   instance
    ///   otherwise, false.
    /// </returns>
    public bool Equals(Conductivity other)
    {
      // The other value is converted into this instance's units and then compared exactly as a
      // double. NaN never equals NaN, so Invalid is not equal to Invalid.
      if (this.value == other.ToUnitType(this.units).value) {
        return true;
      }

      return false;
    }

    /// <summary>
    ///   Returns a value indicating whether the rounded value of this instance is equal to
    ///   the rounded value of the specified <see cref="Conductivity" /> instance. The same decimal digits
    ///   for rounding are applied in both instances.
    /// </summary>
    /// <param name="other">
    ///   A Conductivity object to compare to this instance.
    /// </param>
    /// <param name="decimals">Number of decimals to compare each value</param>
    /// <returns>
    ///   <c>true</c> if the given value is equal to the value of this
    ///   instance
    ///   otherwise, false.
    /// </returns>
    public bool Equals(Conductivity other, int decimals)
    {
      // Both sides are compared in this instance's units after rounding. With 2 decimals, 1.004
      // and 1.001 both round to 1.00 and count as equal.
      return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).value, decimals);
    }

    /// <summary>
    ///   Returns a value indicating whether this instance is less than, equal to, or greater than a
    ///   specified <see cref="Conductivity" /> instance.
    /// </summary>
    /// <param name="other">
    ///   A Conductivity object to compare to this instance.
    /// </param>
    /// <returns>
    ///   CompareTo returns the following values: 
    ///   -1 : if this instance is less than <paramref name="other" /> 
    ///   0  : if this instance is equal to  <paramref name="other" /> 
    ///   1  : if this instance is greater than <paramref name="other" />
    /// </returns>
    public int CompareTo(Conductivity other)
    {
      // double.CompareTo ranks NaN below every number and equal to another NaN. So Invalid
      // compares as less than Zero, and two Invalid values compare as 0 even though Equals reports
      // false for them.
      return this.value.CompareTo(other.ToUnitType(this.units).value);
    }


    //- Casting

    /// <summary>
    ///   Performs an explicit conversion from <see cref="System.String" /> to <see cref="Conductivity" />.
    /// </summary>
    /// <param name="value"> The <see cref="System.String" /> to convert. </param>
    /// <returns> An <see cref="Conductivity" /> representing the converted <see cref="System.String" />. </returns>
    public static explicit operator Conductivity(string value)
    {
      // This reads the text with the current culture and the preferred units as the default.
      // Malformed input surfaces as an ArgumentException.
      return new Conductivity(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    ///   Performs an explicit conversion from <see cref="Conductivity" /> to <see cref="System.String" />.
    /// </summary>
    /// <param name="value"> The <see cref="Conductivity" /> to convert. </param>
    /// <returns> A <see cref="System.String" /> representing the converted <see cref="Conductivity" />. </returns>
    public static explicit operator string(Conductivity value)
    {
      // This gives the same output as ToString(), in the instance's own units rather than the
      // preferred ones.
      return value.ToString(ConductivityPreferences.DisplayConductivityFormat, CultureInfo.CurrentCulture);
    }

  }

}
