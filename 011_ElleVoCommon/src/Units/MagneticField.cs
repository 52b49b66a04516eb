using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Common.Units
{
  /// <summary>
  /// MagneticField stores the value of a MagneticField quantity
  /// </summary>
  public struct MagneticField : IUnit<MagneticField>, IFormattable, IComparable<MagneticField>, IEquatable<MagneticField>
  {
    #region static information

    /// <summary>
    /// Get/Set the Unit of Measure the MagneticField class will be displayed in
    /// </summary>
    public static MagneticFieldUnit DisplayUoM { 
      set {
        displayUoM = value;
        // DisplayUnit can only be set here, which keeps it in step with DisplayUoM. First throws
        // InvalidOperationException when no entry in MagneticFieldUnits.Units has a matching Code.
        DisplayUnit = MagneticFieldUnits.Units.First(s => s.Code == (int)displayUoM);
      } 
      get => displayUoM;
    }
    public static Unit DisplayUnit { get; private set; }

    /// <summary>
    /// Apply the G or F formatting to the MagneticField class
    /// </summary>
    public static string DisplayFormat { get; set; }

    /// <summary>
    /// Get/Set the MagneticField format
    /// </summary>
    public static string DisplayValueFormat { get; set; }

    /// <summary>
    /// Represents the zero value for a MagneticField.
    /// </summary>
    public readonly static MagneticField Zero = new(0, MagneticFieldUnit.Tesla);

    /// <summary>
    /// Represents the positive infinity value for MagneticField.
    /// </summary>
    public readonly static MagneticField Infinity = new(double.PositiveInfinity, MagneticFieldUnit.Tesla);

    public readonly static MagneticField Invalid = new(double.NaN, MagneticFieldUnit.Tesla);

    public readonly static double InvalidValue = double.NaN;

    /// <summary>
    /// Returns the default unit of measure. 
    /// </summary>
    private readonly static MagneticFieldUnit defaultUoM = MagneticFieldUnit.Tesla;

    /// <summary>
    /// Returns the default formatter of the class. 
    /// </summary>
    private readonly static string defaultFormat = "G";

    /// <summary>
    /// Get the default value format
    /// </summary>
    private readonly static string defaultValueFormat = "#,##0.0";

    /// <summary>
    /// Internal variable to track the class's unit of measure
    /// </summary>
    private static MagneticFieldUnit displayUoM;

    static MagneticField() {
      // Going through the property setter makes DisplayUnit valid before any instance is
      // formatted. The default fields above are initialised before this body runs.
      DisplayUoM = defaultUoM;
      DisplayFormat = defaultFormat;
      DisplayValueFormat = defaultValueFormat;
    }
    #endregion

    /// <summary>
    /// Internal variable to track the instance's unit of measure
    /// </summary>
    private MagneticFieldUnit units;

    /// <summary>
    /// Internal variable to track the instance's magnitude
    /// </summary>
    private double value;

    #region constructors
    /// <summary>
    /// Creates the MagneticField Class from an MagneticField, cloning it.
    /// </summary>
    /// <param name="magneticField"> </param>
    public MagneticField(MagneticField magneticField) {
      value = magneticField.Value;
      units = magneticField.Units;
    }

    /// <summary>
    /// Creates the MagneticField Class using the default unit of measure
    /// </summary>
    /// <param name="value">The magnitude of this instance.</param>
    public MagneticField(double value) {
      this.value = value;
      units = MagneticFieldUnit.Tesla;
    }

    /// <summary>
    /// Creates the MagneticField Class using the default unit of measure
    /// </summary>
    /// <param name="value">The magnitude of this instance.</param>
    public MagneticField(double? value) {
      // Null maps to NaN, so the instance reports IsInvalid.
      this.value = value ?? InvalidValue;
      units = MagneticFieldUnit.Tesla;
    }

    /// <summary>
    /// Creates the MagneticField Class using the specified unit of measure
    /// </summary>
    /// <param name="value">The magnitude of this instance.</param>
    /// <param name="units"></param>
    public MagneticField(double value, MagneticFieldUnit units) {
      this.value = value;
      this.units = units;
    }

    /// <summary>
    /// Readback an MagneticField from an XML element
    /// </summary>
    public static explicit operator MagneticField?(XElement element)
    {
      // Returns null, not an exception, for a null element or any failure while reading it.
      if (element == null) return null;
      try
      {
        return new MagneticField(element);
      }
      catch
      {
        return null;
      }
  }
    public MagneticField (XElement element)
    {
      // Casting a null attribute throws ArgumentNullException. The cast reads the text with
      // XmlConvert, so it does not depend on the culture.
      value = (double)element.Attribute("Value");
      units = element.GetAttributeValue<MagneticFieldUnit>("UoM");
    }

    /// <summary>
    /// Recreates the MagneticField from an XElement, or if error, a default value
    /// </summary>
    public MagneticField (XElement element, MagneticField defaultValue)
    {
      // On any failure both fields are taken from defaultValue. This way a value read before a
      // failed unit read never ends up mixed with default units.
      try {
        value = (double)element.Attribute("Value");
        units = element.GetAttributeValue<MagneticFieldUnit>("UoM");
      } catch {
        value = defaultValue.Value;
        units = defaultValue.units;
      }
    }

    public XElement ToXElement(XName name)
    {
      // XAttribute writes the double with XmlConvert and the unit as the enum's text. This is the
      // form the XElement constructors read back.
      return new XElement(name, new XAttribute("Value", value), new XAttribute("UoM", units));
    }

    /// <summary>
    /// Creates the MagneticField Class using the default culture and default unit of measure
    /// </summary>
    /// <param name="value">The default value in a string format.</param>
    public MagneticField(string value) : this(value, CultureInfo.CurrentCulture) {
    }

    /// <summary>
    /// Creates the MagneticField Class using the default unit of measure
    /// </summary>
    /// <param name="inStr">The default value in a string format.</param>
    /// <param name="culture">The format the input is specified in.</param>
    public MagneticField(string inStr, CultureInfo culture) :
      this(inStr, culture, MagneticField.DisplayUoM) {
    }

    /// <summary>
    /// Creates the MagneticField Class using the specified culter and unit of measure
    /// </summary>
    /// <param name="inStr">The default value in a string format.</param>
    /// <param name="culture">The format the input is specified in.</param>
    /// <param name="defaultUnits">The unit of measure of the imput.</param>
    public MagneticField(string inStr, CultureInfo culture, MagneticFieldUnit defaultUnits) {
      // Blank or null text gives zero in defaultUnits, not Invalid.
      if (string.IsNullOrWhiteSpace(inStr)) {
        value = 0;
        units = defaultUnits;
        return; 
      }
      culture ??= CultureInfo.CurrentCulture;
      try {
        // Group separators are removed before the digit scan. For example, "1,234 nT" in an en-US
        // culture becomes "1234 nT".
        inStr = inStr.Trim().Replace(culture.NumberFormat.NumberGroupSeparator, "");
        // This gives the index of the last digit, and the increment turns it into the length of
        // the numeric prefix. For "12.5 mT" the last digit is at 3, so the number is "12.5" and
        // the unit text is "mT". When there are no digits, -1 becomes 0 and no number is read.
        int numberEndIndex = FindLastNumberIndex(inStr);
        numberEndIndex++;
        if (numberEndIndex > 0) {
          string sNum = inStr.Substring(0, numberEndIndex) ;
          // Text that does not parse gives 0, not NaN, so bad numbers are not reported as Invalid.
          if (!double.TryParse(sNum, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, culture, out value)) {
            value = 0; //Not a valid number, assume 0
          }
        } else {
          value = 0; //If no number found then assume 0            
        }
        string sUnit = inStr.Substring(numberEndIndex).Trim();
        if (string.IsNullOrWhiteSpace(sUnit)) {
          units = defaultUnits; //No unit given, use the default units
        } else if (!MagneticFieldUnits.TryParseMagneticFieldUnit(sUnit, out units)) {
          units = defaultUnits; //Unknown unit, use the default units
        }
      } catch (Exception e) {
        throw new ArgumentException("Invalid magneticField format", e);
      }
    }

    /// <summary>
    /// Returns -1 for null or empty text and for text with no digit. Otherwise it returns the index
    /// of the last digit.
    /// </summary>
    private static int FindLastNumberIndex(string inStr) {
      if (string.IsNullOrEmpty(inStr)) {
        return -1;
      }
      for (int i = inStr.Length - 1; i >= 0; i--) {
        if (char.IsDigit(inStr[i])) {
          return i;
        }
      }
      return -1;
    }
    #endregion

    /// <summary>
    /// The current instance's value.
    /// </summary>
    public double Value {
      get { return this.value; }
      private set { this.value = value; }
    }

    /// <summary>
    /// The units of measurement for the current instance.
    /// </summary>
    public MagneticFieldUnit Units {
      get { return this.units; }
      private set { this.units = value; }
    }

    /// <summary>
    /// Returns if the current object is zero
    /// </summary>
    public bool IsEmpty {
      // This is true only for an exact zero. NaN and infinity are not empty.
      get { return value == 0; }
    }

    /// <summary>
    /// Returns if the MagneticField is Infinite
    /// </summary>
    public bool IsInfinity {
      get { return double.IsInfinity(this.value); }
    }

    /// <summary>
    /// Returns if the MagneticField is Invalid (i.e. NaN)
    /// </summary>
    public bool IsInvalid {
      get { return double.IsNaN(this.value); }
    }

    /// <summary>
    /// Returns if the MagneticField is Valid (i.e. NOT NaN)
    /// </summary>
    public bool IsValid =>  !IsInvalid;

    /// <summary>
    /// Returns the MagneticField value of the class in teslas
    /// </summary>
    public double Tesla {
      // Each read converts again. Nothing is cached.
      get {return ToTesla().Value;}
    }

  /// <summary>
  /// Returns the MagneticField value of the class in milliteslas
  /// </summary>
  public double MilliTesla {
      get {return ToMilliTesla().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in microteslas
    /// </summary>
    public double MicroTesla {
      get {return ToMicroTesla().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in nanoteslas
    /// </summary>
    public double NanoTesla {
      get {return ToNanoTesla().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in picoteslas
    /// </summary>
    public double PicoTesla {
      get {return ToPicoTesla().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in kiloteslas
    /// </summary>
    public double KiloTesla {
      get {return ToKiloTesla().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in megateslas
    /// </summary>
    public double MegaTesla {
      get {return ToMegaTesla().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in gauss
    /// </summary>
    public double Gauss {
      get {return ToGauss().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in milligauss
    /// </summary>
    public double MilliGauss {
      get {return ToMilliGauss().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in microgauss
    /// </summary>
    public double MicroGauss {
      get {return ToMicroGauss().Value;}
    }

    /// <summary>
    /// Returns the MagneticField value of the class in nanogauss
    /// </summary>
    public double NanoGauss {
      get {return ToNanoGauss().Value;}
    }

    /// <summary>
    /// Returns the available MagneticField units of measure
    /// </summary>
    public static IEnumerable<Tuple<MagneticFieldUnit, string, string>> MagneticFieldUnitOfMeasureOptions {
      get {return MagneticFieldUnits.MagneticFieldUnitOfMeasureOptions;}
    }

    #region public functions
    /// <summary>
    /// Returns a new MagneticField rounded to the specified number of decimals
    /// </summary>
    /// <param name="decimals">The number of decimal places in the return value (Integer).</param>
    /// <returns></returns>
    public MagneticField Round(int decimals) {
      // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4 at 0
      // decimals. The unit is unchanged.
      return new MagneticField(Math.Round(value, decimals), this.Units);
    }

    /// <summary>
    /// Returns a new MagneticField object of the specified unit of measure
    /// </summary>
    public MagneticField ToUnitType (Unit unit) {
      return MagneticFieldUnits.ToUnitType(this, unit);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in teslas
    /// </summary>
    public MagneticField ToTesla() {
      return ToUnitType(MagneticFieldUnit.Tesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in milliteslas
    /// </summary>
    public MagneticField ToMilliTesla() {
      return ToUnitType(MagneticFieldUnit.MilliTesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in microteslas
    /// </summary>
    public MagneticField ToMicroTesla() {
      return ToUnitType(MagneticFieldUnit.MicroTesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in nanoteslas
    /// </summary>
    public MagneticField ToNanoTesla() {
      return ToUnitType(MagneticFieldUnit.NanoTesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in picoteslas
    /// </summary>
    public MagneticField ToPicoTesla() {
      return ToUnitType(MagneticFieldUnit.PicoTesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in kiloteslas
    /// </summary>
    public MagneticField ToKiloTesla() {
      return ToUnitType(MagneticFieldUnit.KiloTesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in megateslas
    /// </summary>
    public MagneticField ToMegaTesla() {
      return ToUnitType(MagneticFieldUnit.MegaTesla);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in gauss
    /// </summary>
    public MagneticField ToGauss() {
      return ToUnitType(MagneticFieldUnit.Gauss);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in milligauss
    /// </summary>
    public MagneticField ToMilliGauss() {
      return ToUnitType(MagneticFieldUnit.MilliGauss);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in microgauss
    /// </summary>
    public MagneticField ToMicroGauss() {
      return ToUnitType(MagneticFieldUnit.MicroGauss);
    }

    /// <summary>
    /// Returns a new MagneticField class that is expressed in nanogauss
    /// </summary>
    public MagneticField ToNanoGauss() {
      return ToUnitType(MagneticFieldUnit.NanoGauss);
    }

    /// <summary>
    /// Returns a MagneticField instance of the current class in the specified unit of measure
    /// </summary>
    public MagneticField ToUnitType(MagneticFieldUnit unitType) {
      return MagneticFieldUnits.ToUnitType(this, unitType);
    }

    /// <summary>
    /// Returns a string representation of the current instance using the default unit of measure.
    /// </summary>
    public string ToString(string format) {
      return ToString(format, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Returns a string representation of the current instance using the default unit of measure and the specified format.
    /// </summary>
    /// <param name="format">One of the formatting strings.</param>
    /// <param name="formatProvider">The CultureInfo used by the ToString function.</param>
    public string ToString(string format, IFormatProvider formatProvider) {
      // A null provider falls back to the current culture. A non-null provider that is not a
      // CultureInfo throws InvalidCastException here.
      CultureInfo culture = (CultureInfo)formatProvider;
      if (culture == null) culture = CultureInfo.CurrentCulture;
      // Infinities and NaN return before any format is applied, so they are printed without a
      // unit. NaN always shows as "--".
      if (double.IsPositiveInfinity(value)) {
        return culture.NumberFormat.PositiveInfinitySymbol;
      } else if (double.IsNegativeInfinity(value)) {
        return culture.NumberFormat.NegativeInfinitySymbol;
      } else if (double.IsNaN(value)) {
        return "--";
      }
      //If formatting is null or 0 length then used the classes default format
      if (string.IsNullOrEmpty(format)) {
        format = MagneticField.DisplayFormat;
      }
      // Upper-casing makes "g" and "G" match the check below. It also turns a lower-case "u" into
      // the U placeholder.
      format = format.ToUpper(CultureInfo.InvariantCulture);
      // Any format starting with G gets the number, one space and the unit symbol.
      if (format.StartsWith("G")) {
        return value.ToString(format, culture) + " " + MagneticFieldUnits.GetSymbol(units);
      }

      // Custom formats format the number first. A U is not a numeric format specifier, so it
      // passes through as literal text and is then swapped for the unit text below.
      format = this.Value.ToString(format, culture);
      int iU = format.IndexOf("U");
      if (iU > -1) {
        int L = format.LastIndexOf("U");
        // The span runs from the first U to the last U. A span of 1 gets the symbol and a span of
        // 2 gets the name. Any other span, such as "U x U" (5 chars), is left as literal text. For
        // example, "#,##0.0 U" gives "1,234.5 " followed by the symbol.
        switch (format.Substring(iU, L - iU + 1).Length) {
          case 1:
            format = format.Replace("U", MagneticFieldUnits.GetSymbol(units));
            break;
          case 2:
            format = format.Replace("UU", MagneticFieldUnits.GetName(units));
            break;
        }
      }
      return format;
    }
    #endregion

    #region Display Methods
    public string ToMagneticFieldDisplayString() {
      // The value is converted to DisplayUoM first, so the text shows the display unit rather than
      // the stored one.
      return ToUnitType(MagneticField.DisplayUoM).ToString(DisplayFormat);
    }

    public string ToMagneticFieldDisplayValueString() {
      // The default DisplayValueFormat has no U, so only the number is shown. For example, 1234.56
      // gives "1,234.6" in en-US.
      return ToUnitType(MagneticField.DisplayUoM).ToString(DisplayValueFormat);
    }

    #endregion    

    #region Unit Informational Methods
    /// <summary>
    /// Returns the Name property of the current units of measure as a string.
    /// </summary>
    public string MagneticFieldUnitName() {
      return MagneticFieldUnits.GetName(this.Units);
    }

    /// <summary>
    /// Returns the Symbol property of the current units of measure as a string.
    /// </summary>
    public string MagneticFieldUnitAbbreviation() {
      return MagneticFieldUnits.GetSymbol(this.Units);
    }

    #endregion

    #region Object Overriden Methods
    /// <summary>
    /// Returns whether an object is equal to this MagneticField.
    /// </summary>
    /// <param name="obj">Object to compare to this MagneticField.</param>
    public override bool Equals (object obj) {
      if (obj is MagneticField) {
        return this.Equals((MagneticField)obj);
      }
      // For a null or a non-MagneticField object, ValueType.Equals returns false.
      return base.Equals(obj);
    }

    /// <summary>
    /// Returns the hash code for this MagneticField.
    /// </summary>
    public override int GetHashCode() {
      return this.Tesla.GetHashCode();
    }
    #endregion

    #region Static Methods
    public static MagneticField Parse(string value) {
      // This uses the current culture and DisplayUoM as the default units.
      return new MagneticField(value);
    }

    public static MagneticField Parse(string value, CultureInfo culture) {
      return new MagneticField(value, culture);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of  teslas.
    /// </summary>
    /// <param name="value">The magnitude, in teslas.</param>
    public static MagneticField FromTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.Tesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of milliteslas.
    /// </summary>
    /// <param name="value">The magnitude, in milliteslas.</param>
    public static MagneticField FromMilliTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.MilliTesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of microteslas.
    /// </summary>
    /// <param name="value">The magnitude, in microteslas.</param>
    public static MagneticField FromMicroTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.MicroTesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of nanoteslas.
    /// </summary>
    /// <param name="value">The magnitude, in nanoteslas.</param>
    public static MagneticField FromNanoTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.NanoTesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of picoteslas.
    /// </summary>
    /// <param name="value">The magnitude, in picoteslas.</param>
    public static MagneticField FromPicoTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.PicoTesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of kiloteslas.
    /// </summary>
    /// <param name="value">The magnitude, in kiloteslas.</param>
    public static MagneticField FromKiloTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.KiloTesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of megateslas.
    /// </summary>
    /// <param name="value">The magnitude, in megateslas.</param>
    public static MagneticField FromMegaTesla(double value) {
      return new MagneticField(value, MagneticFieldUnit.MegaTesla);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of gauss.
    /// </summary>
    /// <param name="value">The magnitude, in gauss.</param>
    public static MagneticField FromGauss(double value) {
      return new MagneticField(value, MagneticFieldUnit.Gauss);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of milligauss.
    /// </summary>
    /// <param name="value">The magnitude, in milligauss.</param>
    public static MagneticField FromMilliGauss(double value) {
      return new MagneticField(value, MagneticFieldUnit.MilliGauss);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of microgauss.
    /// </summary>
    /// <param name="value">The magnitude, in microgauss.</param>
    public static MagneticField FromMicroGauss(double value) {
      return new MagneticField(value, MagneticFieldUnit.MicroGauss);
    }

    /// <summary>
    /// Returns an MagneticField representing the specified value of nanogauss.
    /// </summary>
    /// <param name="value">The magnitude, in nanogauss.</param>
    public static MagneticField FromNanoGauss(double value) {
      return new MagneticField(value, MagneticFieldUnit.NanoGauss);
    }

    /// <summary>
    /// Creates a new MagneticField object using a specific unit of measure type and value.
    /// </summary>
    /// <param name="value">The value, in the unit of measure=unit.</param>
    /// <param name="unit">The measurement unit of the passed value.</param>
    /// <returns></returns>
    public static MagneticField FromUnit(double? value, Unit unit) {
      // A null value gives Invalid, which is NaN in tesla. Otherwise the unit's Code is cast
      // straight to MagneticFieldUnit.
      return value != null ? new MagneticField((double)value, (MagneticFieldUnit)unit.Code) : MagneticField.Invalid;
    }

    /// <summary>
    /// Creates a new MagneticField object using a specific unit of measure
    /// type and value.
    /// </summary>
    /// <param name="value">The value, in the unit of measure type.</param>
    /// <param name="unit">The measurement unit of the passed value.</param>
    public static MagneticField FromUoM(double value, MagneticFieldUnit unit) {
      return new MagneticField(value, unit);
    }

    /// <summary>
    /// Converts a string to a MagneticFieldUnit type.
    /// </summary>
    /// <param name="value">A string to be converted into a MagneticFieldUnit instance.</param>
    /// <returns>Returns a MagneticFieldUnit instance.</returns>
    public static MagneticFieldUnit ParseMagneticFieldUnit(string value) {
      // Enum.Parse is case-sensitive and accepts member names or numeric text. It throws
      // ArgumentException otherwise. Unit symbols are not recognised here, unlike the string
      // constructor.
      return (MagneticFieldUnit)Enum.Parse(typeof(MagneticFieldUnit), value);
    }
    #endregion

    #region Operators

    /// <summary>
    /// Addition operator
    /// </summary>
    public static MagneticField operator + (MagneticField left, MagneticField right) {
      return left.Add(right);
    }

    /// <summary>
    /// Subtraction operator
    /// </summary>
    public static MagneticField operator -(MagneticField left, MagneticField right) {
      return left.Subtract(right);
    }

    public static MagneticField operator *(MagneticField left, MagneticField right) {
      return left.Multiply(right);
    }

    public static MagneticField operator /(MagneticField left, MagneticField right) {
      return left.Divide(right);
    }

    public static bool operator < (MagneticField left, MagneticField right) {
      return left.CompareTo(right) < 0;
    }

    /// <summary>
    /// <= operator
    /// </summary>
    public static bool operator <= (MagneticField left, MagneticField right) {
      // This is also true whenever Equals matches, and Equals goes through RealExtensions.EQ
      // rather than an exact comparison.
      return left.CompareTo(right) < 0 || left.Equals(right);
    }

    /// <summary>
    /// Equal comparison operator
    /// </summary>
    public static bool operator == (MagneticField left, MagneticField right) {
      if (object.ReferenceEquals(left, right)) {
        return true;
      }

      if (((object)left == null) || ((object)right == null))
      {
          return false;
      }
      return left.Equals(right);
    }

    /// <summary>
    /// Not Equal comparison operator
    /// </summary>
    public static bool operator !=(MagneticField left, MagneticField right) {
      return !(left == right);
    }

    /// <summary>
    /// >= operator
    /// </summary>
    public static bool operator >=(MagneticField left, MagneticField right) {
      // This is also true whenever Equals matches, as with <=.
      return left.CompareTo(right) > 0 || left.Equals(right);
    }

    /// <summary>
    /// Greater than operator
    /// </summary>
    public static bool operator >(MagneticField left, MagneticField right) {
      return left.CompareTo(right) > 0;
    }


    /// <summary>
    /// Add the specified value to this MagneticField and return the sum.
    /// </summary>
    public MagneticField Add(MagneticField value) {
      // The right operand is converted into the left operand's units, and the result keeps the
      // left's units. For example, 1 T + 500 mT gives 1.5 T.
      return new MagneticField(this.Value + value.ToUnitType(this.Units).Value, this.Units);
    }

    /// <summary>
    /// The double is taken to be in this instance's units.
    /// </summary>
    public MagneticField Add(double value) {
      return new MagneticField(this.Value + value, this.Units);
    }

    public MagneticField Subtract(MagneticField value) {
      return new MagneticField(this.Value - value.ToUnitType(this.Units).Value, this.Units);
    }

    public MagneticField Subtract(double value) {
      return new MagneticField(this.Value - value, this.Units);
    }

    public MagneticField Multiply(MagneticField value) {
      return new MagneticField(this.Value * value.ToUnitType(this.units).Value, this.Units);
    }

    public MagneticField Multiply(double value) {
      return new MagneticField(this.Value * value, this.Units);
    }

    public MagneticField Divide(MagneticField value) {
      // Dividing by zero follows IEEE rules and gives infinity or NaN, not an exception.
      return new MagneticField(this.Value / value.ToUnitType(this.units).Value, this.Units);
    }

    public MagneticField Divide(double value) {
      return new MagneticField(this.Value / value, this.Units);
    }

    public MagneticField Increment() {
      // The step is one of the current unit. For example, 5 mT becomes 6 mT.
      return new MagneticField(this.Value + 1, this.Units);
    }

    public MagneticField Decrement() {
      return new MagneticField(this.Value - 1, this.Units);
    }

    public bool IsLessThan(MagneticField value) {
      return this.CompareTo(value) < 0;
    }

    public bool IsLessThanOrEqualTo(MagneticField value) {
      return (this.CompareTo(value) < 0) ||
             this.Equals(value);
    }

    public bool IsGreaterThan(MagneticField value) {
      return this.CompareTo(value) > 0;
    }

    public bool IsGreaterThanOrEqualTo(MagneticField value) {
      return (this.CompareTo(value) > 0) ||
             this.Equals(value);
    }
    #endregion

    #region Explicit Conversions
    public static explicit operator MagneticField (string value) {
      return new MagneticField(value, CultureInfo.CurrentCulture);
    }

    public static explicit operator string (MagneticField value) {
      // The value stays in its own units. Only the DisplayFormat is applied, with no conversion to
      // DisplayUoM.
      return value.ToString(DisplayFormat, CultureInfo.CurrentCulture);
    }
    #endregion

    #region IEquatable<MagneticField> Members
    public bool Equals(MagneticField other) {
      // The other value is converted into this instance's units before the comparison through
      // RealExtensions.EQ.
      return Value.EQ(other.ToUnitType(this.units).Value, (RealExtensions.Epsilon)1e-15);
    }

    public bool Equals(MagneticField other, int decimals) {
      _ = other.ToUnitType(this.units).Value;
      // Both sides are rounded in this instance's units. With 2 decimals, 1.234 and 1.2349 both
      // round to 1.23 and compare equal.
      return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
    }
    #endregion

    #region IComparable<MagneticField> Members
    ///<summary>                                                                
    ///Compares this instance to a specified object and returns an integer    
    ///that indicates whether the value of this instance is less than,        
    ///equal to, or greater than the value of the specified object.
    ///</summary>                                                                
    public int CompareTo(MagneticField other) {
      // double.CompareTo places NaN below every value, including negative infinity, and treats two
      // NaNs as equal.
      return this.value.CompareTo(other.ToUnitType(this.units).Value);
    }
    #endregion

  }
}
