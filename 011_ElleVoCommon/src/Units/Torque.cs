using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.Common.Units
{
	/*
	Torque is a value object that is intended to be very simple yet also 
	be able to represent a value unambigously in terms of its units of measure.
	As with all UOM classes in this library, it does not make any attempt at
	validation.  Users should validate input data before passing it to this class.
	*/

	///<Summary>A class for storing and converting torque values</Summary>
	public struct Torque : IFormattable, IComparable<Torque>, IEquatable<Torque>
	{
		/// <summary>
		/// Zero value
		/// </summary>
		public static readonly Torque Zero = new Torque(0, TorqueUnit.Nm);

		public static readonly Torque Infinity = new Torque(double.PositiveInfinity, TorqueUnit.Nm);

		/// <summary>
		/// Invalid value (NaN)
		/// </summary>
		public static readonly Torque Invalid = new Torque(double.NaN, TorqueUnit.Nm);

		public static readonly double InvalidValue = double.NaN;

		public Torque(Torque torque)
		{
			value = torque.Value;
			units = torque.Units;
		}

		/// <summary>
		/// A bare number is always taken as newton metres.
		/// </summary>
		public Torque(double value)
		{
			this.value = value;
			this.units = TorqueUnit.Nm;
		}

		/// <summary>
		/// A null value becomes Invalid (NaN), not zero.
		/// </summary>
		public Torque(double? value)
		{
			this.value = value == null ? InvalidValue : value.Value;
			this.units = TorqueUnit.Nm;
		}
		
		public Torque(double value, TorqueUnit units)
		{
			this.value = value;
			this.units = units;
		}

		/// <summary>
		/// Requires both "Value" and "UoM" attributes; a missing Value attribute makes the cast
		/// throw.
		/// </summary>
		public Torque(XElement xElement)
		{
			this.value = (double)xElement.Attribute("Value");
			this.units = xElement.GetAttributeValue<TorqueUnit>("UoM");
		}

		public Torque(XElement xElement, Torque defaultValue)
		{
			// Any failure while reading, including a missing or malformed attribute, falls back to
			// the whole default value and unit.
			try
			{
				this.value = (double)xElement.Attribute("Value");
				this.units = xElement.GetAttributeValue<TorqueUnit>("UoM");
			}
			catch
			{
				this.value = defaultValue.Value;
				this.units = defaultValue.units;
			}
		}

		/// <summary>
		/// Writes the same attribute names the XElement constructors read, so values round-trip.
		/// LINQ to XML writes the double culture-invariantly.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			return new XElement(name,
				new XAttribute("Value", value),
				new XAttribute("UoM", units));
		}

		/// <summary>
		/// Construct this instance
		/// </summary>
		public Torque(string value) : this(value, CultureInfo.CurrentCulture)
        {
		}

		/// <summary>
		/// Construct this instance
		/// </summary>
		public Torque(string inStr, CultureInfo culture) : this(inStr, culture, TorquePreferences.DisplayTorqueUnit)
        {
		}

		/// <summary>
		/// Construct this instance
		/// </summary>
		public Torque(string inStr, CultureInfo culture, TorqueUnit defaultUnits)
		{
			// Empty or whitespace input gives zero in defaultUnits rather than Invalid. The
			// default unit also applies when the unit text is missing or not recognised, so a bad
			// unit never raises an error.
			if (string.IsNullOrWhiteSpace(inStr))
            {
				this.value = 0;
				this.units = defaultUnits;
				return;
            }

			if (culture is null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			try
			{
				// values are parsed out as raw double and unit of measure

				inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");

				int i = 0;
				char c;
				// Scans the longest leading run of digits, signs and decimal separators; the first
				// other character ends the number. For "1234.5 KNM", i stops at 6. Only
				// single-character signs and separators can match here.
				while (i < inStr.Length)
				{
					c = inStr[i];

					if (c >= '0' && c <= '9')
					{
						++i;
						continue;
					}

					string o = c.ToString();

					if (o == culture.NumberFormat.NegativeSign ||
						o == culture.NumberFormat.PositiveSign ||
						o == culture.NumberFormat.NumberGroupSeparator ||
						o == culture.NumberFormat.NumberDecimalSeparator)
					{
						++i;
						continue;
					}

					break;
				}

				if (i > 0)
				{
					// A number that is scanned but fails to parse, such as "1.2.3", becomes zero
					// rather than an error.
					if (!double.TryParse(inStr.Substring(0, i), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, culture, out this.value))
					{
						this.value = 0;
					}
				}
				else this.value = 0;

				string s = inStr.Substring(i).Trim();

				if (string.IsNullOrWhiteSpace(s))
				{
					this.units = defaultUnits;
					return;
				}

				if (!TorqueUnits.TryParseTorqueUnit(s.ToLower(), out this.units))
				{
					this.units = defaultUnits;
					return;
				}
			}
			catch (Exception e)
			{
				throw new ArgumentException("Invalid torque format", e);
			}
		}

		double value;
		TorqueUnit units;

        /// <summary>
        /// Gets the value of the current instance in the units represented by Units
        /// </summary>
        public double Value
		{
			get { return value; }
			private set { this.value = value; }
		}

        /// <summary>
        /// Gets the unit of measure of the current instance
        /// </summary>
        public TorqueUnit Units
		{
			get { return units; }
			private set { units = value; }
		}

		/// <summary>
		/// Returns True when object contains zero Torque
		/// </summary>
		public bool IsEmpty { get { return value == 0.0; } }

		/// <summary>
		/// Returns True when object contains Infinity
		/// </summary>
		public bool IsInfinity { get { return double.IsInfinity(value); } }

		/// <summary>
		/// Returns True when object contains Not a Number
		/// </summary>
		public bool IsInvalid { get { return double.IsNaN(value); } }

		/// <summary>
		/// Returns True when object represents a valid number
		/// </summary>
		public bool IsValid { get { return !IsInvalid; } }


		/// <summary>
		/// Value in according with Display prefereces
		/// </summary>        
        public double DisplayValue { get { return ToUnitType(TorquePreferences.DisplayTorqueUnit).Value; } }


		/// <summary>
		/// Value in N.m
		/// </summary>
		public double NewtonMetres { get { return ToNewtonMetre().Value; } }

        /// <summary>
        /// Returns a collection of all torque unit of measures
        /// </summary>
        public static IEnumerable<Tuple<TorqueUnit, string, string>> TorqueUnitOfMeasureOptions
		{
			get { return TorqueUnits.TorqueUnitOptions; }
		}

		/// <summary>
		/// Rounds the value to the specified number of decimals
		/// </summary>
		public Torque Round(int decimals)
		{
			// Rounds in the current unit, so 1.2345 kNm to 2 decimals gives 1.23 kNm.
			return new Torque(Math.Round(value, decimals),
								 units);
		}

		/// <summary>
		/// Returns a new instance per the supplied conversion
		/// </summary>
		public Torque ToUnitType(TorqueUnit unitType)
		{
			return TorqueUnits.ToUnitType(this, unitType);
		}

		/// <summary>
		/// Returns a new instance per the supplied conversion
		/// </summary>
		public Torque ToUnitType(Unit unitType)
		{
			return TorqueUnits.ToUnitType(this, unitType);
		}

		/// <summary>
		/// Format string
		/// </summary>
		public string ToString(string format)
		{
			return ToString(format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Format string for localization
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// formatProvider must be a CultureInfo or null; any other provider fails this cast.
			var f = (CultureInfo)formatProvider;
			if (f == null)
				f = CultureInfo.CurrentCulture;

			// Infinity and NaN return before any format handling, so the unit is never shown for
			// them.
			if (double.IsPositiveInfinity(value))
				return f.NumberFormat.PositiveInfinitySymbol;

			if (double.IsNegativeInfinity(value))
				return f.NumberFormat.NegativeInfinitySymbol;

			if (double.IsNaN(value))
				return "--";

			if (format == null || format.Length == 0)
				format = TorquePreferences.DisplayTorqueFormat;

			// Upper-casing lets "v", "u" and "g" act like "V", "U" and "G".
			format = format.ToUpper(CultureInfo.InvariantCulture);            

			// For en-US, "G" becomes "#,##0.00 U", so 1234.5 prints as "1,234.50" followed by the
			// unit symbol.
			if (string.Compare(format, "G", true, f) == 0)
				format = "#,##0.00 U";

			format = format.Replace("V", "0");
			// The number is formatted first, and the U markers pass through as literal text so
			// they can be swapped for the unit afterwards.
			format = Value.ToString(format, f);

			var index = format.IndexOf("U");

			if (index > -1)
			{
				var lastIndex = format.LastIndexOf("U");

				// Counts the span from the first to the last U. A span of 1 gives the symbol and 2
				// gives the name; any other span leaves the U characters in the output.
				var t = format.Substring(index, lastIndex - index + 1).Length;
				
				switch (t)
				{
					case 1:
						format = format.Replace("U", TorqueUnits.GetUnitOfMeasureSymbol(units)); break;
					case 2:
						format = format.Replace("UU", TorqueUnits.GetUnitOfMeasureName(units)); break;
				}
			}

			return format;
		}

		public string ToTorqueDisplayString()
		{
			// Converts to the display unit before formatting, so the result follows the
			// preferences at call time.
			return ToUnitType(TorquePreferences.DisplayTorqueUnit).ToString(TorquePreferences.DisplayTorqueFormat);
		}

		public string ToTorqueDisplayValueString()
		{
			return ToUnitType(TorquePreferences.DisplayTorqueUnit).ToString(TorquePreferences.DisplayTorqueValueFormat);
		}

		/// <summary>
		/// Returns a new instance with units in Newton Metre
		/// </summary>
		public Torque ToNewtonMetre()
		{
			return ToUnitType(TorqueUnit.Nm);
		}

        /// <summary>
        /// Returns true if Object and this instance are the same type and represent the same value; otherwise, false.
        /// </summary>
        public override bool Equals(object obj)
		{
			if (obj is Torque torque)
				return Equals(torque);
			return base.Equals(obj);
		}

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
		{
			return NewtonMetres.GetHashCode();
		}

        /// <summary>
        /// Converts this instance to its string representation
        /// using default format specifier and current culture
        /// </summary>
        public override string ToString()
		{
			return ToString(TorquePreferences.DisplayTorqueFormat, CultureInfo.CurrentCulture);
		}

        /// <summary>
        /// Returns a new instance of Torque from a string
        /// </summary>
        public static Torque Parse(string value)
		{
			// Unit-less text takes the display unit in effect when parsing, not newton metres.
			return new Torque(value);
		}

        /// <summary>
        /// Returns a new instance of Torque from a string
        /// </summary>
        public static Torque Parse(string value, CultureInfo culture)
		{
			return new Torque(value, culture);
		}

        /// <summary>
        /// Factory method for creating an instance of a Torque struct
        /// </summary>
        public static Torque FromKilonetwonMetres(double value)
		{
			return new Torque(value, TorqueUnit.kNm);
		}

        /// <summary>
        /// Factory method for creating an instance of a Torque struct
        /// </summary>
        public static Torque FromNewtonMetres(double value)
		{
			return new Torque(value, TorqueUnit.Nm);
		}

		/// <summary>
		/// Factory method for creating an instance of a Torque struct
		/// </summary>
		public static Torque FromDisplayTorqueUnit(double value = 0.0)
		{
			return new Torque(value, TorquePreferences.DisplayTorqueUnit);
		}

		public static TorqueUnit ParseTorqueUnit(string value)
		{
			// Case-sensitive and throws on an unknown name. This differs from the lenient unit
			// lookup used when parsing torque text.
			return (TorqueUnit)Enum.Parse(typeof(TorqueUnit), value);
		}

        /// <summary>
        /// Creates a new instance that contains the sum of the two specified instances
        /// </summary>
        public static Torque operator +(Torque left, Torque right)
		{
			return left.Add(right);
		}

        /// <summary>
        /// Creates a new instance that contains the result of one instance minus another
        /// </summary>
        public static Torque operator -(Torque left, Torque right)
		{
			return left.Subtract(right);
		}

        /// <summary>
        /// Multiplication operator
        /// </summary>
        public static Torque operator *(Torque left, Torque right)
		{
			return left.Multiply(right);
		}

        /// <summary>
        /// Multiplication operator
        /// </summary>
        public static Torque operator *(Torque left, double right)
		{
			return left.Multiply(right);
		}

        /// <summary>
        /// Division operator
        /// </summary>
        public static Torque operator /(Torque left, Torque right)
		{
			return left.Divide(right);
		}

        /// <summary>
        /// Returns a value indicating whether the value of one instance is less than another
        /// </summary>
        public static bool operator <(Torque left, Torque right)
		{
			return left.CompareTo(right) < 0;
		}

        /// <summary>
        /// Returns a value indicating whether the value of one instance is less than or equal to another
        /// </summary>
        public static bool operator <=(Torque left, Torque right)
		{
			return left.CompareTo(right) < 0 || left.Equals(right);
		}

        /// <summary>
        /// Comparison operator
        /// </summary>
        public static bool operator ==(Torque left, Torque right)
		{
			if (((object)left) == ((object)right))
				return true;
			if (((object)left) == null || ((object)right) == null)
				return false;
			return left.Equals(right);
		}
        /// <summary>
        /// Comparison operator
        /// </summary>
        public static bool operator !=(Torque left, Torque right)
		{
			return !(left == right);
		}

        /// <summary>
        /// Returns a value indicating whether the value of one instance is greater than or equal to another
        /// </summary>
        public static bool operator >=(Torque left, Torque right)
		{
			return left.CompareTo(right) > 0 || left.Equals(right);
		}

		/// <summary>
		/// Returns a value indicating whether the value of one instance is greater than another
		/// </summary>
		public static bool operator >(Torque left, Torque right)
		{
			return left.CompareTo(right) > 0;
		}

		/// <summary>
		/// Returns a new instance that contains the input Torque added to this instance
		/// </summary>
		public Torque Add(Torque value)
		{
			// The result keeps the left operand's unit: 1 kNm + 500 Nm gives 1.5 kNm.
			return new Torque(Value + value.ToUnitType(this.Units).Value, this.Units);
		}

		/// <summary>
		/// Returns a new instance that contains the sum of this instance and the input value
		/// </summary>
		public Torque Add(double value)
		{
			// The number is taken to be in this instance's current unit.
			return new Torque(Value + value, Units);
		}

		/// <summary>
		/// Returns a new instance that contains the input value subtracted from this instance
		/// </summary>
		public Torque Subtract(Torque value)
		{
			return new Torque(Value - value.ToUnitType(Units).Value, Units);
		}

		/// <summary>
		/// Returns a new instance that contains this instance minus the input value
		/// </summary>
		public Torque Subtract(double value)
		{
			return new Torque(Value - value, Units);
		}

		/// <summary>
		/// Returns a new instance that contains the input value multiplied by this instance
		/// </summary>
		public Torque Multiply(Torque value)
		{
			return new Torque(Value * value.ToUnitType(units).Value, Units);
		}
		/// <summary>
		/// Returns a new instance that contains the value multiplied by ths instance
		/// </summary>
		public Torque Multiply(double value)
		{
			return new Torque(Value * value, this.Units);
		}

		/// <summary>
		/// Returns a new instance that contains this instance divided by the input value
		/// </summary>
		public Torque Divide(Torque value)
		{
			return new Torque(Value / value.ToUnitType(units).Value, Units);
		}
		/// <summary>
		/// Returns a new instance that contains this instance divided by the input value
		/// </summary>
		public Torque Divide(double value)
		{
			return new Torque(Value / value, Units);
		}

		/// <summary>
		/// Returns a new instance that contains this instance incremented by 1 unit of measure
		/// </summary>
		public Torque Increment()
		{
			// Steps by one of the current unit, so 1 kNm becomes 2 kNm, not 1001 Nm.
			return new Torque(Value + 1, Units);
		}

		/// <summary>
		/// Returns a new instance that contains this instance decremented by 1 unit of measure
		/// </summary>
		public Torque Decrement()
		{
			return new Torque(Value - 1, Units);
		}

		/// <summary>
		/// Returns a value indicating whether this instance is less than the value specified
		/// </summary>
		public bool IsLessThan(Torque value)
		{
			return (CompareTo(value) < 0);
		}

		/// <summary>
		/// Returns a value indicating whether this instance is less than or equal to the value specified
		/// </summary>
		public bool IsLessThanOrEqualTo(Torque value)
		{
			return (CompareTo(value) < 0 || Equals(value));
		}

		/// <summary>
		/// Returns a value indicating whether this instance is greater than the value specified
		/// </summary>
		public bool IsGreaterThan(Torque value)
		{
			return (CompareTo(value) > 0);
		}

		/// <summary>
		/// Returns a value indicating whether this instance is greater than or equal to the value specified
		/// </summary>
		public bool IsGreaterThanOrEqualTo(Torque value)
		{
			return (CompareTo(value) > 0 || Equals(value));
		}

		/// <summary>
		/// Parses a Torque from a string using the current culture
		/// </summary>
		public static explicit operator Torque(string value)
		{
			return new Torque(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Formats the value of the current instance using its current UoM
		/// </summary>
		public static explicit operator string(Torque value)
		{
			return value.ToString(TorquePreferences.DisplayTorqueFormat, CultureInfo.CurrentCulture);
		}

		// Interface stuff

		/// <summary>
		/// Returns a value indicating whether two instances contain the same torque
		/// </summary>
		public bool Equals(Torque other)
		{
			// The other value is converted into this instance's unit and compared exactly, so
			// conversion rounding can make equal torques compare unequal. NaN never equals NaN
			// here.
			if (value == other.ToUnitType(units).Value)
				return true;
			return false;
		}

		/// <summary>
		/// Returns a value indicating whether two instances contain the same torque after rounding to the specified
		/// number of decimals using the current unit of measure
		/// </summary>
		public bool Equals(Torque other, int decimals)
		{
			// Unlike Equals(Torque), two invalid values count as equal, as do two infinite values.
			if (this.IsInvalid && other.IsInvalid)
				return true;

			if (this.IsInfinity && other.IsInfinity)
				return true;

			return Math.Round(value, decimals) == Math.Round(other.ToUnitType(units).Value, decimals);
		}

		/// <summary>
		/// Compares this instance with other
		/// </summary>
		public int CompareTo(Torque other)
		{
			// Compares in this instance's unit; NaN sorts below every number, as in
			// double.CompareTo.
			return value.CompareTo(other.ToUnitType(units).Value);
		}
	}
}
