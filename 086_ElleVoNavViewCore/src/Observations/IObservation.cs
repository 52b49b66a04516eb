using System;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// What every observation has, whatever it measures: when it arrived and where it came from.
    /// </summary>
    public interface IObservation
    {
        /// <summary>
        /// Name of the observation type for display.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// System time at which the observation arrived.
        /// </summary>
        TimeSpan SystemTime { get; }

        /// <summary>
        /// The arrival time in UTC.
        /// </summary>
        DateTime UtcTime { get; }

        /// <summary>
        /// Time since arrival, against the current system clock.
        /// </summary>
        TimeSpan Age { get; }

        /// <summary>
        /// Identifies the source of the data; may be empty.
        /// </summary>
        string Tag { get; set; }
    }
}
