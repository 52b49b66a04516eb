/*
 * Decodes a DBT sentence into one Depth, preferring metres, then feet, then fathoms. CodeSentence
 * can encode that depth back out in all three units with an NMEA checksum.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using System.Globalization;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations.ViewModels;

    public class NmeaDbt : NmeaSentence
    {
        public NmeaDbt(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaDbt(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split.Length < 3)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[0].EndsWith("DBT"))
            {
                throw new ArgumentException("Invalid header");
            }
            
            // An empty or missing unit field becomes NaN, so the fallback order below can apply.
            var feet = Length.FromFeet(ParseOrNaN(split, 1));
            var metres = Length.FromMetres(ParseOrNaN(split, 3));
            var fathoms = Length.FromFathoms(ParseOrNaN(split, 5));

            // Example: with an empty metres field and "40" in the feet field, Depth is 40 ft. If
            // no field parses, Depth keeps its default value.
            if (metres.IsValid)
            {
                this.Depth = metres;
            }
            else if (feet.IsValid)
            {
                this.Depth = feet;
            }
            else if (fathoms.IsValid)
            {
                this.Depth = fathoms;
            }
        }

        public Length Depth { get; set; }

        /// <summary>
        /// The index check turns a truncated sentence into NaN instead of an
        /// IndexOutOfRangeException.
        /// </summary>
        private static double ParseOrNaN(string[] split, int index)
        {
            if (index < split.Length && double.TryParse(split[index], NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
            {
                return value;
            }

            return double.NaN;
        }

        public override DataSentenceViewModel ViewModel => new NmeaDbtViewModel(this);

        /// <summary>
        /// An empty TalkerId is set to "GP" and stays on the object. Feet are written with two
        /// decimals and metres with default formatting. Fathoms are derived as metres / 1.8288, the
        /// metres in one fathom. The checksum is appended after '*', then CR LF.
        /// </summary>
        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(this.TalkerId))
            {
                this.TalkerId = "GP";
            }

            var body = FormattableString.Invariant($"${this.TalkerId}DBT,{this.Depth.Feet:0.00},f,{this.Depth.Metres},m,{this.Depth.Metres / 1.8288},F*");
            return body + GetChecksum(body) + "\r\n";
        }

        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("DBT");
        }
    }
}
