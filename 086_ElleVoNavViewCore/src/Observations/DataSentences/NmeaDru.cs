/*
 * Reads a depth in metres and a validity flag from a split sentence by field position. The reading
 * goes through extension helpers keyed on the DruFields enum; the example above shows the layout.
 * There is no header or length check, so a short array or bad number throws from the indexer or
 * double.Parse.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using System.Text;

    using ElleVo.Common.Units;

    // $PSSN,sss,yyddhhmmss.ss,DRU,0.0,0.16,-0.16*hh<CR><LF>
    internal static class DruHelpers
    {
        public static string GetString(this string[] split, DruFields field)
        {
            return split[(int)field];
        }

        public static double GetDouble(this string[] split, DruFields field)
        {
            return double.Parse(split[(int)field], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static Length GetMetres(this string[] split, DruFields field)
        {
            return Length.FromMetres(split.GetDouble(field));
        }

        public static bool GetValidityStatus(this string[] split, DruFields field)
        {
            // Only an exact "A" counts as valid.
            var val = split.GetString(field);
            return val == "A";
        }
    }

    public class NmeaDru : NmeaSentence
    {
        public NmeaDru(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaDru(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            this.Depth = DruHelpers.GetMetres(split, DruFields.DepthMetres);
            this.IsDataValid = DruHelpers.GetValidityStatus(split, DruFields.DataStatus);
        }

        /// <summary>
        /// Set once in the split constructor. The time-only constructor leaves Depth at its default
        /// and IsDataValid false.
        /// </summary>
        public Length Depth { get; }

        public bool IsDataValid { get; }
    }
}
