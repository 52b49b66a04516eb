using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
	/// <summary>
	/// Force quantity
	/// </summary>
	[DataContract]
	public struct Force : IUnit<Force>, IFormattable, IComparable<Force>, IEquatable<Force>
	{
		/// <summary>
		/// Invalid value
		/// </summary>
		public static readonly double InvalidValue = double.NaN;

		// Default unit setting
		public static ForceUnit BaseUnit { get; } = ForceUnit.N;

		// All unit types
		public static ForceUnit[] AllUnits { get; } = 
			Enum.GetValues(typeof(ForceUnit))
				.Cast<ForceUnit>()
				.ToArray();

		// Quantity and unit of per values
		private ForceUnit units;
		private double value;

		// Predefined values
		public static Force Zero { get; } = new Force(0, Force.BaseUnit);
		/// <summary>
		/// Invalid is the only predefined NaN value. IsInvalid and Equals treat every NaN force as
		/// this value.
		/// </summary>
		public static Force Invalid { get; } = new Force(double.NaN, Force.BaseUnit);
		public static Force PositiveInfinity { get; } = new Force(double.PositiveInfinity, Force.BaseUnit);
		public static Force NegativeInfinity { get; } = new Force(double.NegativeInfinity, Force.BaseUnit);

		#region Factory Constructors


		/// <summary>
		/// Converts a double value directly to its corresponding quantity in the given unit
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <param name="unit">A Unit object</param>
		/// <returns>The converted value</returns>
		public static Force FromUnit(double value, Unit unit) => new Force(value, (ForceUnit)unit.Code);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity in the given unit
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <param name="unit">A Unit object</param>
		/// <returns>The converted value</returns>
		public static Force FromUnit(double? value, Unit unit) => 
			value == null ? Invalid : new Force(value.Value, (ForceUnit)unit.Code);
		

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		public Force(Force force)
		{
			this.value = force.Value;
			this.units = force.Units;
		}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="value">Value of the quantity</param>
		public Force(double value) :
			this(value, ForceUnit.N)
		{
		}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="value">Value of the quantity</param>
		public Force(double? value) :
			this(value ?? InvalidValue, ForceUnit.N)
		{
		}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="value">Value of the quantity</param>
		/// <param name="units">Unit of measure for this quantity</param>
		public Force(double value, ForceUnit units)
		{
			this.value = value;
			this.units = units;
		}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="xElement">Xml Element to deserialize</param>
		public Force(XElement xElement)
		{
			// A missing Value attribute makes the explicit double cast throw, and the text is read
			// in XML invariant format, matching what ToXElement writes. That includes "NaN" and
			// "INF".
			this.value = (double)xElement.Attribute("Value");
			this.units = xElement.GetAttributeValue<ForceUnit>("UoM");
		}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="xElement">Xml Element to deserialize</param>
		/// <param name="defaultValue">Default value to return if xElement is null</param>
		public Force(XElement xElement, Force defaultValue)
		{
			// Any failure, including a null element or a missing or bad attribute, yields
			// defaultValue instead of throwing.
			try
			{
				this.value = (double)xElement.Attribute("Value");
				this.units = xElement.GetAttributeValue<ForceUnit>("UoM");
			}
			catch
			{
				this.value = defaultValue.Value;
				this.units = defaultValue.units;
			}
		}

		/// <summary>
		/// Explicit operator for Deserializing a nullable quantity
		/// </summary>
		/// <param name="element">Xml element to be converted</param>
		public static explicit operator Force?(XElement element)
		{
			// A null element maps to a null Force? rather than to Invalid.
			if (element == null)
			{
				return null;
			}

			// A malformed element also maps to null, so callers cannot tell it from a missing
			// element.
			try
			{
				return new Force(element);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Serialize to Xml Element
		/// </summary>
		/// <param name="name">Xml element name</param>
		/// <returns>XElement to be serialized</returns>
		public XElement ToXElement(XName name) => 
			new XElement(
				name,
				new XAttribute("Value", this.value),
				new XAttribute("UoM", this.units));

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="value">A string representation of force</param>
		public Force(string value) :
			this(value, CultureInfo.CurrentCulture)
		{}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="inStr">A string representation of force</param>
		public Force(string inStr, CultureInfo culture) :
			this(inStr, culture, ForcePreferences.DisplayForceUoM)
		{}

		/// <summary>
		/// Constructs a new Force
		/// </summary>
		/// <param name="inStr">A string representation of the numeric value</param>
		/// <param name="culture">Culture information</param>
		public Force(string inStr, CultureInfo culture, ForceUnit defaultUnits)
		{
			// Null, empty or whitespace text gives zero in defaultUnits, not Invalid.
			if (string.IsNullOrWhiteSpace(inStr))
			{
				// Whitespace input stops here, before the culture is resolved, so a null culture
				// is never touched.
				value = 0.0;
				this.units = defaultUnits;
				return;
			}

			// The culture must be resolved before the trim and scan below, which read its
			// NumberFormat.
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			try
			{
				// Group separators are removed before scanning, so "1,250 kN" reads as 1250 in a
				// culture whose group separator is ",".
				inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");

				int i = 0;
				// Scans the leading numeric run made of digits and the culture's sign and
				// separator characters, stopping at the first other character. An exponent such as
				// "1.5E3" stops at "E", so "E3" becomes part of the unit text.
				while (i < inStr.Length)
				{
					char c = inStr[i];
					if (
						(c >= '0' && c <= '9')
					)
						i++;
					else
					{
						// Each character is compared as a one-character string, so multi-character
						// culture signs or separators never match and end the numeric run.
						string s = "" + c;
						if (
							s == culture.NumberFormat.NegativeSign ||
							s == culture.NumberFormat.PositiveSign ||
							s == culture.NumberFormat.NumberGroupSeparator ||
							s == culture.NumberFormat.NumberDecimalSeparator 
						)
							i++;
						else break;
					}
				}

				// i is 0 when the text starts with a non-numeric character. For example, "KN"
				// gives 0 in kilonewtons.
				if (i > 0)
				{
					// An unparsable run such as "-" or "1.2.3" gives 0 rather than an exception.
					if (!double.TryParse(inStr.Substring(0, i), NumberStyles.Float | NumberStyles.AllowThousands, culture, out double d))
					{
						d = 0.0;
					}
					value = d;
				}
				else
				{
					value = 0.0;
				}

				// The remainder after the number is the unit text. For example, "12.5 KN" leaves
				// "KN", which is lower-cased before the lookup.
				string sUnits = inStr.Substring(i).Trim();
				if (string.IsNullOrWhiteSpace(sUnits))
				{
					this.units = defaultUnits;
				}
				else if (!ForceUnits.TryParseForceUnit(sUnits.ToLower(), out units))
				{
					// An unrecognised unit falls back to defaultUnits without error. The value
					// parsed from the number is kept.
					this.units = defaultUnits;
				}
			}
			catch (Exception ex)
			{
				// Any failure during parsing surfaces as ArgumentException, with the cause as the
				// inner exception.
				throw new ArgumentException("Invalid force format", ex);
			}
		}
		#endregion



		#region Functional Methods 

		/// <summary>
		/// Gets the Force value
		/// </summary>
		[DataMember(Name="Value")]
		public double Value
		{
			get { return this.value; }
			private set { this.value = value; }
		}

		/// <summary>
		/// Gets or sets the unit in which this Force is measured
		/// </summary>
		[DataMember(Name="Unit")]
		public ForceUnit Units
		{
			get { return units; }
			private set { units = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the Force value is absolute zero 
		/// </summary>
		public bool IsEmpty => this.value == 0.0;

		/// <summary>
		/// Gets a value indicating whether the Force value is infinity 
		/// </summary>
		public bool IsInfinity => double.IsInfinity(this.value);

		/// <summary>
		/// Gets a value indicating whether the Force value is not a number 
		/// </summary>
		public bool IsInvalid => double.IsNaN(this.value);

		/// <summary>
		/// Gets a value indicating whether the Force value is a number 
		/// </summary>
		public bool IsValid => !(IsInvalid);

		/// <summary>
		/// Gets the value of this instance in Newtons 
		/// </summary>
		public double Newtons => ToNewton().Value;

		/// <summary>
		/// Gets the value of this instance in Kilonewtons 
		/// </summary>
		public double KiloNewtons => ToKiloNewton().Value;

		/// <summary>
		/// Gets the value of this instance in Kilograms of Force 
		/// </summary>
		public double KilogramsForce => ToKilogramsForce().Value;

		/// <summary>
		/// Gets the value of this instance in Pounds of Force 
		/// </summary>
		public double PoundsForce => ToPound().Value;

		/// <summary>
		/// Gets the value of this instance in Pound 
		/// </summary>
		public double Pounds => PoundsForce;

		/// <summary>
		/// Gets the value of this instance in Metric Tons of Force 
		/// </summary>
		public double TonsForce => ToTonsForce().Value;

		/// <summary>
		/// Enumerable of valid force unit of measure options ordered by unit description
		/// </summary>
		public static IEnumerable<Tuple<ForceUnit, string, string>> ForceUnitOfMeasureOptions => ForceUnits.ForceUnitOfMeasureOptions;

		#endregion

		#region Methods

		/// <summary>
		/// Rounds the value to the specified number of decimal digits
		/// </summary>
		/// <param name="decimals">A value between 0 and 15, that specified the number of decimal digits to return</param>
		/// <returns>A value rounded to the specified number of decimal digits</returns>
		public Force Round(int decimals) => new Force(Math.Round(value, decimals), units);
		/// <summary>
		/// Returns this quantity in Pound
		/// </summary>
		public Force ToPound() => this.ToUnitType(ForceUnit.LBF);

		/// <summary>
		/// Returns this quantity in Kilograms of Force
		/// </summary>
		public Force ToKilogramsForce() => this.ToUnitType(ForceUnit.KGF);

		/// <summary>
		/// Returns this quantity in Kilonewtons
		/// </summary>
		public Force ToKiloNewton() => this.ToUnitType(ForceUnit.KN);

		/// <summary>
		/// Returns this quantity in Newtons
		/// </summary>
		public Force ToNewton() => this.ToUnitType(ForceUnit.N);

		/// <summary>
		/// Returns this quantity in Metric Tons of Force
		/// </summary>
		public Force ToTonsForce() => this.ToUnitType(ForceUnit.T);

		/// <summary>
		/// Returns this quantity in a unit of your choosing
		/// </summary>
		/// <param name="unitType">A ForceUnit representing the new unit</param>
		public Force ToUnitType(ForceUnit unitType) => ForceUnits.ToUnitType(this, unitType);

		/// <summary>
		/// Returns this quantity in a unit of your choosing
		/// </summary>
		/// <param name="unitType">A Unit representing the new unit</param>
		public Force ToUnitType(Unit unitType) => ForceUnits.ToUnitType(this, unitType);

		public string ToString(string format)
		{
			return this.ToString(format, CultureInfo.CurrentCulture);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			// formatProvider must be a CultureInfo or null; any other provider throws
			// InvalidCastException at this cast.
			CultureInfo culture = (CultureInfo)formatProvider;
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			// Infinities return the culture's symbol alone, with no unit, whatever the format.
			if (double.IsPositiveInfinity(this.value))
			{
				return culture.NumberFormat.PositiveInfinitySymbol;
			}

			if (double.IsNegativeInfinity(this.value))
			{
				return culture.NumberFormat.NegativeInfinitySymbol;
			}
			// NaN always displays as "--", whatever the culture and format.
			if (double.IsNaN(this.value))
				return "--";

			if ((format == null) || (format.Length == 0))
			{
				format = ForcePreferences.DisplayForceFormat;
			}

			// Upper-casing lets "g", "v" and "u" act like "G", "V" and "U". It also turns
			// lower-case standard specifiers such as "e" into "E".
			format = format.ToUpper(CultureInfo.InvariantCulture);

			// handles general format string formatting rules
			if (String.Compare(format, "G", true, culture) == 0)
			{
				// "G" expands to a grouped pattern with two decimals followed by the unit symbol.
				format = "#,##0.00 U";
			}

			// handles custom ASCII alias strings
			format = format.Replace(@"V", "0");
			

			// "U" is not a numeric format specifier, so double.ToString copies it through as
			// literal text, and it is replaced after formatting. For example, "0.00 U" with 12.5
			// kN gives "12.50 " followed by the kN symbol.
			format = this.Value.ToString(format, culture);

			int i1 = format.IndexOf("U");
			if (i1 > -1)
			{
				int i2 = format.LastIndexOf("U");

				// Only a single "U", or a single adjacent "UU" pair, is replaced. The span runs
				// from the first to the last "U", so Us separated by other text stay literal.
				if (format.Substring(i1, i2 - i1 + 1).Length == 1)
				{
					format = format.Replace(@"U", ForceUnits.GetUnitOfMeasureSymbol(this.units));
				}
				else if (format.Substring(i1, i2 - i1 + 1).Length == 2)
				{
					// "UU" gives the unit name where a single "U" gives the symbol.
					format = format.Replace(@"UU", ForceUnits.GetUnitOfMeasureName(this.units));
				}
			}

			return format;
		}

		/// <summary>
		/// The value is converted to the preferred display unit, so it changes when that preference
		/// changes.
		/// </summary>
		public double DisplayValue => ToUnitType(ForcePreferences.DisplayForceUoM).Value;

		public string ToForceDisplayString()
		{
			return ToUnitType(ForcePreferences.DisplayForceUoM).ToString(ForcePreferences.DisplayForceFormat);
		}

		public string ToForceDisplayValueString()
		{
			return ToUnitType(ForcePreferences.DisplayForceUoM).ToString(ForcePreferences.DisplayForceValueFormat);
		}

		public string ToForceDisplayValueCsvString()
		{
			// Removes every ',' character, so the field never contains the CSV column delimiter.
			return ToUnitType(ForcePreferences.DisplayForceUoM).ToString(ForcePreferences.DisplayForceValueFormat, CultureInfo.InvariantCulture).Replace(",","");
		}

		/// <summary>
		/// Determines whether the specified object is equal to this instance 
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (obj is Force)
			{
				return this.Equals((Force)obj);
			}
			// For any object other than Force, ValueType.Equals returns false.
			return base.Equals(obj);
		}

		/// <summary>
		/// Returns a hash code for this instance 
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The hash is taken from the value in newtons rather than the stored value, because
			// Equals compares across units.
			return this.ToNewton().Value.GetHashCode();
		}

		/// <summary>
		/// Returns a string that represents the value of this instance 
		/// </summary>
		/// <returns>A string that represents the value of this instance</returns>
		public override string ToString()
		{
			return this.ToString(ForcePreferences.DisplayForceFormat, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts the specified string representation of a real number to its Force equivalent 
		/// </summary>
		/// <param name="value">A string representation of a number</param>
		/// <returns>A new Force object</returns>
		public static Force Parse(string value)
		{
			return new Force(value);
		}

		/// <summary>
		/// Converts the specified string representation of a real number to its Force equivalent 
		/// </summary>
		/// <param name="value">A string representation of a number</param>
		/// <param name="culture">Culture information</param>
		/// <returns>A new Force object</returns>
		public static Force Parse(string value, CultureInfo culture)
		{
			return new Force(value, culture);
		}

		/// <summary>
		/// Converts a double value directly to its corresponding quantity in the given unit
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <param name="unit">A ForceUnit</param>
		/// <returns>The converted value</returns>
		public static Force FromUnit(double value, ForceUnit unit) => new Force(value, unit);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Newtons)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromNewton(double value) => new Force(value, ForceUnit.N);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Newtons)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromNewton(double? value) =>
			value == null ? Invalid : new Force(value.Value, ForceUnit.N);
		
		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Kilonewtons)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromKiloNewton(double value) => new Force(value, ForceUnit.KN);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Kilonewtons)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromKiloNewton(double? value) =>
			value == null ? Invalid : FromKiloNewton(value.Value);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Kilograms)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromKilogramsForce(double value) => new Force(value, ForceUnit.KGF);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Pounds)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromPound(double value) => new Force(value, ForceUnit.LBF);

		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Metric Tons of Force)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromMetricTonForce(double value) => new Force(value, ForceUnit.T);
		
		/// <summary>
		/// Converts a double value directly to its corresponding quantity using its base unit (Kip)
		/// </summary>
		/// <param name="value">A numerical quantity</param>
		/// <returns>The converted value</returns>
		public static Force FromKips(double value) => new Force(value, ForceUnit.Kip);
		
		/// <summary>
		/// Converts string enum representation of ForceUnit to its corresponding enum equivalent
		/// </summary>
		/// <param name="value">The string enum representation</param>
		/// <returns>The corresponding ForceUnit</returns>
		public static ForceUnit ParseForceUnit(string value) => (ForceUnit)Enum.Parse(typeof(ForceUnit), value);

		/// <summary>
		/// Add one Force to another 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static Force operator +(Force left, Force right)
		{
			// The result keeps the left operand's unit. The right operand is converted into that
			// unit first.
			return left.Add(right);
		}

		/// <summary>
		/// Subtract one Force from another 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static Force operator -(Force left, Force right)
		{
			// The result keeps the left operand's unit. The right operand is converted into that
			// unit first.
			return left.Subtract(right);
		}

		/// <summary>
		/// Multiplies the current instance by another 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static Force operator *(Force left, Force right)
		{
			// The right operand's value is converted into the left's unit and multiplied, and the
			// product keeps the left unit. For example, 2 kN * 3 kN gives 6 kN.
			return left.Multiply(right);
		}

		/// <summary>
		/// Multiplies the current instance by another 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static Force operator *(Force left, double right)
		{
			return left.Multiply(right);
		}

		/// <summary>
		/// Divides the current instance by another 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static Force operator /(Force left, Force right)
		{
			// The right operand is converted into the left's unit, and the ratio keeps that unit.
			// For example, 6 kN / 2000 N gives 3 kN. A zero divisor gives infinity, or NaN when 0
			// is divided by 0.
			return left.Divide(right);
		}

		/// <summary>
		/// Determines whether the Force value of the left operand is smaller than the right operand 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator <(Force left, Force right)
		{
			// CompareTo converts the right operand into the left's unit first. NaN orders below
			// every number under double.CompareTo, so Invalid < Zero is true.
			return left.CompareTo(right) < 0;
		}

		/// <summary>
		/// Determines whether the Force value of the left operand is smaller than or equal to the right operand 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator <=(Force left, Force right)
		{
			// Built from CompareTo plus Equals, so two invalid forces satisfy <= through the
			// Equals rule.
			return left.CompareTo(right) < 0 || left.Equals(right);
		}

		/// <summary>
		/// Determines whether the Force value of the left operand is equal to the right operand 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator ==(Force left, Force right)
		{
			if (ReferenceEquals(left, right))
			{
				return true;
			}

			if ((object)left == null || (object)right == null)
			{
				return false;
			}

			// The result always comes from Equals(Force), so the cross-unit and NaN rules there
			// apply to ==.
			return left.Equals(right);
		}

		/// <summary>
		/// Determines whether the Force value of the left operand is not equal to the right operand 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator !=(Force left, Force right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Determines whether the Force value of the left operand is greater than or equal to the right operand 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator >=(Force left, Force right)
		{
			// Built from CompareTo plus Equals, so two invalid forces satisfy >= through the
			// Equals rule.
			return left.CompareTo(right) > 0 || left.Equals(right);
		}

		/// <summary>
		/// Determines whether the Force value of the left operand is greater than the right operand 
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool operator >(Force left, Force right)
		{
			return left.CompareTo(right) > 0;
		}

		/// <summary>
		/// Adds the Force values of two specified Forces together
		/// </summary>
		/// <param name="value">Force that is added to the current instance</param>
		/// <returns>A Force whose value is the sum of the Force values of left and right</returns>
		public Force Add(Force value) => new Force(this.Value + value.ToUnitType(this.Units).Value, this.Units);

		/// <summary>
		/// Adds the Force values of two specified Forces together
		/// </summary>
		/// <param name="value">Force that is added to the current instance</param>
		/// <returns>A Force whose value is the sum of the Force values of left and right</returns>
		public Force Add(double value) => new Force(this.Value + value, this.Units);

		/// <summary>
		/// Subtracts a Force from another Force
		/// </summary>
		/// <param name="value">The Force to subtract from the current instance</param>
		/// <returns>A Force whose value is the result of the Force value of the current instance minus the Force value of right</returns>
		public Force Subtract(Force value) => new Force(this.Value - value.ToUnitType(this.Units).Value, this.Units);

		/// <summary>
		/// Subtracts a Force from another Force
		/// </summary>
		/// <param name="value">The Force to subtract from the current instance</param>
		/// <returns>A Force whose value is the result of the Force value of the current instance minus the Force value of right</returns>
		public Force Subtract(double value) => new Force(this.Value - value, this.Units);

		/// <summary>
		/// Multiplies the current instance by another 
		/// </summary>
		/// <param name="value">The Force to multiply the current instance by</param>
		/// <returns>A Force whose value is the result of multiplying the Force value of the current instance by the Amount of right</returns>
		public Force Multiply(Force value) => new Force(this.Value * value.ToUnitType(this.units).Value, this.Units);

		/// <summary>
		/// Multiplies the current instance by another 
		/// </summary>
		/// <param name="value">The Force to multiply the current instance by</param>
		/// <returns>A Force whose value is the result of multiplying the Force value of the current instance by the Amount of right</returns>
		public Force Multiply(double value) => new Force(this.Value * value, this.Units);

		/// <summary>
		/// Divides this instance by another 
		/// </summary>
		/// <param name="value">The Force to divide the current instance by</param>
		/// <returns>A Force whose value is the result of dividing this instance by the Amount of right</returns>
		public Force Divide(Force value) => new Force(this.Value / value.ToUnitType(this.units).Value, this.Units);

		/// <summary>
		/// Divides this instance by another 
		/// </summary>
		/// <param name="value">The Force to divide the current instance by</param>
		/// <returns>A Force whose value is the result of dividing this instance by the Amount of right</returns>
		public Force Divide(double value) => new Force(this.Value / value, this.Units);

		/// <summary>
		/// Increments the value of the current instance by 1 unit
		/// </summary>
		/// <returns>An incremented Force object</returns>
		public Force Increment() => new Force(this.Value + 1, this.Units);

		/// <summary>
		/// Decrements the value of the current instance by 1 unit
		/// </summary>
		/// <returns>A decremented Force object</returns>
		public Force Decrement() => new Force(this.Value - 1, this.Units);

		/// <summary>
		/// Determines whether the Force value of this instance is smaller than that force
		/// </summary>
		/// <param name="value">The Force to compare the current instance to</param>
		/// <returns></returns>
		public bool IsLessThan(Force value) => this.CompareTo(value) < 0;

		/// <summary>
		/// Determines whether the Force value of this instance is smaller than or equal to that force
		/// </summary>
		/// <param name="value">The Force to compare the current instance to</param>
		/// <returns></returns>
		public bool IsLessThanOrEqualTo(Force value) => this.CompareTo(value) < 0 || this.Equals(value);

		/// <summary>
		/// Determines whether the Force value of this instance is greater than that force
		/// </summary>
		/// <param name="value">The Force to compare the current instance to</param>
		/// <returns></returns>
		public bool IsGreaterThan(Force value) => this.CompareTo(value) > 0;

		/// <summary>
		/// Determines whether the Force value of this instance is greater than or equal to that force
		/// </summary>
		/// <param name="value">The Force to compare the current instance to</param>
		/// <returns></returns>
		public bool IsGreaterThanOrEqualTo(Force value) => this.CompareTo(value) > 0 || this.Equals(value);

		/// <summary>
		/// Defines an explicit conversion of a string to a Force object 
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static explicit operator Force(string value)
		{
			// Parsing uses the current culture, and text without a recognised unit gets the
			// preferred display unit.
			return new Force(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts this value to its equivalent force string representation, using the display format specified in Preferences
		/// </summary>
		/// <param name="value">Value to be converted</param>
		/// <returns>Force string value</returns>
		public static explicit operator string(Force value)
		{
			// Formatting uses the preferred display format and current culture, but keeps this
			// instance's own unit rather than the display unit.
			return value.ToString(ForcePreferences.DisplayForceFormat, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Indicates whether this instance and a specified object are equal 
		/// </summary>
		/// <param name="other">Another Force to compare to</param>
		/// <returns>True if the current instance and the other force are equal; otherwise false</returns>
		public bool Equals(Force other)
		{
			// Two invalid (NaN) forces count as equal here, although NaN == NaN is false for
			// double. Without this check, Invalid.Equals(Invalid) would be false.
			if (this.IsInvalid && other.IsInvalid)
			{
				return true;
			}

			if (this.IsInvalid || other.IsInvalid)
			{
				return false;
			}

			// Two valid forces compare equal only when this value exactly matches the other value
			// converted into this unit. For example, 1 kN equals 1000 N only if the conversion
			// gives exactly 1 with no rounding error.
			return (this.value == other.ToUnitType(this.units).Value);
		}

		/// <summary>
		/// Indicates whether this instance and a specified object are equal 
		/// </summary>
		/// <param name="other">Another Force to compare to</param>
		/// <param name="decimals">Number of decimals used to determine equality</param>
		/// <returns>True if the current instance and the other force are equal; otherwise false</returns>
		public bool Equals(Force other, int decimals)
		{
			var sameUnitsValue = other.ToUnitType(this.units).Value;
			// Only the both-invalid case returns true early. If just one side is NaN, the rounded
			// comparison below is false.
			if (this.IsInvalid && other.IsInvalid)
			{
				return true;
			}

			if (this.IsInfinity && other.IsInfinity)
			{
				return true;
			}

			// Both sides are rounded after the other is converted into this unit. For example,
			// with decimals 2, 1.004 kN equals 1 kN.
			return Math.Round(this.value, decimals) == Math.Round(other.ToUnitType(this.units).Value, decimals);
		}

		/// <summary>
		/// Compares this instance to a specified force and indicates whether this instance is smaller than, the same as, or greater than the specified force 
		/// </summary>
		/// <param name="other">Another Force to compare to</param>
		/// <returns>A 32-bit signed integer that indicates whether this instance is smaller than, the same as, or greater than the specified force</returns>
		public int CompareTo(Force other) => this.value.CompareTo(other.ToUnitType(this.units).Value);

		#endregion
		#region Interpolation methods

		/// <summary>
		/// Linear interpolation between start and end
		/// </summary>
		/// <param name="start">Value to begin at 0</param>
		/// <param name="end">Value to end at 1</param>
		/// <param name="scaleFactor">A value between 0 and 1</param>
		/// <returns>Interpolated value between new start and end values</returns>
		public static Force Interpolate(Force start, Force end, double scaleFactor)
		{
			// Both bounds are inclusive. 0 returns start's value and 1 returns end's value.
			if (scaleFactor < 0.0 || scaleFactor > 1.0)
			{
				throw new ArgumentNullException();
			}

			// (end - start) is in end's unit, and adding it to start converts it back, so the
			// result is in start's unit. For example, start 1 kN, end 3 kN and scaleFactor 0.25
			// give 1.5 kN.
			return start + ((end - start)*scaleFactor);
		}
		#endregion
	}
}
