/*
 * Represents a distance as a double paired with the LengthUnit it was created in, and converts
 * only on demand through LengthUnits.ToUnitType. Process-wide static unit settings (distance,
 * waypoint distance, elevation, display elevation, projected 2D) and shared format strings drive
 * the From* factories, the To* conversions and the string helpers. Values come from parsed text
 * with a unit suffix or from XML attributes Value, Unit and UoM, and ToXElement writes the same
 * three back. Arithmetic, equality and comparison first convert the other operand into this
 * instance's unit, and the result keeps that unit. NaN marks an invalid length throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Automation.Peers;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    [DataContract]
    public partial struct Length : IFormattable, IComparable<Length>, IComparable, IEquatable<Length>, IUnit<Length>
	{
		/// <summary>
		/// Format strings for value and unit, read by the To*String helpers. ToString uppercases
		/// the whole pattern, so a single "u" becomes the unit symbol and "uu" becomes the unit
		/// name.
		/// </summary>
		public static string DisplayElevationFormat = "#,##0.00 u";
		public static string DisplayDistanceFormat = "#,##0.00 u";
		public static string DisplayWaypointDistanceFormat = "#,##0.00 u";

		/// <summary>
		/// Each value format keeps a CSV twin, and the setter rebuilds it by stripping commas. For
		/// example "#,##0.00" becomes "###0.00", which prints no group separators.
		/// </summary>
		private static string displayElevationValueFormat = "#,##0.00";
		private static string displayElevationValueCsvFormat = "0.00";
		public static string DisplayElevationValueFormat
		{
			get => displayElevationValueFormat;
			set
			{
				displayElevationValueFormat = value;
				displayElevationValueCsvFormat = value.RemoveCharacters(',');
			}
		}

		private static string displayDistanceValueFormat = "#,##0.00";
		private static string displayDistanceValueCsvFormat = "0.00";
		public static string DisplayDistanceValueFormat
		{
			get => displayDistanceValueFormat;
			set
			{
				displayDistanceValueFormat = value;
				displayDistanceValueCsvFormat = value.RemoveCharacters(',');
			}
		}
		/// <summary>
		/// Only the distance CSV format is readable from outside; the elevation twin is used just
		/// by ToElevationValueCsvString.
		/// </summary>
		public static string DisplayDistanceValueCsvFormat => displayDistanceValueCsvFormat;

		public static string DisplayWaypointDistanceValueFormat = "#,##0.00";

		/// <summary>
		/// Flags tested with HasFlag by the option lists at the end of the struct to choose which
		/// unit families to offer.
		/// </summary>
		public static UnitTypes DistanceUnitTypesToShow = UnitTypes.Both;
		public static UnitTypes ElevationUnitTypesToShow = UnitTypes.Both;

		#region unit = LengthUnit
		/// <summary>
		/// These settings are static and shared, so changing one affects every later conversion,
		/// factory and string helper that reads it.
		/// </summary>
		public static LengthUnit Projected2DUnitOfMeasureCode { get; set; }
		/// <summary>
		/// Each read resolves the Unit again, so it always reflects the current code.
		/// </summary>
		public static Unit Projected2DUnit => LengthUnits.GetUnit(Projected2DUnitOfMeasureCode);
		public static LengthUnit ElevationUnitOfMeasureCode { get; set; }
		public static Unit ElevationUnit => LengthUnits.GetUnit(ElevationUnitOfMeasureCode);
		public static LengthUnit DisplayElevationUnitOfMeasureCode { get; set; }
		public static Unit DisplayElevationUnit => LengthUnits.GetUnit(DisplayElevationUnitOfMeasureCode);
		public static LengthUnit DistanceUnitOfMeasureCode { get; set; }
		public static Unit DistanceUnit => LengthUnits.GetUnit(DistanceUnitOfMeasureCode);
		public static LengthUnit WaypointDistanceUnitOfMeasureCode { get; set; }
		public static Unit WaypointDistanceUnit => LengthUnits.GetUnit(WaypointDistanceUnitOfMeasureCode);

		/// <summary>
		/// The value stays in the unit it was given and is never normalised to metres, so two equal
		/// lengths can hold different numbers.
		/// </summary>
		private double value;
		private LengthUnit units;

		/// <summary>
		/// Thresholds for the AutoRange*String methods; comparing against them converts units, so
		/// the stored unit of this instance does not matter.
		/// </summary>
		private static readonly Length OneMetre = FromUnit(1, LengthUnit.Metre);
		private static readonly Length OneKilometre = FromUnit(1, LengthUnit.Kilometre);
		private static readonly Length OneStatuteMile = FromUnit(1, LengthUnit.StatuteMile);
		private static readonly Length OneNauticalMile = FromUnit(1, LengthUnit.NauticalMile);

		/// <summary>
		/// Invalid, Zero and the other constants below read BaseUnit during static initialisation,
		/// which works because static initialisers run in textual order and BaseUnit is declared
		/// first.
		/// </summary>
		public static LengthUnit BaseUnit { get; } = LengthUnit.Metre;

		/// <summary>
		/// All enum members except Unknown.
		/// </summary>
		public static LengthUnit[] AllUnits { get; } = Enum.GetValues(typeof(LengthUnit)).Cast<LengthUnit>().Where(u => u != LengthUnit.Unknown).ToArray();

		
		/// <summary>
		/// NaN in metres; IsInvalid tests only for NaN, so any NaN result from arithmetic also
		/// counts as invalid.
		/// </summary>
		public static Length Invalid { get; } = new Length(double.NaN, BaseUnit);

		public static Length Zero { get; } = new Length(0, BaseUnit);
		/// <summary>
		/// Identical to Zero. IsEmpty tests for a value of exactly 0 in any unit.
		/// </summary>
		public static Length Empty { get; } = new Length(0, BaseUnit);
		public static Length PositiveInfinity { get; } = new Length(double.PositiveInfinity, BaseUnit);
		public static Length NegativeInfinity { get; } = new Length(double.NegativeInfinity, BaseUnit);

		/// <summary>
		/// Computed on each access, so these follow whatever distance or elevation unit is
		/// configured at that moment.
		/// </summary>
		public static Length EmptyDistance => new Length(0, DistanceUnit);
		public static Length EmptyElevation => new Length(0, ElevationUnit);
		public static Length ZeroDistance => new Length(0, DistanceUnit);
		public static Length ZeroElevation => new Length(0, ElevationUnit);
		#endregion unit = LengthUnit

		#region construction
		public Length(double value, LengthUnit unit)
		{
			this.value = value;
			units = unit;
		}

		public Length(double value)
		{
			this.value = value;
			units = LengthUnit.Metre;
		}

		/// <summary>
		/// A null input becomes NaN in metres, which IsInvalid reports as invalid.
		/// </summary>
		public Length(double? value)
		{
			this.value = value ?? Double.NaN;
			units = LengthUnit.Metre;
		}

		/// <summary>
		/// Assumes the Unit's Code matches the numeric value of a LengthUnit member.
		/// </summary>
		public Length(double value, Unit unit)
		{
			this.value = value;
			units = (LengthUnit)unit.Code;
		}

		public Length(Length value)
		{
			this.value = value.Value;
			units = value.Units;
		}

		/// <summary>
		/// Parses with the current culture and falls back to metres when no suffix is given.
		/// </summary>
		public Length(string value) : this(value, CultureInfo.CurrentCulture, LengthUnit.Metre) { }

		/// <summary>
		/// A null culture is replaced with the current culture by the main parsing constructor.
		/// </summary>
		public Length(string inStr, LengthUnit defaultUnit = LengthUnit.Metre) : this(inStr, null, defaultUnit) { }


		/// <summary>
		/// Splits the input into a leading numeric run and a unit suffix. For example, with a
		/// culture using "," for groups and "." for decimals, "1,234.5 km" becomes "1234.5 KM"; the
		/// scan stops at the space with numIndex 6, the number is 1234.5 and "KM" selects
		/// Kilometre. Blank input yields 0 in defaultUnit without error.
		/// </summary>
		public Length(string inStr, CultureInfo culture, LengthUnit defaultUnit = LengthUnit.Metre)
		{
            if (string.IsNullOrWhiteSpace(inStr))
            {
				value = 0;
				units = defaultUnit;
                return;
            }

			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			try
			{
				// Invariant uppercasing turns an exponent "e" into "E" and makes suffix matching
				// case-insensitive. Group separators are removed before scanning, so they never
				// split the numeric run.
				inStr = inStr.Trim().ToUpper(CultureInfo.InvariantCulture).Replace(culture.NumberFormat.NumberGroupSeparator, "");
				int numIndex = 0;
				while (numIndex < inStr.Length)
				{
					char c = inStr[numIndex];
					// "E" counts as part of the number only after the first character, so "1E3" is
					// read as one number.
					if ((c >= '0' && c <= '9') || (numIndex > 0 && c == 'E'))
					{
						numIndex++;
					}
					else
					{
                        string szc = c.ToString();
						// Signs and separators are accepted anywhere in the run; double.Parse then
						// decides whether their arrangement is valid.
						if (szc == culture.NumberFormat.NegativeSign || szc == culture.NumberFormat.PositiveSign
							|| szc == culture.NumberFormat.NumberGroupSeparator || szc == culture.NumberFormat.NumberDecimalSeparator)
							numIndex++;
						else
							break;
					}
				}
				// If the input starts with a non-numeric character, for example "KM", the number
				// is empty, double.Parse throws, and the catch below reports it.
				string number = inStr.Substring(0, numIndex);
				value = double.Parse(number, NumberStyles.Float | NumberStyles.AllowThousands, culture);

				// Only the ends are trimmed, so inner spaces in multi-word suffixes such as "US
				// SURVEY FOOT" still match. Quote marks are suffixes too: "12'" is 12 feet and 12"
				// is 12 inches.
				string unit = inStr.Substring(numIndex).Trim();
				// The text is already uppercase from the invariant pass above.
				unit = unit.ToUpper();
				if (string.IsNullOrWhiteSpace(unit))
				{
					units = defaultUnit;
					return;
				}
				// Any suffix not listed falls back to defaultUnit silently rather than failing, so
				// "5 YARDS" becomes 5 in the default unit. Note that "F" means fathom and "NM"
				// means nautical mile.
				switch(unit)
				{
					case "MM":
					case "MM.":
					case "MILLIMETERS":
					case "MILLIMETRES":
					case "MILLIMETRE":
					case "MILLIMETER":
						units = LengthUnit.Millimetre;
						break;
					case "CM":
					case "CM.":
					case "CENTIMETERS":
					case "CENTIMETRES":
					case "CENTIMETRE":
					case "CENTIMETER":
						units = LengthUnit.Centimetre;
						break;
					case "DM":
					case "DM.":
					case "DECIMETERS":
					case "DECIMETRES":
					case "DECIMETRE":
					case "DECIMETER":
						units = LengthUnit.Decimetre;
						break;
					case "M.":
					case "METERS":
					case "METRES":
					case "METRE":
					case "METER":
					case "M":
						units = LengthUnit.Metre;
						break;
					case "KM":
					case "KM.":
					case "KILOMETERS":
					case "KILOMETRES":
					case "KILOMETRE":
					case "KILOMETER":
						units = LengthUnit.Kilometre;
						break;
					case "IN":
					case "IN.":
					case "INCHES":
                    case "INCH":
					case "\"":
						units = LengthUnit.Inch;
						break;
					case "FT":
					case "FT.":
					case "FOOT":
					case "FEET":
					case "'":
						units = LengthUnit.Foot;
						break;
					case "US FT.":
					case "FTUS.":
					case "US FT":
					case "USFT.":
					case "FTUS":
					case "USFT":
					case "US SURVEY FOOT":
					case "US SURVEY FEET":
						units = LengthUnit.UsSurveyFoot;
						break;
					case "FTM":
					case "FATHOM":
					case "FTM.":
					case "FATHOMS":
					case "F":
						units = LengthUnit.Fathom;
						break;
					case "NM":
					case "NM.":
					case "N.M.":
					case "NAUTICAL MILES":
					case "NAUTICAL MILE":
						units = LengthUnit.NauticalMile;
						break;
					default:
						units = defaultUnit;
						break;
				}
			}
			catch (Exception ex)
			{
				// Any failure, such as a format or overflow error from double.Parse, surfaces as
				// an ArgumentException carrying the original as its inner exception.
				throw new ArgumentException("Invalid distance format", ex);
			}
		}
		#endregion construction

		#region serialization
		/// <summary>
		/// Returns null both for a missing element and for any error while reading it.
		/// </summary>
		public static explicit operator Length?(XElement element)
		{
			if (element == null)
				return null;
			try
			{
				return new Length(element);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Casting a missing Value attribute to double throws. The Unit attribute is used when
		/// ToNullable gives a unit; otherwise the unit comes from the UoM code, and casting a
		/// missing UoM to int also throws.
		/// </summary>
		public Length(XElement element)
		{
			value = (double)element.Attribute("Value");
			units = element.Attribute("Unit")?.Value.ToNullable<LengthUnit>() ?? LengthUnits.ToLengthUnit((LengthUoMCode)(int)element.Attribute("UoM"));
		}

		/// <summary>
		/// Same reading as the constructor above, but any failure yields defaultValue instead of an
		/// exception.
		/// </summary>
		public Length(XElement element, Length defaultValue)
		{
			try
			{
				value = (double)element.Attribute("Value");
				units = element.Attribute("Unit")?.Value.ToNullable<LengthUnit>() ?? LengthUnits.ToLengthUnit((LengthUoMCode)(int)element.Attribute("UoM"));
			}
			catch
			{
				value = defaultValue.Value;
				units = defaultValue.units;
			}
		}
		#endregion serialization

		#region properties
		// double
		[DataMember(Name = "Value")]
		public double Value { get => value; private set => this.value = value; }
		/// <summary>
		/// The unit's EPSG code, or 0 when the unit has none.
		/// </summary>
		private int UoMCode => LengthUnits.GetUnit(Units).EpsgCode ?? 0;

		// logical
		[DataMember(Name = "Units")]
		public LengthUnit Units { get => units; private set => units = value; }

		/// <summary>
		/// Each property converts on every read; nothing is cached.
		/// </summary>
		public double Metres => ToUnitType(LengthUnit.Metre).Value;
		public double Millimetres => ToUnitType(LengthUnit.Millimetre).Value;
		public double Centimetres => ToUnitType(LengthUnit.Centimetre).Value;
		public double Kilometres => ToUnitType(LengthUnit.Kilometre).Value;
		public double NauticalMiles => ToUnitType(LengthUnit.NauticalMile).Value;
		public double Feet => ToUnitType(LengthUnit.Foot).Value;
		public double UsSurveyFeet => ToUnitType(LengthUnit.UsSurveyFoot).Value;


		/// <summary>
		/// All three overloads end in LengthUnits.ToUnitType, which performs the actual conversion.
		/// </summary>
		public Length ToUnitType(Unit newUnit) => LengthUnits.ToUnitType(this, newUnit);
		public Length ToUnitType(LengthUnit newUnit) => LengthUnits.ToUnitType(this, LengthUnits.GetUnit(newUnit));
		public Length ToUnitType(LengthUoMCode newUnit) => LengthUnits.ToUnitType(this, LengthUnits.ToLengthUnit(newUnit));

		/// <summary>
		/// When the units already match, the stored value is returned unchanged and no conversion
		/// runs.
		/// </summary>
		public double DistanceValue => Units == DistanceUnitOfMeasureCode ? Value : ToUnitType(DistanceUnitOfMeasureCode).Value;
		public double WaypointDistanceValue => Units == WaypointDistanceUnitOfMeasureCode ? Value : ToUnitType(WaypointDistanceUnitOfMeasureCode).Value;
		public double ElevationValue => Units == ElevationUnitOfMeasureCode ? Value : ToUnitType(ElevationUnitOfMeasureCode).Value;
		public double DisplayElevationValue => Units == DisplayElevationUnitOfMeasureCode ? Value : ToUnitType(DisplayElevationUnitOfMeasureCode).Value;
		public double Projected2DValue => Units == Projected2DUnitOfMeasureCode ? Value : ToUnitType(Projected2DUnitOfMeasureCode).Value;

		public Length ToMeters() => ToUnitType(LengthUnit.Metre);

		/// <summary>
		/// Returns this same value when the unit already matches, which avoids a conversion
		/// round-trip.
		/// </summary>
		public Length ToProjected2D() => Units != Projected2DUnitOfMeasureCode ? ToUnitType(Projected2DUnitOfMeasureCode) : this;
		public Length ToElevation() => Units != ElevationUnitOfMeasureCode ? ToUnitType(ElevationUnitOfMeasureCode) : this;
		public Length ToDisplayElevation() => Units == DisplayElevationUnitOfMeasureCode ? this : ToUnitType(DisplayElevationUnitOfMeasureCode);
		public Length ToDistance() => Units != DistanceUnitOfMeasureCode ? ToUnitType(DistanceUnitOfMeasureCode) : this;
		public Length ToWaypointDistance() => Units != WaypointDistanceUnitOfMeasureCode ? ToUnitType(WaypointDistanceUnitOfMeasureCode) : this;

		public bool IsValid => IsInvalid == false;
		public bool IsInvalid => double.IsNaN(value);
		/// <summary>
		/// Compares exactly with zero, so NaN is not empty and a tiny nonzero result is not empty
		/// either.
		/// </summary>
		public bool IsEmpty => value == 0;
		#endregion properties


		#region instance methods
		/// <summary>
		/// Rounds in the current unit. For example, 1234.567 m rounded to 1 decimal gives 1234.6 m,
		/// not a metre-based rounding of some other unit.
		/// </summary>
		public Length Round(int decimals) => new Length(Math.Round(value, decimals), Units);
		public string ToString(string format) => ToString(format, CultureInfo.CurrentCulture);

		/// <summary>
		/// Writes the three attributes that the XElement constructors read. EpsgCode.Value throws
		/// if the unit has no EPSG code.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			return new XElement(name,
				new XAttribute("Value", value),
				new XAttribute("Unit", units),
				new XAttribute("UoM", LengthUnits.GetUnit(Units).EpsgCode.Value)
				);
		}

		/// <summary>
		/// Negates the value in the same unit; an invalid length stays Invalid and is reported in
		/// metres.
		/// </summary>
		public Length Inverse()
		{
			if (IsInvalid)
				return Invalid;
			return new Length(-value, units);
		}

		/// <summary>
		/// A zero speed or an invalid distance gives TimeSpan.MaxValue, and an infinite speed gives
		/// zero. Otherwise the result is metres divided by metres per second, so 1 km at 10 m/s
		/// gives 100 s.
		/// </summary>
		public TimeSpan TimeAtSpeed(Speed speed)
        {
			if (speed == Speed.Zero)
				return TimeSpan.MaxValue;
			if (speed == Speed.Infinity)
				return TimeSpan.Zero;
			if (double.IsNaN(Metres))
				return TimeSpan.MaxValue;
			return TimeSpan.FromSeconds(Metres / speed.MetresPerSecond);
        }

		/// <summary>
		/// The right operand is converted into this unit first, so 1 km + 500 m becomes 1 km + 0.5
		/// km = 1.5 km. The double overloads treat the number as already being in this unit.
		/// </summary>
		public Length Add(Length value) => new Length((this.Value + value.ToUnitType(Units).Value), Units);

		public Length Add(double value) => new Length((this.Value + value), Units);

		public Length Subtract(Length value) => new Length((this.Value - value.ToUnitType(Units).Value), Units);

		public Length Subtract(double value) => new Length((this.Value - value), Units);

		/// <summary>
		/// The result is a Length in this linear unit, not an area; 2 m × 3 m gives a Length of 6
		/// m. Squared follows the same rule.
		/// </summary>
		public Length Multiply(Length value) => new Length(this.Value * value.ToUnitType(Units).Value, Units);

		/// <summary>
		/// Multiplies by the factor that Scale.ToUnity() provides, keeping this unit.
		/// </summary>
		public Length Multiply(Scale sf) => new Length(this.Value * sf.ToUnity().Value, Units);

		public Length Multiply(double value) => new Length(this.Value * value, Units);

		/// <summary>
		/// The ratio is wrapped in this unit, so 10 m / 2 m gives a Length of 5 m. Dividing by zero
		/// gives infinity or NaN, following double arithmetic.
		/// </summary>
		public Length Divide(Length value) => new Length(this.Value / value.ToUnitType(Units).Value, Units);

		public Length Divide(double value) => new Length(this.Value / value, Units);

		public Length Squared() => new Length(this.Value * this.Value, Units);

		/// <summary>
		/// The square root of a negative value is NaN, so the result is Invalid.
		/// </summary>
		public Length SquareRoot() => new Length(Math.Sqrt(this.Value), Units);

		/// <summary>
		/// Adds or subtracts one whole unit of the current unit, such as 1 ft for a length held in
		/// feet.
		/// </summary>
		public Length Increment() => new Length(this.Value + 1, Units);
		public Length Decrement() => new Length(this.Value - 1, Units);

		public bool IsLessThan(Length value) => (this.CompareTo(value) < 0);

		/// <summary>
		/// The Equals term makes two invalid lengths count as less-or-equal, because Equals treats
		/// NaN as equal to NaN.
		/// </summary>
		public bool IsLessThanOrEqualTo(Length value) => ((this.CompareTo(value) < 0) || this.Equals(value));

		public bool IsGreaterThan(Length value) => (this.CompareTo(value) > 0);

		public bool IsGreaterThanOrEqualTo(Length value) => ((this.CompareTo(value) > 0) || this.Equals(value));

		public Length Absolute() => new Length(Math.Abs(this.Value), Units);

		/// <summary>
		/// Any other argument falls through to ValueType.Equals, which is false for null and for
		/// other types.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Length)
				return Equals((Length)obj);
			return base.Equals(obj);
		}

		/// <summary>
		/// Hashes the metre value so that equal lengths held in different units, such as 1 km and
		/// 1000 m, hash alike.
		/// </summary>
		public override int GetHashCode() => ToMeters().Value.GetHashCode();

		public override string ToString() => ToString("g", CultureInfo.CurrentCulture);
		#endregion instance methods


		#region operators
		public static Length operator +(Length left, Length right) => left.Add(right);
		public static Length operator -(Length left, Length right) => left.Subtract(right);
		public static Length operator -(Length value) => value.Inverse();
		public static Length operator *(Length left, Length right) => left.Multiply(right);
		public static Length operator *(Length left, double right) => left.Multiply(right);
		public static Length operator *(Length left, Scale right) => left.Multiply(right);
		public static Length operator /(Length left, Length right) => left.Divide(right);
		public static Length operator /(Length left, double right) => left.Divide(right);
		public static bool operator <(Length left, Length right) => left.CompareTo(right) < 0;
		public static bool operator <=(Length left, Length right) => left.CompareTo(right) < 0 || left.Equals(right);
		/// <summary>
		/// Both operands are structs that get boxed separately, so the reference and null checks
		/// never decide the result; Equals does.
		/// </summary>
		public static bool operator ==(Length left, Length right)
		{
			if (ReferenceEquals(left, right))
				return true;
			if (((object)left == null) || ((object)right == null))
				return false;
			return left.Equals(right);
		}
		public static bool operator !=(Length left, Length right) => (!(left == right));
		public static bool operator >=(Length left, Length right) => left.CompareTo(right) > 0 || left.Equals(right);
		public static bool operator >(Length left, Length right) => left.CompareTo(right) > 0;
		/// <summary>
		/// Parses as metres in the current culture and throws ArgumentException on malformed text.
		/// </summary>
		public static explicit operator Length(string value) => new Length(value, CultureInfo.CurrentCulture, LengthUnit.Metre);
		public static explicit operator string(Length value) => value.ToString("g", CultureInfo.CurrentCulture);
		#endregion operators


		#region IEquatable
		/// <summary>
		/// Converts the other length into this unit and compares the doubles exactly, so a small
		/// conversion rounding difference makes two lengths unequal. Use the decimals overload or
		/// EQ when a tolerance is needed.
		/// </summary>
		public bool Equals(Length other)
		{
			if (IsInvalid && other.IsInvalid)
				return true;
			if (IsInvalid || other.IsInvalid)
				return false;
			return value.Equals(other.ToUnitType(Units).Value);
		}

		/// <summary>
		/// Both sides are rounded in this unit. When only one side is NaN, the == comparison is
		/// false.
		/// </summary>
		public bool Equals(Length other, int decimals)
		{
			if (IsInvalid && other.IsInvalid)
				return true;
			return Math.Round(value, decimals) == Math.Round(other.ToUnitType(Units).Value, decimals);
		}
		#endregion IEquatable


		#region formatable members
		/// <summary>
		/// Converts a format such as "0.0 uu" by uppercasing it to "0.0 UU", formatting the number
		/// (2 km gives "2.0 UU"), and then replacing "UU" with the unit's Name. NaN gives "N/A",
		/// and infinities give the culture's infinity symbols.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (IsInvalid)
				return "N/A";

			// The provider must be a CultureInfo or null, because any other IFormatProvider makes
			// this cast throw. Null is replaced by the current culture.
			CultureInfo culture = (CultureInfo)formatProvider;
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			if (double.IsPositiveInfinity(value))
				return culture.NumberFormat.PositiveInfinitySymbol;
			if (double.IsNegativeInfinity(value))
				return culture.NumberFormat.NegativeInfinitySymbol;
			if (double.IsNaN(value))
				return "N/A";


			if (string.IsNullOrEmpty(format))
				format = "G";

			if (string.Compare(format, "g", true, culture) == 0)
			{
				// For the "g" format, the number of decimals is chosen from the ratio of the
				// unit's FactorB to FactorC: three decimals when the ratio is at least 1, two
				// otherwise.
				if ((LengthUnits.GetUnit(Units).FactorB / LengthUnits.GetUnit(Units).FactorC) >= 1.0D)
				{
					format = "#,##0.000 u";
				}
				else
				{
					format = "#,##0.00 u";
				}
			}

			if (culture == null)
				culture = CultureInfo.CurrentCulture;

			// After uppercasing, "V" becomes the digit placeholder "0", so "v.vv u" behaves like
			// "0.00 U".
			format = format.ToUpper(CultureInfo.InvariantCulture);

			format = format.Replace("V", "0");

			format = Value.ToString(format, culture);
			// The count is the span from the first to the last "U", so only a lone "U" or an
			// adjacent "UU" is replaced; a pattern like "U x U" has a span of 5 and is left as
			// literal text.
			int posFirst = format.IndexOf("U");
			if (posFirst > -1)
			{
				int posLast = format.LastIndexOf("U");
				int count = format.Substring(posFirst, posLast - posFirst + 1).Length;
				switch (count)
				{
					case 1:
						{
							format = format.Replace("U", LengthUnits.GetUnit(Units).Symbol);
							break;
						}
					case 2:
						{
							format = format.Replace("UU", LengthUnits.GetUnit(Units).Name);
							break;
						}
				}
			}

			return format;
		}
		#endregion formattable members


		#region IComparable
		/// <summary>
		/// Uses double.CompareTo after converting units, so NaN sorts below every number and two
		/// NaN values compare as 0.
		/// </summary>
		public int CompareTo(Length other) => value.CompareTo(other.ToUnitType(Units).Value);
		public int CompareTo(object obj)
		{
			if (obj is Length)
			{
				Length l = (Length)obj;
				return this.CompareTo(l);
			}
			else
			{
				// Null and every non-Length argument throw.
				throw new ArgumentException("Object is not a Length.");
			}
		}
		#endregion IComparable

		/// <summary>
		/// The result is in deltaNorth's unit. For example, 3 m north and 400 cm east become 3 m
		/// and 4 m, so √(9+16) = 5 m.
		/// </summary>
		public static Length HorizontalDistance(Length deltaNorth, Length deltaEast)
		{
			Length bottom = deltaNorth.Squared();
			bottom = bottom.Add(deltaEast.ToUnitType(deltaNorth.Units).Squared());
			return bottom.SquareRoot();
		}
		/// <summary>
		/// The raw-double overloads assume both deltas share one unit.
		/// </summary>
		public static double HorizontalDistance(double deltaNorth, double deltaEast) => Math.Sqrt(Math.Pow(deltaNorth, 2) + Math.Pow(deltaEast, 2));
		public static Length SlopeDistance(Length deltaNorth, Length deltaEast, Length deltaZ)
		{
			Length bottom = deltaNorth.Squared();
			bottom = bottom.Add(deltaEast.ToUnitType(deltaNorth.Units).Squared());
			bottom = bottom.Add(deltaZ.ToUnitType(deltaNorth.Units).Squared());
			return bottom.SquareRoot();
		}
		public static double SlopeDistance(double deltaNorth, double deltaEast, double deltaZ) => Math.Sqrt(Math.Pow(deltaNorth, 2) + Math.Pow(deltaEast, 2) + Math.Pow(deltaZ, 2));
		#region static factories
		public static Length FromMetres(double value) => new Length(value, LengthUnit.Metre);
		/// <summary>
		/// Null becomes Invalid, unlike the double? constructor, which gives NaN in metres.
		/// </summary>
		public static Length FromMetres(double? value) => value == null ? Length.Invalid : Length.FromMetres((double)value);
		public static Length FromFeet(double value) => new Length(value, LengthUnit.Foot);
		public static Length FromUsSurveyFeet(double value) => new Length(value, LengthUnit.UsSurveyFoot);
        public static Length FromFathoms(double value) => new Length(value, LengthUnit.Fathom);
        public static Length FromCentimetres(double value) => new Length(value, LengthUnit.Centimetre);

        public static Length FromKilometres(double value) => new Length(value, LengthUnit.Kilometre);


		public static Length FromUnit(double value, LengthUnit unit) => new Length(value, unit);
		public static Length FromUnit(double value, Unit unit) => new Length(value, unit);
		public static Length FromUnit(double? value, Unit unit)
		{
			if (value == null)
				return Length.Invalid;
			return new Length(value.Value, unit);
		}

		public static Length Parse(string value) => new Length(value, CultureInfo.CurrentCulture, LengthUnit.Metre);
		public static Length Parse(string value, CultureInfo culture) => new Length(value, culture, LengthUnit.Metre);
		public static Length Parse(string value, CultureInfo culture, LengthUnit defaultUnit) => new Length(value, culture, defaultUnit);
		public static Length Parse(string value, CultureInfo culture, Unit defaultUnit) => new Length(value, culture, (LengthUnit)defaultUnit.Code);
		/// <summary>
		/// Empty input never throws and yields 0, so defaultReturn applies only to malformed text.
		/// Without a default, the ArgumentException is rethrown.
		/// </summary>
		public static Length Parse(string inStr, CultureInfo culture, LengthUnit defaultUnit, Length? defaultReturn) {
			try
			{
				return new Length(inStr, culture, defaultUnit);
			}
			catch (Exception)
			{
				if (defaultReturn != null)
					return defaultReturn.Value;
				throw;
			}
		}
		/// <summary>
		/// Goes through the constructor with a null culture, which means the current culture is
		/// used.
		/// </summary>
		public static Length Parse(string inStr, LengthUnit defaultUnit, Length? defaultReturn) {
			try
			{
				return new Length(inStr, defaultUnit);
			}
			catch (Exception)
			{
				if (defaultReturn != null)
					return defaultReturn.Value;
				throw;
			}
		}
		public static Length Parse(string value, LengthUnit defaultUnit) => new Length(value, CultureInfo.CurrentCulture, defaultUnit);
		/// <summary>
		/// Blank text gives null here, while Parse gives 0 in defaultUnit.
		/// </summary>
		public static Length? ParseNullable(string value, LengthUnit defaultUnit) => !string.IsNullOrWhiteSpace(value) ? Length.Parse(value, defaultUnit) : null;

		/// <summary>
		/// The int is cast to LengthUoMCode before it is mapped to a LengthUnit.
		/// </summary>
		public static Length FromEpsgUom(double value, int epsgUomCode) => Length.FromUnit(value, LengthUnits.ToLengthUnit((LengthUoMCode)epsgUomCode));
		public static Length FromEpsgUom(double value, LengthUoMCode epsgUomCode) => Length.FromUnit(value, LengthUnits.ToLengthUnit(epsgUomCode));

		/// <summary>
		/// Reads the configured unit at call time, so results change when the settings change.
		/// </summary>
		public static Length FromDistance(double value = 0) => new Length(value, DistanceUnitOfMeasureCode);
		public static Length FromWaypointDistance(double value = 0) => new Length(value, WaypointDistanceUnitOfMeasureCode);
		public static Length FromProjected2D(double value = 0) => new Length(value, Projected2DUnitOfMeasureCode);
		public static Length FromProjected2D(double? value) => value == null ? Invalid : new Length(value.Value, Projected2DUnitOfMeasureCode);
		public static Length FromElevation(double value = 0) => new Length(value, ElevationUnitOfMeasureCode);
		public static Length FromElevation(double? value) => value == null ? Invalid : new Length(value.Value, ElevationUnitOfMeasureCode);
		/// <summary>
		/// A depth is stored as a negative elevation, so a depth of 10 becomes an elevation of −10.
		/// </summary>
		public static Length FromDepth(double value = 0) => new Length(-value, ElevationUnitOfMeasureCode);
		public static Length FromDisplayElevation(double value = 0) => new Length(value, DisplayElevationUnitOfMeasureCode);
		public static Length FromDisplayDepth(double value = 0) => new Length(-value, DisplayElevationUnitOfMeasureCode);
		#endregion static factories

		#region format strings
		/// <summary>
		/// Each helper converts to the configured unit and then formats. The CSV variants use the
		/// invariant culture and comma-stripped formats, so the decimal mark is "." and there are
		/// no group separators.
		/// </summary>
		public string ToDistanceString() => ToDistance().ToString(DisplayDistanceFormat);
		public string ToDistanceValueString() => ToDistance().ToString(DisplayDistanceValueFormat);
		public string ToDistanceValueCsvString() => ToDistance().ToString(displayDistanceValueCsvFormat, CultureInfo.InvariantCulture);
		public string ToElevationString() => ToElevation().ToString(DisplayElevationFormat);
		public string ToElevationValueString() => ToElevation().ToString(DisplayElevationValueFormat);
		public string ToElevationValueCsvString() => ToElevation().ToString(displayElevationValueCsvFormat, CultureInfo.InvariantCulture);
		public string ToDisplayElevationString() => ToDisplayElevation().ToString(DisplayElevationFormat);
		public string ToDisplayElevationValueString() => ToDisplayElevation().ToString(DisplayElevationValueFormat);
		public string DisplayElevationUnitName() => LengthUnits.GetUnit(DisplayElevationUnitOfMeasureCode).Name;
		public string DisplayElevationUnitAbbreviation() => LengthUnits.GetUnit(DisplayElevationUnitOfMeasureCode).Symbol;
		/// <summary>
		/// While SecurityViewModel.HidePosition is set, a fixed mask replaces the projected
		/// coordinate text.
		/// </summary>
		public string ToProjected2DString() => SecurityViewModel.HidePosition ? "●●●●●●●●" : ToProjected2D().ToString(DisplayDistanceFormat);
		public string ToProjected2DValueString() => SecurityViewModel.HidePosition ? "●●●●●●●●" : ToProjected2D().ToString(DisplayDistanceValueFormat);
		public string ToProjected2DValueCsvString() => SecurityViewModel.HidePosition ? "●●●●●●●●" : ToProjected2D().ToString(displayDistanceValueCsvFormat, CultureInfo.InvariantCulture);
		/// <summary>
		/// Values below 1 km (metric) or 1 statute mile (otherwise) print in the distance unit;
		/// larger ones switch to kilometres or miles. For example, 1500 m on the metric path prints
		/// 1.50 followed by the kilometre symbol. An invalid length compares as smaller and prints
		/// "N/A".
		/// </summary>
		public string AutoRangeString(bool isMetricSystem) => isMetricSystem
			? this < OneKilometre ? ToDistanceString() : ToUnitType(LengthUnit.Kilometre).ToString(DisplayDistanceFormat)
			: this < OneStatuteMile ? ToDistanceString() : ToUnitType(LengthUnit.StatuteMile).ToString(DisplayDistanceFormat);
		/// <summary>
		/// Only foot and US survey foot select the mile scale; every other distance unit uses the
		/// kilometre scale.
		/// </summary>
		public string AutoRangeString()
		{
			if (DistanceUnitOfMeasureCode == LengthUnit.Foot || DistanceUnitOfMeasureCode == LengthUnit.UsSurveyFoot)
			{
				return this < OneStatuteMile ? ToDistanceString() : ToUnitType(LengthUnit.StatuteMile).ToString(DisplayDistanceFormat);
			}
			else
			{
				return this < OneKilometre ? ToDistanceString() : ToUnitType(LengthUnit.Kilometre).ToString(DisplayDistanceFormat);
			}
		}
		/// <summary>
		/// Uses the same rule as above, with one nautical mile as the switch point.
		/// </summary>
		public string AutoRangeNauticalString() => this < OneNauticalMile ? ToDistanceString() : ToUnitType(LengthUnit.NauticalMile).ToString(DisplayDistanceFormat);
		#endregion format strings

		#region static uom methods
		/// <summary>
		/// A code is valid only when EpsgUom.LengthUom returns non-null without throwing.
		/// </summary>
		public static bool IsValidUoMCode(int uomCode)
		{
			try
			{
				var length = EpsgUom.LengthUom(uomCode);
				return length != null;
			}
			catch { return false; }
		}
		#endregion

		#region unit options
		/// <summary>
		/// The entries are produced lazily, so the flags are read when the sequence is enumerated;
		/// when both flags are set, the metric entries come first.
		/// </summary>
		public static IEnumerable<Tuple<LengthUnit, string>> DistanceUnitOfMeasureOptions
		{
			get
			{
				if (DistanceUnitTypesToShow.HasFlag(UnitTypes.Metric))
				{
					yield return Tuple.Create(LengthUnit.Metre, "Metre");
					yield return Tuple.Create(LengthUnit.Millimetre, "Millimetre");
					yield return Tuple.Create(LengthUnit.Centimetre, "Centimetre");
					yield return Tuple.Create(LengthUnit.Kilometre, "Kilometre");
				}

				if (DistanceUnitTypesToShow.HasFlag(UnitTypes.Imperial))
				{
					yield return Tuple.Create(LengthUnit.Foot, "Foot");
					yield return Tuple.Create(LengthUnit.UsSurveyFoot, "US survey foot");
					yield return Tuple.Create(LengthUnit.FootSears, "British foot (Sears 1922)");
				}
			}
		}

		/// <summary>
		/// For elevation, the metric family offers only metres.
		/// </summary>
		public static IEnumerable<Tuple<LengthUnit, string>> ElevationUnitOfMeasureOptions
		{
			get
			{
				if (ElevationUnitTypesToShow.HasFlag(UnitTypes.Metric))
				{
					yield return Tuple.Create(LengthUnit.Metre, "Metre");
				}

				if (ElevationUnitTypesToShow.HasFlag(UnitTypes.Imperial))
				{
					yield return Tuple.Create(LengthUnit.Foot, "Foot");
					yield return Tuple.Create(LengthUnit.UsSurveyFoot, "US survey foot");
					yield return Tuple.Create(LengthUnit.FootSears, "British foot (Sears 1922)");
				}
			}
		}
		#endregion

		/// <summary>
		/// Tolerance comparisons done in this unit via Epsilon. LE and GE also accept values inside
		/// the tolerance, while LT and GT require the difference to lie outside it.
		/// </summary>
		public bool EQ(Length other, RealExtensions.Epsilon e)
        {
			var v = other.ToUnitType(Units).Value;
			return e.IsEqual(value, v);
		}
		public bool LE(Length other, RealExtensions.Epsilon e)
		{
			var v = other.ToUnitType(Units).Value;
			return e.IsEqual(value,v) || value < v;
		}
		public bool GE(Length other, RealExtensions.Epsilon e)
		{
			var v = other.ToUnitType(Units).Value;
			return e.IsEqual(value, v) || value > v;
		}
		public bool NE(Length other, RealExtensions.Epsilon e)
		{
			var v = other.ToUnitType(Units).Value;
			return e.IsNotEqual(value, v);
		}
		public bool LT(Length other, RealExtensions.Epsilon e)
		{
			var v = other.ToUnitType(Units).Value;
			return e.IsNotEqual(value, v) && value < v;
		}
		public bool GT(Length other, RealExtensions.Epsilon e)
		{
			var v = other.ToUnitType(Units).Value;
			return e.IsNotEqual(value, v) && value > v;
		}
	}
}
