using System;

using ElleVo.Common;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Interface that defines what it means to be able to provide a current sample (speed/speed error/set).
    /// </summary>
    public interface ICurrentSampleProvider
    {
        string Name { get; }

        /// <summary>
        /// Fires when a new current sample is available either because the current sample has just been calculated and/or because
        /// the recent time window defined by the Recent Time Span is no longer valid (the current sample is no longer valid).
        /// </summary>
        event EventHandler<CurrentSample>? NewCurrentSample;
    }
}
