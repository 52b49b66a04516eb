/*
 * Turns time-ordered observations of one type into a single formatted string per time step or
 * observation. Each formatted value goes both into the returned one-element sequence and into the
 * FormattedObservations history, and the source observation is kept in InterpolatedObsevations.
 * ClearObservations empties only the formatted history. UpdateConfig takes its tag, format, header
 * and alignment from the first configured item only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    ///     Formatter with only 1 output -- e.g Vulcan Range
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BasicFormatter<T, T1> : Formatter<T, T1>, IBasicFormatter, IHaveHeader where T : Observation where T1 : BaseObs
    {
        /// <summary>
        /// Subclasses supply the formatter that turns one observation into the single output string
        /// used by both formatting paths below.
        /// </summary>
        protected abstract ObservationFormatter<T> ObservationFormatter { get; }

        protected BasicFormatter(QueryDataSourceProvider<T> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            FormattedObservations = new List<string>();
        }

        /// <summary>
        ///     Clone from anothe basic formatter
        /// </summary>
        /// <param name="other"></param>
        protected BasicFormatter(BasicFormatter<T, T1> other) : base(other)
        {
            FormattedObservations = new List<string>();
        }

        protected BasicFormatter(XElement element) : base(element)
        {
            FormattedObservations = new List<string>();
        }

        protected override void FormatData(IList<T> observations)
        {
        }

        public override void ClearObservations()
        {
            FormattedObservations.Clear();
        }


        /// <summary>
        /// Interpolates the observations at the requested time, keeps that interpolated
        /// observation, and formats it once. The result is stored in the history and also returned
        /// as a one-element list, so callers still get an IEnumerable.
        /// </summary>
        protected override IEnumerable<string> FormatData(IList<T> observations, TimeSpan time)
        {
            var interpolatedObs = Interpolator.Interpolate(observations, time);

            InterpolatedObsevations.Add(interpolatedObs);
            var formattedObservation = ObservationFormatter.Format(interpolatedObs);
            var betterWorkAround = new List<string>();
            betterWorkAround.Add(formattedObservation);
            FormattedObservations.Add(formattedObservation);
            return betterWorkAround;
        }

        /// <summary>
        /// A null observation produces an empty sequence and leaves the history untouched, so the
        /// histories only hold real observations.
        /// </summary>
        protected override IEnumerable<string> FormatObservation(T observation)
        {
            if (observation != null)
            {
                InterpolatedObsevations.Add(observation);
                var formattedObservation = ObservationFormatter.Format(observation);
                var betterWorkAround = new List<string>();
                betterWorkAround.Add(formattedObservation);
                FormattedObservations.Add(formattedObservation);
                return betterWorkAround;
            }
            return new List<string>();
        }

        public override void UpdateConfig(FormatterConfig formatterConfig)
        {
            // Only the first item counts; further items are ignored, and an empty Items list
            // leaves the current settings unchanged.
            var firstItem = formatterConfig.Items.FirstOrDefault();
            if (firstItem != null)
            {
                VariableName = firstItem.Tag;
                Format = firstItem.Format;
                HeaderName = firstItem.HeaderName;
                Alignment = firstItem.Alignment;
            }
        }
    }
}
