/*
 * WPF binding converter that turns a null source value into DependencyProperty.UnsetValue, so the
 * binding falls back to its FallbackValue or the property default; converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.AppCore.Modules.Shell.Converters
{
	public class NullableValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return DependencyProperty.UnsetValue;

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
