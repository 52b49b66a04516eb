/*
 * Three delegate wrappers. ObservationFormatter yields one column and CompoundObservationFormatter
 * several; both cast a base Observation to T in FormatObs. ObservationInterpolation calls an
 * interpolation delegate with the time and series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>Formats an observation as one output column.</summary>
    public class ObservationFormatter<T> : IObservationFormatter where T : Observation
    {
        private readonly Func<T, string> format;

        public ObservationFormatter(Func<T, string> format)
        {
            this.format = format;
        }

        public string Format(T observation) => format(observation);

        /// <summary>
        /// The cast throws InvalidCastException for an observation that is not a T. The single
        /// string becomes a one-element array.
        /// </summary>
        public string[] FormatObs(Observation obs) => new[] { Format((T)obs) };
    }

    /// <summary>Formats an observation as several output columns.</summary>
    public class CompoundObservationFormatter<T> : IObservationFormatter where T : Observation
    {
        private readonly Func<T, IEnumerable<string>> format;

        public CompoundObservationFormatter(Func<T, IEnumerable<string>> format)
        {
            this.format = format;
        }

        public IEnumerable<string> Format(T observation) => format(observation);

        /// <summary>
        /// Lazy: each observation is formatted only when the outer sequence is enumerated.
        /// </summary>
        public IEnumerable<IEnumerable<string>> Format(IEnumerable<T> observations) => observations.Select(Format);

        public string[] FormatObs(Observation obs) => Format((T)obs).ToArray();
    }

    /// <summary>Gives the observation at a time from a time-ordered series.</summary>
    public class ObservationInterpolation<T> where T : Observation
    {
        private readonly Func<TimeSpan, IList<T>, T> interpolate;

        public ObservationInterpolation(Func<TimeSpan, IList<T>, T> interpolate)
        {
            this.interpolate = interpolate;
        }

        /// <summary>
        /// The public argument order (series, time) is swapped for the delegate (time, series).
        /// </summary>
        public T Interpolate(IList<T> observations, TimeSpan systemTime) => interpolate(systemTime, observations);
    }
}
