/*
 * Turns recorded time span observations into text cells for query results, one column per
 * formatter, using a TimeSpan format string. The interpolator picks which observation stands for a
 * query time, and the formatter built from Format turns it into text. A time outside the recorded
 * span yields no observation, which then prints as "--". No unit conversion is involved.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
#pragma warning disable S110 // Inheritance tree of classes should not be too deep
    /// <summary>
    /// Formats a single time span column (a data age, a duration) with a TimeSpan format string.
    /// </summary>
    class TimeSpanObservationFormatter : BasicUnitFormatter<TimeSpanObservation, TimeSpanObs>
#pragma warning restore S110 // Inheritance tree of classes should not be too deep
    {
        /// <summary>
        /// 1 minute 2.345 seconds prints as 00:01:02.345; hh holds only the hours within a day, so
        /// a span of 1 day 2 hours shows 02:00:00.000.
        /// </summary>
        public const string DefaultFormat = @"hh\:mm\:ss\.fff";

        /// <summary>
        /// "c" and "g" are the standard TimeSpan formats; the rest are custom patterns, from day
        /// resolution down to seconds only.
        /// </summary>
        public static string[] FormatOptions = new string[] { "c", "g", @"hh\:mm\:ss", @"hh\:mm\:ss\.f", @"hh\:mm\:ss\.ff", DefaultFormat, @"d\.hh\:mm\:ss", @"mm\:ss\.fff", @"ss\.fff" };

        public TimeSpanObservationFormatter(QueryDataSourceProvider<TimeSpanObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            // Only new formatters get the default; ones read from XML take Format from the element
            // through the base constructor.
            Format = DefaultFormat;
        }

        public TimeSpanObservationFormatter(XElement element) : base(element)
        {
        }

        public override string DisplayName => Strings.TimeSpanFormatter;

        public override Type PropertyType => typeof(TimeSpan);

        protected override Unit GetUnit(int? code)
        {
            // A time span has no unit, so no unit is returned for any code.
            return null;
        }

        protected override ObservationInterpolation<TimeSpanObservation> Interpolator => new ObservationInterpolation<TimeSpanObservation>(
            (systemTime, observations) =>
            {
                // No value outside the recorded span; inside it the latest value at or before the time.
                if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                {
                    return null;
                }

                var next = GetNext(systemTime, observations);
                var nextObservation = observations[next];
                if (nextObservation.SystemTime == systemTime)
                {
                    return nextObservation;
                }

                // When GetPrevious finds nothing, the next observation stands in.
                return GetPrevious(next, observations) ?? nextObservation;
            });

        protected override ObservationFormatter<TimeSpanObservation> ObservationFormatter => CreateFormatter(Format);

        public static ObservationFormatter<TimeSpanObservation> CreateFormatter(string format)
        {
            // A null observation, as for a time outside the recorded span, prints as "--".
            return new ObservationFormatter<TimeSpanObservation>(obs => obs == null ? "--" : obs.Value.ToString(format));
        }
    }
}
