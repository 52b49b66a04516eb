/*
 * Shared option lists for the conversion views: fixed number patterns for length units, the angle
 * formats from Angle for decimal degrees, and every culture known to the system, read once when
 * the class is first used.
 */
using ElleVo.Common.Units;
using System.Collections.Generic;
using System.Globalization;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
	internal static class Options
	{
		/// <summary>
		/// Each pattern appears once with and once without a trailing " u".
		/// </summary>
		private static readonly string[] numberFormatOptions =
		{
			"0 u", "0.0 u", "0.00 u", "0.000 u", "0.0000 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u", "#,##0.0000 u", "#,##0.00000 u", "#,##0.000000 u",
			"0", "0.0", "0.00", "0.000", "0.0000", "#,##0.0", "#,##0.00", "#,##0.000", "#,##0.0000", "#,##0.00000", "#,##0.000000"
		};

		public static IEnumerable<string> NumberFormatOptions => numberFormatOptions;

		public static IEnumerable<string> GeographicFormatOptions => Angle.GeographicFormatOptions;

		public static readonly CultureInfo[] AllCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
	}
}
