using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

using ElleVo.Common.Extensions;
using ElleVo.Common.Time;

namespace ElleVo.IO.ConfigurableOutput.Models
{
	/// <summary>
	/// Formatter for DateTime values
	/// </summary>
	public class DateTimeFormatter : DataFormatter
	{
		/// <summary>
		/// The default format string for DateTime.
		/// </summary>
		public const string DefaultFormat = "G";

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeFormatter"/> class from a configurable item.
		/// </summary>
		/// <param name="dataProvider">Getter for the value to format</param>
		public DateTimeFormatter(IDataProvider dataProvider) : base(dataProvider)
		{
			// New formatters output UTC by default.
			DateTimeKind = DateTimeKind.Utc;

			Format = DefaultFormat;
			Alignment = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeFormatter"/> class from xml configuration data.
		/// </summary>
		/// <param name="xElement">The xml to use</param>
		public DateTimeFormatter(XElement xElement) : base(xElement)
		{
			// A missing Kind element keeps the current DateTimeKind. Here that is the enum
			// default, Unspecified, not the Utc that the other constructor sets.
			DateTimeKind = xElement.GetElementValue("Kind", DateTimeKind);
		}

		/// <summary>
		/// Format xml configuration data
		/// </summary>
		/// <param name="name">The element name</param>
		/// <returns>An XElement containing the data</returns>
		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			element.Add(new XElement("Kind", DateTimeKind));

			return element;
		}

		/// <summary>
		/// Display list of format strings and their descriptions. Every entry except POSIX and
		/// POSIXms goes straight to DateTime.ToString with the invariant culture.
		/// </summary>
		public IEnumerable<Tuple<string, string>> FormatOptions
		{
			get
			{
				yield return Tuple.Create("d", "Short date pattern.");
				yield return Tuple.Create("D", "Long date pattern.");
				yield return Tuple.Create("f", "Full date/time pattern (short time).");
				yield return Tuple.Create("F", "Full date/time pattern (long time).");
				yield return Tuple.Create("g", "General date/time pattern (short time).");
				yield return Tuple.Create("G", "General date/time pattern (long time).");
				yield return Tuple.Create("M", "Month/day pattern.");
				yield return Tuple.Create("O", "Round-trip date/time pattern.");
				yield return Tuple.Create("R", "RFC1123 pattern.");
				yield return Tuple.Create("S", "Sortable date/time pattern.");
				yield return Tuple.Create("t", "Short time pattern.");
				yield return Tuple.Create("T", "Long time pattern.");
				yield return Tuple.Create("u", "Universal sortable date/time pattern.");
				yield return Tuple.Create("U", "Universal full date/time pattern.");
				yield return Tuple.Create("Y", "Year month pattern.");
				yield return Tuple.Create("Y", "Year month pattern.");
				yield return Tuple.Create("HH:mm:ss.f", "24 hr minutes decimal seconds.");
				yield return Tuple.Create("yyyy MM dd", "year month day.");
				yield return Tuple.Create("yyyy MM dd HH:mm:ss.f", "year month day.");
				yield return Tuple.Create("POSIX", "Unix/Posix Time (s)");
				yield return Tuple.Create("POSIXms", "Unix/Posix Time (ms)");
			}
		}
		
		/// <summary>
		/// The value to format as a string
		/// </summary>
		/// <returns>A validated DateTime value</returns>
		private DateTime? GetValue()
		{
			// The provider is read twice, so the value cast may come from a later reading than the
			// one checked for null. A non-DateTime value throws at the cast.
			if (DataProvider != null && DataProvider.GetValue(MaxAge) != null)
			{
				var date = (DateTime) DataProvider.GetValue(MaxAge);
				switch (DateTimeKind)
				{
					// Unspecified passes the value through with no conversion.
					case DateTimeKind.Unspecified:
						return date;
					case DateTimeKind.Utc :
						return date.ToUniversalTime();
					case DateTimeKind.Local:
						return date.ToLocalTime();
					// Any undefined enum value is treated as Utc.
					default :
						return date.ToUniversalTime();
				}
			}

			return null;
		}

		public DateTimeKind DateTimeKind
		{
			get; set;
		}
		
		/// <summary>
		/// The value to format as a string
		/// </summary>
		/// <param name="delimiter">Character to separate a multiple value output</param>
		/// <returns>The value of the property formatted as a string</returns>
		public override string ToFormattedString(string delimiter)
		{
			var value = GetValue();
			if (value == null) return string.Empty;

			return FormatDateTime(value.Value, Format);
		}

		/// <summary>Inputs:
		///		A DateTime value that must be validated.
		///		Output:
		///		A valid DateTme value.</summary>
		/// <param name="value">A DateTime value that must must be validated.</param>
		/// <param name="format">The format string.</param>
		/// <returns>A valid DateTme value.</returns>
		private static string FormatDateTime(DateTime value, string format)
		{
			switch (format)
			{
				case "POSIX":
					// POSIX gives seconds with three decimals. POSIXms gives whole milliseconds.
					// POSIX uses the invariant culture, so the decimal separator is always a point.
					return value.ToUnixTime().TotalSeconds.ToString("F3", CultureInfo.InvariantCulture);
				case "POSIXms":
					return value.ToUnixTime().TotalMilliseconds.ToString("F0");

				default:
					// The invariant culture keeps month names and separators the same on every
					// machine.
					return value.ToString(format, CultureInfo.InvariantCulture);
			}
		}
	}
}
