using System;
using System.ComponentModel;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// <see cref="OnePpsObservation"/> provides the system time in which the observation was created and the UTC
    /// time provided by the PPS signal
    /// </summary>
    [DisplayName("1 PPS")]
    public class OnePpsObservation : Observation 
    {
        /// <summary>
        /// SystemTime is the local arrival time, PpsUtcTime the UTC time from the pulse; the two
        /// together relate the system clock to UTC.
        /// </summary>
        public OnePpsObservation(TimeSpan systemTime, DateTime messageUtc)
            : base(systemTime)
        {
            PpsUtcTime = messageUtc;
        }

        public override string DisplayName => Strings.OnePps;

        /// <summary>
        /// Gets or sets the UTC time provided by the PPS signal
        /// </summary>
        public DateTime PpsUtcTime { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new OnePpsObservationViewModel(this);
        }
    }
}
