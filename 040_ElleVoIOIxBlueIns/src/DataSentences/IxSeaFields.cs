using System;
using System.Globalization;
using ElleVo.NavViewCore.Observations;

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
                : null;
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

            return split[index].ParseTimeOfDay();
        }
    }
}
