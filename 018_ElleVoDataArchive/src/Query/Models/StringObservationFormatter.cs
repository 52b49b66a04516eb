/*
 * Formats text observations as one column holding the raw string. Text has no unit, so GetUnit
 * gives null, and values are never blended: between samples the earlier text is held. The
 * formatter from CreateFormatter outputs each observation's Value as is.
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
    class StringObservationFormatter : BasicUnitFormatter<StringObservation, StringObs>
#pragma warning restore S110 // Inheritance tree of classes should not be too deep
    {
        public StringObservationFormatter(QueryDataSourceProvider<StringObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
        }

        public StringObservationFormatter(XElement element) : base(element)
        {
        }

        #region Properties

        public override string DisplayName => Strings.StringFormatter;

        public override Type PropertyType => typeof(string);

        protected override Unit GetUnit(int? code)
        {
            // Strings have no unit of measure, so every code maps to null.
            return null;
        }

        protected override ObservationInterpolation<StringObservation> Interpolator => new ObservationInterpolation<StringObservation>(
            (systemTime, observations) =>
            {
                // An empty list, or a time outside the stored time range, gives an empty string at
                // the requested time.
                if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                {
                    return new StringObservation(systemTime, string.Empty);
                }

                var next = Formatter<StringObservation, StringObs>.GetNext(systemTime, observations);
                var nextObservation = observations.ElementAt(next);

                if (nextObservation.SystemTime == systemTime)
                {
                    return nextObservation;
                }

                // There is no Lerp here, so a time between two samples takes the earlier sample's
                // text. A value sampled at 10 s stays in force until the next sample at 15 s, and
                // the next sample is used only when GetPrevious finds none.
                var previousObservation = GetPrevious(next, observations);
                return previousObservation ?? nextObservation;
            });

        protected override ObservationFormatter<StringObservation> ObservationFormatter => CreateFormatter();

        #endregion

        #region Static Methods

        /// <summary>
        /// Ignores unit and format settings and writes Value unchanged.
        /// </summary>
        public static ObservationFormatter<StringObservation> CreateFormatter()
        {
            return new ObservationFormatter<StringObservation>(
                obs => obs.Value);
        }

        #endregion
    }
}
