using System;
using System.ComponentModel;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// observation base class
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{SystemTime}: {UtcTime}")]
    public abstract class Observation : IObservation, ISystemTime, IComparable<TimeSpan>, IComparable<Observation>
    {
        /// <summary>
        /// Tag starts as an empty string, never null, unless later set to null.
        /// </summary>
        protected Observation(TimeSpan systemTime)
        {
            SystemTime = systemTime;

            Tag = String.Empty;
        }

        [Browsable(false)] 
        public virtual string DisplayName => "Observation";

        /// <summary>
        /// Get the time that the message arrived
        /// </summary>
        public TimeSpan SystemTime { get; private set; }

        /// <summary>
        /// Get the observations time arrived in UTC
        /// </summary>
        public DateTime UtcTime => TimeController.UtcFromSystem(SystemTime);

        /// <summary>
        /// Measured against the current system clock, so it grows each time it is read.
        /// </summary>
        public TimeSpan Age => (TimeController.SystemNow - SystemTime);

        /// <summary>
        /// Optional property of observations used to identify the source of the data
        /// </summary>
        [Browsable(false)]
        public string Tag { get; set; }

        public virtual ViewModels.ObservationViewModel GetViewModel()
        {
            return null;
        }

        /// <summary>
        /// Compares the system time of this instance with the system time of another observation.
        /// </summary>
        /// <returns>
        /// A value indicating the relative order of the two system times.
        /// </returns>
        /// <param name="other">An observation to compare to this instance</param>
        public int CompareTo(Observation other)
        {
            // Orders by arrival system time only, not by UTC or sensor time; other must not be
            // null.
            return this.SystemTime.CompareTo(other.SystemTime);
        }

        /// <summary>
        /// Compares the system time of this instance with a specified time.
        /// </summary>
        /// <returns>
        /// A value indicating the relative order of the system time and <paramref name="other"/>.
        /// </returns>
        /// <param name="other">A time to compare to this instance</param>
        public int CompareTo(TimeSpan other)
        {
            return SystemTime.CompareTo(other);
        }

        /// <summary>
        /// Provides a generic overload of the ToString method
        /// </summary>
        /// <param name="format">value format (currently not used)</param>
        /// <returns>String representation of the observation</returns>
        public virtual string ToString(string format = "f")
        {
            // Always prints UTC to tenths of a second; format is ignored.
            return $"{TimeController.UtcFromSystem(SystemTime).ToString("HH:mm:ss.f")}";
        }
    }
}
