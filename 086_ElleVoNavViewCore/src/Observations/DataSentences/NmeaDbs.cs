/*
 * Decodes a depth sentence whose header ends in "DBS" into up to three depths, one per unit. Each
 * depth is parsed on its own with TryParse. An empty or unparsable value leaves that property null
 * while the others are still filled. Only a short array or a wrong header throws.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using System.Globalization;

    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations.ViewModels;

    public class NmeaDbs : NmeaSentence
    {
        public NmeaDbs(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaDbs(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split.Length < 3)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[(int)Field.Header].EndsWith("DBS"))
            {
                throw new ArgumentException("Invalid header");
            }

            double resultDouble;
            // The value slots are fields 1, 3 and 5. The unit letters in fields 2, 4 and 6 are not
            // read.
            if (double.TryParse(split[(int)Field.DepthFeet], NumberStyles.Any, CultureInfo.InvariantCulture, out resultDouble))
            {
                DepthFeet = Length.FromFeet(resultDouble);
            }

            if (double.TryParse(split[(int)Field.DepthMetres], NumberStyles.Any, CultureInfo.InvariantCulture, out resultDouble))
            {
                DepthMetres = Length.FromMetres(resultDouble);
            }

            if (double.TryParse(split[(int)Field.DepthFathoms], NumberStyles.Any, CultureInfo.InvariantCulture, out resultDouble))
            {
                DepthFathoms = Length.FromFathoms(resultDouble);
            }
        }

        /// <summary>
        /// Each member's value is the index of its field in the split array.
        /// </summary>
        private enum Field
        {
            Header = 0,
            DepthFeet = 1,
            FeetUnit = 2,
            DepthMetres = 3,
            MetreUnit = 4,
            DepthFathoms = 5,
            FathomUnit = 6,
            Checksum = 7,

            FieldCount = 8,
        }

        public Length? DepthFeet { get; set; }

        public Length? DepthMetres { get; set; }

        public Length? DepthFathoms { get; set; }

        public override DataSentenceViewModel ViewModel => new NmeaDbsViewModel(this);

        /// <summary>
        /// Only the header's ending is checked, so any talker prefix matches.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("DBS");
        }
    }
}
