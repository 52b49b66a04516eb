using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace ElleVo.Common.Units
{
	/// <summary>
	/// Stores the magnitude in the unit it was given and never normalises it. Comparison, equality
	/// and arithmetic convert the other operand into this instance's unit first.
	/// </summary>
	[DataContract]
	public struct Mass : IFormattable, IComparable<Mass>, IEquatable<Mass>
	{
		#region Data

		/// <summary>
		/// Mass value expressed in zero
		/// </summary>
		public static readonly Mass Zero;

		/// <summary>
		/// Mass value expressed in infinity
		/// </summary>
		public static readonly Mass Infinity;

		/// <summary>
		/// Mass value expressed in invalid
		/// </summary>
		public static readonly Mass Invalid;

		/// <summary>
		/// The invalid value is the double value used to display mass without value
		/// </summary>
		public static readonly double InvalidValue;

		/// <summary>
		/// The default unit of measure
		/// </summary>
		private static readonly MassUnit defaultUoM;

		/// <summary>
		/// Unit String Format. Use U for abbreviation, UU for full unit name
		/// </summary>
		private static readonly string defaultFormat;

		/// <summary>
		/// Holds the default number and value string format applied to display
		/// </summary>
		private static readonly string defaultValueFormat;

		/// <summary>
		/// The display units of measure
		/// </summary>
		private static MassUnit displayUoM;



		/// <summary>
		/// The units of measure
		/// </summary>
		[DataMember]
		private MassUnit units;

		/// <summary>
		/// The actual value magnitude of the mass
		/// </summary>
		[DataMember]
		private double value;

		#endregion Data


		#region Properties...

		/// <summary>
		/// Gets or sets the unit of measure used to display the mass
		/// </summary>
		/// <value>The display unit of measure.</value>
		public static MassUnit DisplayUoM
		{
			get { return displayUoM; }
			set
			{
				displayUoM = value;
				// First throws InvalidOperationException when no unit in MassUnits.Units has this
				// code. DisplayUnit is only ever set here, so it stays in step with DisplayUoM.
				DisplayUnit = MassUnits.Units.First(s => s.Code == (int)displayUoM);
			}
		}

		/// <summary>
		/// Gets the display unit from the internal unit of measure
		/// </summary>
		/// <value>The Display unit.</value>
		public static Unit DisplayUnit { get; private set; }

		/// <summary>
		/// Gets or sets the default unit format used to display the values and units
		/// </summary>
		/// <value>The default format.</value>
		public static string DisplayFormat { get; set; }

		/// <summary>
		/// Gets or sets the default number and value format used to display the value
		/// </summary>
		/// <value>The default value format.</value>
		public static string DisplayValueFormat { get; set; }
		#endregion Properties...

		#region Constructors...

		/// <summary>
		/// Initializes the <see cref="Mass"/> class.
		/// </summary>
		static Mass()
		{
			Zero = new Mass(0, MassUnit.Kilogram);      // 0.0000 kg
			Infinity = new Mass(double.PositiveInfinity, MassUnit.Kilogram);      // Infinity kg
			Invalid = new Mass(double.NaN, MassUnit.Kilogram); // (--) kg
			InvalidValue = double.NaN;

			// Must be assigned before DisplayUoM below reads it.
			defaultUoM = MassUnit.Kilogram;
			defaultFormat = "#,##0.0 u";
			defaultValueFormat = "#,##0.0";

			// Goes through the property setter so that DisplayUnit is filled as well.
			DisplayUoM = defaultUoM;
			DisplayFormat = defaultFormat;
			DisplayValueFormat = defaultValueFormat;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Mass"/> structure from another mass.
		/// </summary>
		/// <param name="mass">The mass value.</param>
		public Mass(Mass mass)
		{
			this.value = mass.Value;
			this.units = mass.Units;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Mass"/> struct.
		/// </summary>
		/// <param name="value">The value.</param>
		public Mass(double value)
		{
			this.value = value;
			this.units = MassUnit.Kilogram;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Mass"/> structure.
		/// </summary>
		/// <param name="value">The value.</param>
		public Mass(double? value)
		{
			// A null input becomes NaN, so the result reports IsInvalid rather than zero.
			this.value = value ?? InvalidValue;
			this.units = MassUnit.Kilogram;
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="Mass"/> structure.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="units">The units.</param>
		public Mass(double value, MassUnit units)
		{
			this.value = value;
			this.units = units;
		}

		/// <summary>
		/// Creates a new instance of an mass structure using the values
		/// from a XML element
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public static explicit operator Mass?(XElement element)
		{
			if (element == null)
			{
				return null;
			}

			try
			{
				return new Mass(element);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Mass" /> structure.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <exception cref="System.Exception"></exception>
		public Mass(XElement element)
		{
			// The explicit XAttribute-to-double cast throws when the attribute is missing or not a
			// number. The callers at 189 and 215 rely on that throw to fall back.
			this.value = (double)element.Attribute("Value");
			this.units = element.GetAttributeValue<MassUnit>("UoM");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Mass" /> structure.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="defaultValue">The default value.</param>
		public Mass(XElement element, Mass defaultValue)
		{
			// Any failure, including a null element, replaces both fields with the default. A
			// value read successfully is discarded if the unit read fails afterwards.
			try
			{
				this.value = (double)element.Attribute("Value");
				this.units = element.GetAttributeValue<MassUnit>("UoM");
			}
			catch
			{
				this.value = defaultValue.Value;
				this.units = defaultValue.units;
			}
		}

		/// <summary>
		/// Converts to XElement.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public XElement ToXElement(XName name)
		{
			// The double is written through the XAttribute conversion, so the (double) cast in the
			// XElement constructors reads it back. The unit is written by its enum name under
			// "UoM".
			return new XElement(name,
					new XAttribute("Value", value),
					new XAttribute("UoM", units));
		}

		/// <summary>
		/// Creates a new instance of an mass structure using the values
		/// from a string using the default format
		/// </summary>
		/// <param name="value">The value.</param>
		public Mass(string value)
			: this(value, CultureInfo.CurrentCulture)
		{
		}

		/// <summary>
		/// Creates a new instance of an mass structure using the values
		/// from a string
		/// </summary>
		/// <param name="inStr">The in STR.</param>
		/// <param name="culture">The culture.</param>
		public Mass(string inStr, CultureInfo culture)
			: this(inStr, culture, DisplayUoM)
		{
		}

		/// <summary>
		/// Creates a new instance of an mass structure using the values
		/// from a string
		/// </summary>
		/// <param name="inStr">The in STR.</param>
		/// <param name="culture">The culture.</param>
		/// <param name="defaultUnits">The default units.</param>
		public Mass(string inStr, CultureInfo culture, MassUnit defaultUnits)
		{
			// Null, empty or blank text gives 0 in the default unit, not Invalid.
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
				// Case is folded here, and the unit text is lowered again before lookup, so "KG"
				// and "kg" parse alike.
				inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture);

				// Remove the number group separator
				inStr = inStr.Replace(culture.NumberFormat.NumberGroupSeparator, "");

				int index = 0;
				// Finds where the numeric prefix ends. Digits, the culture's signs and its group
				// and decimal separators are kept. Any other character ends the number, including
				// 'E', so exponent notation is not read as one number. For example, with de-DE
				// "1.234,5 kg" loses its "." at 286, the scan stops at the space (index 6),
				// "1234,5" parses to 1234.5, and "KG" is left as the unit text.
				for (; index < inStr.Length; index++)
				{
					char c = inStr[index];
					if (c >= '0' && c <= '9')
					{
						continue;
					}

					string s = c.ToString();
					if (s == culture.NumberFormat.NegativeSign || s == culture.NumberFormat.PositiveSign ||
						s == culture.NumberFormat.NumberGroupSeparator || s == culture.NumberFormat.NumberDecimalSeparator)
					{
						continue;
					}
					break;
				}
				if (index > 0)
				{
					// Text that still fails to parse, such as two decimal separators, gives 0
					// rather than NaN.
					if (!double.TryParse(inStr.Substring(0, index), NumberStyles.Float | NumberStyles.AllowThousands, culture, out this.value))
					{
						this.value = 0;
					}
				}
				else
				{
					this.value = 0;
				}

				var strUnit = inStr.Substring(index).Trim();

				// Missing or unrecognised unit text falls back to defaultUnits silently, with no
				// error.
				if (string.IsNullOrWhiteSpace(strUnit))
				{
					this.units = defaultUnits;
				}
				else if (!MassUnits.TryParseMassUnit(strUnit.ToLower(), out this.units))
				{
					this.units = defaultUnits;
				}
			}
			catch (Exception ex)
			{
				// Any failure inside the try reaches the caller as ArgumentException, with the
				// cause kept as the inner exception.
				throw new ArgumentException("Invalid mass format", ex);
			}
		}

		#endregion Constructors...

		#region Methods...

		public double Value { get => value; private set => this.value = value; }
		public MassUnit Units { get => units; private set => units = value; }
		/// <summary>
		/// Exact zero only. NaN and infinity are not empty.
		/// </summary>
		public bool IsEmpty { get => value == 0; }
		public bool IsInfinity { get => double.IsInfinity(value); }
		public bool IsInvalid { get => double.IsNaN(value); }
		public bool IsValid { get => !IsInvalid; }
		public double Kilogram { get => ToKilogram().Value; }

		/// <summary>
		/// Gets the mass unit of measure options.
		/// </summary>
		/// <value>The mass unit of measure options.</value>
		public static IEnumerable<Tuple<MassUnit, string, string>> MassUnitOfMeasureOptions
			=> MassUnits.MassUnitOfMeasureOptions;

		/// <summary>
		/// Rounds the specified decimals.
		/// </summary>
		/// <param name="decimals">The decimals.</param>
		/// <returns></returns>
		public Mass Round(int decimals)
		{
			// Math.Round defaults to round-half-to-even, so 2.5 with 0 decimals gives 2. decimals
			// outside 0..15 throws ArgumentOutOfRangeException.
			return new Mass(Math.Round(value, decimals), units);
		}

		/// <summary>
		/// Convert the mass to kilograms. This has to be the default SI unit.
		/// </summary>
		/// <returns></returns>
		public Mass ToKilogram()
		{
			return ToUnitType(MassUnit.Kilogram);
		}

		/// <summary>
		/// Converts the mass to a unit type.
		/// </summary>
		/// <param name="unitType">The unit type.</param>
		/// <returns></returns>
		public Mass ToUnitType(MassUnit unitType)
		{
			return MassUnits.ToUnitType(this, unitType);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <param name="format">The format used to display the value and magnitude.
		/// <list type="bullet">
		/// <item>V is used to represent the double data type format</item>
		/// <item>U is used to represent the Unit of Measure abbreviation</item>
		/// <item>UU is used to represent the full name of the unit of measure representation</item>
		/// </list>
		/// </param>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public string ToString(string format)
		{
			return ToString(format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <param name="format">The format.
		/// V is used to represent the double data type format
		/// U represents the Unit of Measure symbol/abbreviation
		/// UU represents the full name of the unit of measure
		/// </param>
		/// <param name="formatProvider">The format provider.</param>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			var myProvider = (CultureInfo)formatProvider;
			if (myProvider == null)
			{
				myProvider = CultureInfo.CurrentCulture;
			}

			// Infinity and NaN return before any format is applied, so no unit text is added.
			// Invalid prints as "--" alone.
			if (double.IsPositiveInfinity(value))
			{
				return myProvider.NumberFormat.PositiveInfinitySymbol;
			}
			if (double.IsNegativeInfinity(value))
			{
				return myProvider.NumberFormat.NegativeInfinitySymbol;
			}
			if (double.IsNaN(value))
			{
				return "--";
			}

			if (format == null || format.Length == 0)
			{
				format = DisplayFormat;
			}

			// Upper-casing lets a lowercase "u" in a format count as a unit marker. The default
			// "#,##0.0 u" becomes "#,##0.0 U".
			format = format.ToUpper(CultureInfo.InvariantCulture);
			if (string.Compare(format, "G", true, myProvider) == 0)
			{
				format = "#,##0.00 U";
			}

			// V is a digit placeholder for callers. As '0', 1234.5 formatted with "V.00" gives
			// "1234.50".
			format = format.Replace('V', '0');
			// Numeric formatting runs before the unit is substituted, so characters in a unit
			// symbol or name are never read as format specifiers. The U letters pass through as
			// literals.
			format = Value.ToString(format, myProvider);

			// The span from the first U to the last U picks the substitution: length 1 gives the
			// symbol, length 2 gives the full name. Any other span is left untouched. For example,
			// "0 U (UU)" spans 7 characters, so its U's stay as they are.
			var p = format.IndexOf("U");
			if (p > -1)
			{
				var pl = format.LastIndexOf("U");
				var up = format.Substring(p, pl - p + 1);
				switch (up.Length)
				{
					case 1:
						format = format.Replace("U", MassUnits.GetSymbol(units));
						break;

					case 2:
						format = format.Replace("UU", MassUnits.GetName(units));
						break;
				}
			}

			return format;
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public string ToMassDisplayString()
		{
			// Converts before formatting so the printed number matches the unit text.
			return ToUnitType(DisplayUoM).ToString(DisplayFormat);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents the value of this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public string ToMassDisplayValueString()
		{
			var v = ToUnitType(DisplayUoM);
			return v.ToString(DisplayValueFormat);
		}

		/// <summary>
		/// Returns the full name of the unit of measure of this instance.
		/// </summary>
		/// <returns></returns>
		public string MassUnitName()
		{
			return MassUnits.GetName(this.Units);
		}

		/// <summary>
		/// Returns the abbreviation of the unit of measure of this instance.
		/// </summary>
		/// <returns></returns>
		public string MassUnitAbbreviation()
		{
			return MassUnits.GetSymbol(this.Units);
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj is Mass)
			{
				return Equals((Mass)obj);
			}
			return base.Equals(obj);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			// The magnitude converted to kilograms feeds the hash, so equal masses in different units hash alike.
			return ToKilogram().Value.GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return ToString(DisplayFormat, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static Mass Parse(string value)
		{
			return new Mass(value);
		}

		/// <summary>
		/// Parses the specified value using the specified culture.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public static Mass Parse(string value, CultureInfo culture)
		{
			return new Mass(value, culture);
		}

		/// <summary>
		/// Froms the kilogram.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static Mass FromKilogram(double value)
		{
			return new Mass(value, MassUnit.Kilogram);
		}

		/// <summary>
		/// Froms the pound.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static Mass FromPound(double value)
		{
			return new Mass(value, MassUnit.Pound);
		}

		/// <summary>
		/// Froms the tonne.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static Mass FromTonne(double value)
		{
			return new Mass(value, MassUnit.Tonne);
		}

		/// <summary>
		/// Froms any unit of measure.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="unit">The unit.</param>
		/// <returns></returns>
		public static Mass FromUoM(double value, MassUnit unit)
		{
			return new Mass(value, unit);
		}

		/// <summary>
		/// Parses the Mass Unit from a string.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static MassUnit ParseMassUnit(string value)
		{
			// Enum.Parse is case-sensitive and also accepts numeric strings. It throws on null or
			// on a name that is not defined.
			return (MassUnit)Enum.Parse(typeof(MassUnit), value);
		}

		#endregion Methods...

		#region Operator Overloading...

		/// <summary>
		/// Implements the operator +.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static Mass operator +(Mass left, Mass right)
		{
			return left.Add(right);
		}

		/// <summary>
		/// Implements the operator -.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static Mass operator -(Mass left, Mass right)
		{
			return left.Subtract(right);
		}

		/// <summary>
		/// Implements the operator *.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static Mass operator *(Mass left, Mass right)
		{
			return left.Multiply(right);
		}

		/// <summary>
		/// Implements the operator /.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static Mass operator /(Mass left, Mass right)
		{
			return left.Divide(right);
		}

		/// <summary>
		/// Implements the operator &lt;.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator <(Mass left, Mass right)
		{
			return left.CompareTo(right) < 0;
		}

		/// <summary>
		/// Implements the operator &lt;=.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator <=(Mass left, Mass right)
		{
			return left.CompareTo(right) < 0 || left.Equals(right);
		}

		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator ==(Mass left, Mass right)
		{
			if (ReferenceEquals(left, right))
			{
				return true;
			}

			if ((object)left == null || (object)right == null)
			{
				return false;
			}

			return left.Equals(right);
		}

		/// <summary>
		/// Implements the operator !=.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator !=(Mass left, Mass right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Implements the operator &gt;=.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator >=(Mass left, Mass right)
		{
			return left.CompareTo(right) > 0 || left.Equals(right);
		}

		/// <summary>
		/// Implements the operator &gt;.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator >(Mass left, Mass right)
		{
			return left.CompareTo(right) > 0;
		}

		#endregion Operator Overloading...

		#region Value Type Members...

		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Add(Mass value)
		{
			// The result keeps the left operand's unit. Tonne plus Kilogram gives Tonne, with the
			// kilograms converted first.
			return new Mass(Value + value.ToUnitType(this.Units).Value, this.Units);
		}

		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Add(double value)
		{
			// The double is taken as already in this instance's unit.
			return new Mass(Value + value, this.Units);
		}

		/// <summary>
		/// Subtracts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Subtract(Mass value)
		{
			return new Mass(Value - value.ToUnitType(this.Units).Value, this.Units);
		}

		/// <summary>
		/// Subtracts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Subtract(double value)
		{
			return new Mass(Value - value, this.Units);
		}

		/// <summary>
		/// Multiplies the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Multiply(Mass value)
		{
			return new Mass(Value * value.ToUnitType(units).Value, this.Units);
		}

		/// <summary>
		/// Multiplies the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Multiply(double value)
		{
			return new Mass(Value * value, this.Units);
		}

		/// <summary>
		/// Divides the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Divide(Mass value)
		{
			return new Mass(Value / value.ToUnitType(units).Value, this.Units);
		}

		/// <summary>
		/// Divides the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Mass Divide(double value)
		{
			return new Mass(Value / value, this.Units);
		}

		/// <summary>
		/// Increments this instance.
		/// </summary>
		/// <returns></returns>
		public Mass Increment()
		{
			// Steps by 1 of the current unit, not by 1 kg.
			return new Mass(Value + 1, this.Units);
		}

		/// <summary>
		/// Decrements this instance.
		/// </summary>
		/// <returns></returns>
		public Mass Decrement()
		{
			return new Mass(Value - 1, this.Units);
		}

		/// <summary>
		/// Determines whether [is less than] [the specified value].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public bool IsLessThan(Mass value)
		{
			return CompareTo(value) < 0;
		}

		/// <summary>
		/// Determines whether [is less than or equal to] [the specified value].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public bool IsLessThanOrEqualTo(Mass value)
		{
			return CompareTo(value) < 0 || Equals(value);
		}

		/// <summary>
		/// Determines whether [is greater than] [the specified value].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public bool IsGreaterThan(Mass value)
		{
			return CompareTo(value) > 0;
		}

		/// <summary>
		/// Determines whether [is greater than or equal to] [the specified value].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public bool IsGreaterThanOrEqualTo(Mass value)
		{
			return CompareTo(value) > 0 || Equals(value);
		}

		/// <summary>
		/// Explicitly converts a string value to an mass structure
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static explicit operator Mass(string value)
		{
			return new Mass(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Performs an explicit conversion from <see cref="Mass"/> to <see cref="string"/>.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static explicit operator string(Mass value)
		{
			return value.ToString(DisplayFormat, CultureInfo.CurrentCulture);
		}
		#endregion Value Type Members...

		#region IEquatable<Mass> Members...

		/// <summary>
		/// Equalses the specified Mass.
		/// </summary>
		/// <param name="other">The other mass.</param>
		/// <returns></returns>
		public bool Equals(Mass other)
		{
			// Exact double comparison after converting other into this unit, so rounding in the
			// conversion can make equal masses compare unequal. Equals(other, decimals) tolerates
			// that. NaN never equals anything, Invalid included.
			if (this.value == other.ToUnitType(this.units).Value)
				return true;

			return false;
		}

		/// <summary>
		/// Equalses the specified Mass using the specified rounded decimals
		/// </summary>
		/// <param name="other">The other mass.</param>
		/// <returns></returns>
		public bool Equals(Mass other, int decimals)
		{
			// Both sides are rounded in this instance's unit, so the tolerance depends on which
			// operand is the receiver.
			return Math.Round(value, decimals) == Math.Round(other.ToUnitType(units).Value, decimals);
		}
		#endregion IEquatable<Mass> Members...

		#region IComparable<Mass> Members...

		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public int CompareTo(Mass other)
		{
			// double.CompareTo orders NaN below every number and treats two NaNs as equal. Invalid
			// therefore sorts first, and < against it is never true.
			return this.value.CompareTo(other.ToUnitType(this.units).Value);
		}

		#endregion IComparable<Mass> Members...
	}
}
