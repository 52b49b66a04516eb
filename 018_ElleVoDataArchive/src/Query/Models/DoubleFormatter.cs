/*
 * Turns double observations into text for query output. The lookup blends the two samples around a
 * requested time, and the formatter writes the number with a chosen pattern. FormatValue handles
 * patterns that group with a dot by running them through the invariant culture with the separators
 * swapped.
 */
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.NavViewCore.Observations;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    internal class DoubleFormatter : BasicFormatter<DoubleObservation, DoubleObs>
    {
        /// <summary>
        /// Three fixed decimals, so 2.71828 is written as 2.718, with the current culture's decimal
        /// mark.
        /// </summary>
        public const string DefaultFormat = "0.000";

        public DoubleFormatter(QueryDataSourceProvider<DoubleObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            Format = DefaultFormat;
        }

        public DoubleFormatter(XElement element) : base(element)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName => Strings.DoubleFormatter;

        protected override ObservationInterpolation<DoubleObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<DoubleObservation>((systemTime, observations) =>
                {
                    // With no samples, or a time outside the sampled range, the result is NaN
                    // rather than an end value. The bounds are read from the list ends, so the
                    // list is expected in time order.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                    {
                        return new DoubleObservation(systemTime, double.NaN);
                    }

                    int next = GetNext(systemTime, observations);
                    DoubleObservation obsNext = observations.ElementAt(next);
                    // An exact time match is returned as stored.
                    if (obsNext.SystemTime == systemTime)
                    {
                        return obsNext;
                    }

                    DoubleObservation prev = GetPrevious(next, observations);
                    // Without an earlier sample, the next sample is returned unblended.
                    if (prev != null)
                    {
                        return prev.Lerp(obsNext, systemTime);
                    }

                    return obsNext;
                });
            }
        }

        protected override ObservationFormatter<DoubleObservation> ObservationFormatter => CreateFormatter(Format);

        public static ObservationFormatter<DoubleObservation> CreateFormatter(string itemFormat)
        {
            // Uses the number's own ToString with the given format, so the output follows the
            // current culture, except for the European-style options, which always group with a
            // dot and use a comma as decimal point.
            return new ObservationFormatter<DoubleObservation>(obs => FormatValue(obs.Value, itemFormat));
        }

        internal static string FormatValue(System.IFormattable value, string itemFormat)
        {
            // A null format, or any format not starting with "#.##0", goes straight to ToString
            // with a null provider, which formats with the current culture.
            if (itemFormat == null || !itemFormat.StartsWith("#.##0", System.StringComparison.Ordinal))
            {
                return value.ToString(itemFormat, null);
            }

            // Example: "#.##0,00" becomes "#,##0.00", invariant formatting of 1234.5 gives
            // "1,234.50", and swapping back yields "1.234,50".
            string swappedFormat = new string(itemFormat.Select(c => c == '.' ? ',' : c == ',' ? '.' : c).ToArray());
            // The invariant culture fixes comma as group mark and dot as decimal mark, so the
            // swap-back gives the same text on any machine culture.
            string formatted = value.ToString(swappedFormat, CultureInfo.InvariantCulture);
            return new string(formatted.Select(c => c == '.' ? ',' : c == ',' ? '.' : c).ToArray());
        }

        /// <summary>
        /// The last four entries start with "#.##0" and take the swapped path in FormatValue. The
        /// others follow the current culture.
        /// </summary>
        public static string[] FormatOptions = new string[] { "0", "0.0", "0.00", "0.000", "0.0000", "0.00000", "#,##0", "#,##0.0", "#,##0.00", "#,##0.000", "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };
    }
}
