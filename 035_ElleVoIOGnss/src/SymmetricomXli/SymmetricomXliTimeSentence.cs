/*
 * Parses a colon-separated time message of day of year, hours, minutes and seconds with a trailing
 * quality character into a UTC timestamp and a time-quality level. It also maps each quality level
 * to a readable error text. The constructor trims carriage return, line feed and 0x01 characters,
 * then needs at least four fields; a missing field or non-numeric text throws from int.Parse or
 * double.Parse.
 */
using System;
using System.Globalization;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.Gnss.SymmetricomXli {
	internal class SymmetricomXliTimeSentence : DataSentence, IMessageUtc {
		public SymmetricomXliTimeSentence(TimeSpan systemTime, string message, byte[] data) : base(systemTime, data) {

			string[] msgSetupItems = message.Trim(new char[] { '\r', '\n', '\x01' }).Split(':');
			int decimalDays = int.Parse(msgSetupItems[0]);
			int decimalHours = int.Parse(msgSetupItems[1]);
			int decimalMinutes = int.Parse(msgSetupItems[2]);
			// The last character of the fourth field is the quality flag and the characters before
			// it are the seconds. For example "12.5*" gives 12.5 seconds and LessThan1e5ns; an
			// empty fourth field makes Last throw.
			this.QualityFlag = msgSetupItems[3].Last<char>();
			switch (this.QualityFlag) {
				case ' ':
					this.TimeQuality = TimeQualityFlag.LessThan1e3ns;
					break;
				case '#':
					this.TimeQuality = TimeQualityFlag.LessThan1e6ns;
					break;
				case '*':
					this.TimeQuality = TimeQualityFlag.LessThan1e5ns;
					break;
				case '.':
					this.TimeQuality = TimeQualityFlag.LessThan1e4ns;
					break;
				case '?':
					this.TimeQuality = TimeQualityFlag.GreaterThan1e6ns;
					break;
				default:
					this.TimeQuality = TimeQualityFlag.Unknown;
					break;
			}
			int secondsLength = msgSetupItems[3].Length - 1;
			// Invariant culture keeps '.' as the decimal separator whatever the machine's locale.
			double seconds = double.Parse(msgSetupItems[3].Substring(0, secondsLength), CultureInfo.InvariantCulture);
			// The year comes from the local clock rather than the message, and the day is added to
			// 1 January as day 1, for example day 32 gives 1 February.
			DateTime t = new DateTime(TimeController.UtcNow.Year, 1, 1) + TimeSpan.FromDays(decimalDays - 1) + new TimeSpan(decimalHours, decimalMinutes, 0) + TimeSpan.FromSeconds(seconds);
			this.MessageUtc = t;
		}

		public DateTime MessageUtc { get; }

		public char QualityFlag { get; }

		public TimeQualityFlag TimeQuality { get; }

		/// <summary>
		/// Any value not listed, including Unknown, falls through to the same unknown-error text.
		/// </summary>
		public static string QualityDescription(TimeQualityFlag flag) {
			switch (flag) {
				case TimeQualityFlag.LessThan1e3ns:
					return "Error less than 1e3 ns";
				case TimeQualityFlag.LessThan1e4ns:
					return "Error less than 1e4 ns";
				case TimeQualityFlag.LessThan1e5ns:
					return "Error less than 1e5 ns";
				case TimeQualityFlag.LessThan1e6ns:
					return "Error less than 1e6 ns";
				case TimeQualityFlag.GreaterThan1e6ns:
					return "Error greater than 1e6 ns";
				case TimeQualityFlag.Unknown:
				default:
					return "Unknown Clock Error";
			}
		}
	}
}
