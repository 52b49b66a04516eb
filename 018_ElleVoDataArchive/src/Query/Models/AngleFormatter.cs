/*
 * Turns angle observations into text for query output. The lookup blends the two samples around a
 * requested time, and the formatter writes the result with the configured format string.
 * Interpolate is public and static, and the Interpolator property wraps it.
 */
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    internal class AngleFormatter : BasicFormatter<AngleObservation, AngleObs>
    {
        public AngleFormatter(QueryDataSourceProvider<AngleObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            // New formatters start with the angle type's default display format. The XElement
            // constructor leaves Format to the base class.
            Format = Angle.DefaultDisplayFormat;
        }

        public AngleFormatter(XElement element) : base(element)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName => Strings.AngleFormatter;

        protected override ObservationInterpolation<AngleObservation> Interpolator => new ObservationInterpolation<AngleObservation>(Interpolate);

        public static AngleObservation Interpolate(TimeSpan systemTime, IList<AngleObservation> observations)
        {
            // Times outside the sampled range give Angle.Invalid rather than an end value. The
            // bounds come from the list ends, so the list is expected in time order.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new AngleObservation(systemTime, Angle.Invalid);
            }

            var next = GetNext(systemTime, observations);
            var obsNext = observations.ElementAt(next);
            // An exact time match is returned as stored, without blending.
            if (obsNext.SystemTime == systemTime)
            {
                return obsNext;
            }

            var prev = GetPrevious(next, observations);
            // With no earlier sample, the next one is returned unchanged.
            if (prev == null)
            {
                return obsNext;
            }

            return prev.Lerp(obsNext, systemTime);
        }

        /// <summary>
        /// A new formatter is built from the current Format on each read, so a changed Format
        /// applies to the next formatter taken.
        /// </summary>
        protected override ObservationFormatter<AngleObservation> ObservationFormatter => CreateFormatter(Format);

        public static ObservationFormatter<AngleObservation> CreateFormatter(string itemFormat)
        {
            return new ObservationFormatter<AngleObservation>(obs => obs.Angle.ToString(itemFormat));
        }
    }
}
