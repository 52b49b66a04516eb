/*
 * Extension methods that cut fixed-position fields out of a Bathy2000 sentence string and parse
 * them. Each field enum value is looked up in Bathy2000's DualFreqDict or SingleFreqDict to get a
 * start index and a length. The substring is then parsed as a number or returned as text, and the
 * timestamp helpers combine several fields into a UTC DateTime.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.IO.SubBottom.Models
{
    internal static class Helpers
    {
        /// <summary>
        /// Substring throws ArgumentOutOfRangeException when the sentence is shorter than the
        /// field's start plus its length, so a truncated sentence fails here.
        /// </summary>
        private static string GetSub(this string message, (int start, int length) subIndex) =>
            message.Substring(subIndex.start, subIndex.length);

        /// <summary>
        /// Doubles are parsed with the invariant culture, so a dot is the decimal separator; the
        /// integer helpers use int.Parse with the current culture.
        /// </summary>
        internal static double GetDouble(this string message, DualFreqFields field) =>
            double.Parse(message.GetSub(Bathy2000.DualFreqDict[field]), CultureInfo.InvariantCulture);

        internal static double GetDouble(this string message, SingleFreqFields field) =>
            double.Parse(message.GetSub(Bathy2000.SingleFreqDict[field]), CultureInfo.InvariantCulture);

        internal static int GetInt(this string message, DualFreqFields field) =>
            int.Parse(message.GetSub(Bathy2000.DualFreqDict[field]));
        
        internal static int GetInt(this string message, SingleFreqFields field) =>
            int.Parse(message.GetSub(Bathy2000.SingleFreqDict[field]));
        
        internal static string GetString(this string message, DualFreqFields field) =>
            message.GetSub(Bathy2000.DualFreqDict[field]);

        internal static string GetString(this string message, SingleFreqFields field) =>
            message.GetSub(Bathy2000.SingleFreqDict[field]);

        /// <summary>
        /// Maps the sentence's two-letter unit code to a length unit; any other code, including a
        /// lowercase one, throws ArgumentException.
        /// </summary>
        internal static Unit ToUnit(this string uniString)
        {
            return uniString switch
            {
                "ME" => LengthUnits.GetUnit(LengthUnit.Metre),
                "FT" => LengthUnits.GetUnit(LengthUnit.Foot),
                "FA" => LengthUnits.GetUnit(LengthUnit.Fathom),
                _ => throw new System.ArgumentException("Invalid Unit: " + uniString)
            };
        }

        /// <summary>
        /// The year field is offset from 2000, and the fractional seconds become milliseconds: 12.5
        /// gives 12 seconds and 500 ms. Any part outside the valid range makes the DateTime
        /// constructor throw.
        /// </summary>
        internal static DateTime GetTimeStampDualFreq(this string message)
        {
            int year = message.GetInt(DualFreqFields.year);
            int month = message.GetInt(DualFreqFields.month);
            int day = message.GetInt(DualFreqFields.day);
            int hours = message.GetInt(DualFreqFields.hours);
            int min = message.GetInt(DualFreqFields.minutes);
            double sec = message.GetDouble(DualFreqFields.second);
            int secInt = (int)Math.Truncate(sec);
            int secFrac = (int)(((sec - secInt)) * 1000);
            return new DateTime(2000 + year, month, day, hours, min, secInt, secFrac, DateTimeKind.Utc);
        }

        /// <summary>
        /// Builds the timestamp the same way as the dual-frequency version, but reads the
        /// single-frequency field positions.
        /// </summary>
        internal static DateTime GetTimeStampSingleFreq(this string message)
        {
            int year = message.GetInt(SingleFreqFields.year);
            int month = message.GetInt(SingleFreqFields.month);
            int day = message.GetInt(SingleFreqFields.day);
            int hours = message.GetInt(SingleFreqFields.hours);
            int min = message.GetInt(SingleFreqFields.minutes);
            double sec = message.GetDouble(SingleFreqFields.second);
            int secInt = (int)Math.Truncate(sec);
            int secFrac = (int)(((sec - secInt)) * 1000);
            return new DateTime(2000 + year, month, day, hours, min, secInt, secFrac, DateTimeKind.Utc);
        }
    }
}
