using System;
using System.ComponentModel.Composition;

namespace ElleVo.Common.Time
{
    public interface ISystemTime : IComparable<TimeSpan>
    {
        /// <summary>
        /// Gets the time since the system's (Server) clock was set to zero (midnight), January 1, 1970
        /// coordinated universal time (UTC).
        /// </summary>
        TimeSpan SystemTime { get; }

        /// <summary>
        /// Amount of time that has passed since the system started.
        /// </summary>
        TimeSpan Age { get; }

        /// <summary>
        /// The current time in UTC, kept separate from SystemTime, which is measured from the 1970
        /// epoch.
        /// </summary>
        DateTime UtcTime { get; }
    }
}
