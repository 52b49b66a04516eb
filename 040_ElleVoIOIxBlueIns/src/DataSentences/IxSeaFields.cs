using System;
using System.Globalization;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Field readers for the $PIXSE data sentences: an empty or unparsable field reads as null.
    /// </summary>
    internal static class IxSeaFields
    {
        public static double? Double(string[] split, int index)
        {
            return index < split.Length && double.TryParse(split[index], NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? value
                : (double?) null;
        }

        /// <summary>
        /// A validity time "hhmmss.ffffff" (fraction in microseconds); anything shorter reads as
        /// zero.
        /// </summary>
        public static TimeSpan Time(string[] split, int index)
        {
            if (index >= split.Length || split[index].Length < 8)
            {
                return TimeSpan.Zero;
            }

            var text = split[index];
            var seconds = double.Parse(text.Substring(4), NumberStyles.Float, CultureInfo.InvariantCulture);
            return new TimeSpan(int.Parse(text.Substring(0, 2)), int.Parse(text.Substring(2, 2)), 0) + TimeSpan.FromTicks((long) Math.Round(seconds * TimeSpan.TicksPerSecond));
        }
    }
}
