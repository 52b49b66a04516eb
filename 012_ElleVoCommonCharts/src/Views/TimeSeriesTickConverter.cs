/*
 * Formats an axis label for a numeric axis whose values are DateTime ticks. Inputs that are not
 * axis item contexts yield "--", and any exception yields null. Converting back throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ElleVo.Common.Time;
using Infragistics.Controls.Charts;

namespace ElleVo.Common.Charts.Views
{
	public class TimeSeriesTickConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var axisItemDataContext = value as AxisItemDataContext;

				if (axisItemDataContext == null)
				{
					return "--";
				}

				long ticks = System.Convert.ToInt64(axisItemDataContext.Item);

				var axis = axisItemDataContext.Axis as NumericAxisBase;

				// The visible span is the axis's visible maximum minus its visible minimum, read
				// as ticks.
				var range = TimeSpan.FromTicks(System.Convert.ToInt64(axis.ActualVisibleMaximumValue -
				                                                      axis.ActualVisibleMinimumValue));
				var minimalResolution = TimeSpan.FromDays(1d);

				// A span under one day, such as a six-hour window, shows only the time; longer
				// spans show the date and the time on two lines.
				if (range < minimalResolution)
				{
					var epoch = new DateTime(ticks, DateTimeKind.Utc);

					return epoch.ToTimeUserString();
				}

				var creationTime = new DateTime(ticks, DateTimeKind.Utc);

				return
					creationTime.ToDateUserString() + Environment.NewLine
					+ creationTime.ToTimeUserString();
			}
			catch
			{
				// ignored
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
