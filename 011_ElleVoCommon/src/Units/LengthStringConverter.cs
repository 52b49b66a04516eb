/*
 * WPF binding converters that turn Length values into display strings and parse edited text back
 * into Length, plus a Sum extension for Length sequences. Every converter's Convert accepts only a
 * boxed Length, may first re-express it with a unit-specific method such as ToDistance or
 * ToElevation, then formats it with the binding's ConverterParameter as a format string or else a
 * converter-specific default format. ConvertBack parses with the binding culture and, in most
 * converters, a unit code passed to Length.Parse. Parse failures are swallowed, and the raw input
 * comes back, except in Projected2DStringConverter. The Nullable converters turn blank text into
 * null, and Projected2DStringConverter masks its output while SecurityViewModel.HidePosition is
 * set.
 */
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
	public static class LengthExtensions
	{
		/// <summary>
		/// Adds the items left to right, so [a, b, c] gives (a + b) + c. Aggregate without a seed
		/// throws on an empty sequence, which is why Any is checked first and Length.Empty is
		/// returned instead. The sequence is enumerated twice, so a lazily computed source runs its
		/// query twice.
		/// </summary>
		public static Length Sum(this IEnumerable<Length> collection)
		{
			return collection.Any() ? collection.Aggregate((a, b) => a + b) : Length.Empty;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class LengthStringConverter : IValueConverter
	{
		/// <summary>
		/// Null and any non-Length value return DependencyProperty.UnsetValue, the WPF marker
		/// meaning the converter produced no value, rather than an empty string.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				if (parameter != null)
				{
					// The parameter is cast directly, so a non-string ConverterParameter throws
					// InvalidCastException here instead of falling back to the default format.
					var formatString = (string)parameter;
					return l.ToString(formatString);
				}
				else
					return l.ToString();
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The cast and the parse both sit inside the try, so a non-string value and unparsable
			// text both end in the same catch.
			try
			{
				// Only the culture is given here, with no unit code, unlike the other converters'
				// ConvertBack.
				return Length.Parse((string)value, culture);
			}
			catch (Exception) { }
			// Reached only after an exception, handing the unparsed input back unchanged.
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class LengthDefaultDistanceStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return l.ToString(formatString);
				}
				else
					return l.ToString();
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Passes Length.DistanceUnitOfMeasureCode as the third argument to Parse; that
				// argument is the only change from LengthStringConverter.
				return Length.Parse((string)value, culture, Length.DistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length?), typeof(string))]
	public class NullableLengthDefaultDistanceStringConverter : IValueConverter
	{
		/// <summary>
		/// A null Length? boxes to null and fails the pattern test, so an empty value displays as
		/// UnsetValue, not as blank text.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return l.ToString(formatString);
				}
				else
					return l.ToString();
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Null, empty and whitespace-only input all yield null, letting the user clear the
				// nullable source by erasing the text; "  " returns null before Parse is
				// attempted.
				if (string.IsNullOrWhiteSpace((string)value))
					return null;
				return Length.Parse((string)value, culture, Length.DistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length?), typeof(string))]
	public class NullableLengthDefaultProjected2DStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return l.ToString(formatString);
				}
				else
					return l.ToString();
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if (string.IsNullOrWhiteSpace((string)value))
					return null;
				// Same as the distance variant above, but with Length.Projected2DUnitOfMeasureCode
				// passed to Parse.
				return Length.Parse((string)value, culture, Length.Projected2DUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class Projected2DStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Checked before the type test, so while the static flag is set even null or
			// non-Length values show the fixed mask string.
			if (SecurityViewModel.HidePosition)
				return "●●●●●●●●";
			if (value is Length l)
			{
				// The value is converted with ToProjected2D before formatting, so the parameter or
				// DisplayDistanceFormat applies to that converted value, not to the bound one.
				var l2d = l.ToProjected2D();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return l2d.ToString(formatString);
				}
				else
					return l2d.ToString(Length.DisplayDistanceFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Parses with Length.Projected2DUnitOfMeasureCode as the unit code.
				return Length.Parse((string)value, culture, Length.Projected2DUnitOfMeasureCode);
			}
			catch (Exception)
			{
				// Unlike the other converters, a failed parse returns UnsetValue instead of
				// echoing the input.
				return DependencyProperty.UnsetValue;
			}
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class DistanceStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// ToDistance runs before formatting, and DisplayDistanceFormat is the default when
				// no parameter is given.
				var lDist = l.ToDistance();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lDist.ToString(formatString);
				}
				else
					return lDist.ToString(Length.DisplayDistanceFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Length.Parse((string)value, culture, Length.DistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}


	[ValueConversion(typeof(Length), typeof(string))]
	public class DistanceValueStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// Same steps as DistanceStringConverter, except that the default format is
				// DisplayDistanceValueFormat.
				var lDist = l.ToDistance();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lDist.ToString(formatString);
				}
				else
					return lDist.ToString(Length.DisplayDistanceValueFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Length.Parse((string)value, culture, Length.DistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}


	[ValueConversion(typeof(Length?), typeof(string))]
	public class NullableDistanceStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// Formats like DistanceValueStringConverter, with the ToDistance conversion and
				// the DisplayDistanceValueFormat default, while ConvertBack adds the blank-to-null
				// rule.
				var lDist = l.ToDistance();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lDist.ToString(formatString);
				}
				else
					return lDist.ToString(Length.DisplayDistanceValueFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Whitespace or null text clears the value, giving null before Parse runs.
				if (string.IsNullOrWhiteSpace((string)value))
					return null;
				return Length.Parse((string)value, culture, Length.DistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class WaypointDistanceStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// ToWaypointDistance runs before formatting; DisplayWaypointDistanceFormat is the
				// default, and parsing uses WaypointDistanceUnitOfMeasureCode.
				var lWaypointDist = l.ToWaypointDistance();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lWaypointDist.ToString(formatString);
				}
				else
					return lWaypointDist.ToString(Length.DisplayWaypointDistanceFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Length.Parse((string)value, culture, Length.WaypointDistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class WaypointDistanceValueStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// Same as WaypointDistanceStringConverter, except that the default format is
				// DisplayWaypointDistanceValueFormat.
				var lWaypointDist = l.ToWaypointDistance();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lWaypointDist.ToString(formatString);
				}
				else
					return lWaypointDist.ToString(Length.DisplayWaypointDistanceValueFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Length.Parse((string)value, culture, Length.WaypointDistanceUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class ElevationStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// ToElevation runs before formatting; DisplayElevationFormat is the default, and
				// ConvertBack parses with ElevationUnitOfMeasureCode.
				var lElev = l.ToElevation();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lElev.ToString(formatString);
				}
				else
					return lElev.ToString(Length.DisplayElevationFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Length.Parse((string)value, culture, Length.ElevationUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class DepthStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// Uses ToElevation, DisplayElevationFormat and ElevationUnitOfMeasureCode, the
				// same calls as ElevationStringConverter, so both converters give the same text
				// for the same value.
				var lDepth = l.ToElevation();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lDepth.ToString(formatString);
				}
				else
					return lDepth.ToString(Length.DisplayElevationFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Uses the same elevation unit code as ElevationStringConverter.
				return Length.Parse((string)value, culture, Length.ElevationUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class DisplayElevationStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// ToDisplayElevation runs before formatting with DisplayElevationFormat as the
				// default, while ConvertBack parses with DisplayElevationUnitOfMeasureCode instead
				// of ElevationUnitOfMeasureCode.
				var lDispElev = l.ToDisplayElevation();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lDispElev.ToString(formatString);
				}
				else
					return lDispElev.ToString(Length.DisplayElevationFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return Length.Parse((string)value, culture, Length.DisplayElevationUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}

	[ValueConversion(typeof(Length), typeof(string))]
	public class DisplayDepthStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Length l)
			{
				// Makes the same calls as DisplayElevationStringConverter, including
				// ToDisplayElevation and the display elevation unit code.
				var lDispDepth = l.ToDisplayElevation();
				if (parameter != null)
				{
					var formatString = (string)parameter;
					return lDispDepth.ToString(formatString);
				}
				else
					return lDispDepth.ToString(Length.DisplayElevationFormat);
			}
			else
				return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// As in every converter except the Projected2D one, any parse failure lands in the
				// empty catch, and the raw text is returned.
				return Length.Parse((string)value, culture, Length.DisplayElevationUnitOfMeasureCode);
			}
			catch (Exception) { }
			return value;
		}
	}
}
