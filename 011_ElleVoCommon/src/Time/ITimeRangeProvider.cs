using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Events;

namespace ElleVo.Common.Time
{
    /// <summary>
    /// The time range provider is the authority of the start and end times for
    /// playback data. 
    /// </summary>
    public interface ITimeRangeProvider
    {
        /// <summary>
        /// Event raised when the start time has changed.
        /// </summary>
        event EventHandler<EventArgs<DateTime>> StartTimeChanged;

        /// <summary>
        /// Event raised when the end time has changed.
        /// </summary>
        event EventHandler<EventArgs<DateTime>> EndTimeChanged;
    }
}
