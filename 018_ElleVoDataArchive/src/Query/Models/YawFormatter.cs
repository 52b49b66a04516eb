/*
 * Formats yaw observations for query output by supplying BasicFormatter with a yaw display name,
 * an interpolator and a per-item formatter. The interpolator wraps Interpolate, and the formatter
 * renders each yaw angle with the current Format string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query;

namespace ElleVo.DataArchive.Query.Models
{
    internal class YawFormatter : BasicFormatter<YawObservation, YawObs>
    {

        public YawFormatter(QueryDataSourceProvider<YawObservation> provider, bool headerIsFullpath = false) : 
            base(provider, headerIsFullpath)
        {
            // Only this constructor sets the default angle format; the XElement constructor leaves
            // Format to the base.
            Format = Angle.DefaultDisplayValueFormat;
        }

        public YawFormatter(XElement element) : base(element)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName => Strings.YawFormatter;

        protected override ObservationInterpolation<YawObservation> Interpolator =>
            new ObservationInterpolation<YawObservation>(Interpolate);

        public static YawObservation Interpolate(TimeSpan systemTime, IList<YawObservation> observations)
        {
            // First and Last are used as the time bounds, so an empty list or a time outside them
            // yields an invalid angle instead of an extrapolated one.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new YawObservation(systemTime, Angle.Invalid);
            }

            var index = GetNext(systemTime, observations);
            var next = observations.ElementAt(index);

            if (next.SystemTime == systemTime)
            {
                return next;
            }

            var prev = GetPrevious(index, observations);
            // If no previous sample is found, the next sample is returned unchanged; otherwise the
            // two samples are interpolated at systemTime.
            return prev is null ? next : prev.Lerp(next, systemTime);
        }

        /// <summary>
        /// A new formatter is built on each access, so a later change to Format takes effect.
        /// </summary>
        protected override ObservationFormatter<YawObservation> ObservationFormatter =>
            CreateFormatter(Format);

        public static ObservationFormatter<YawObservation> CreateFormatter(string itemFormat)
        {
            return new ObservationFormatter<YawObservation>(obs => obs.Yaw.ToString(itemFormat));
        }
    }
}
