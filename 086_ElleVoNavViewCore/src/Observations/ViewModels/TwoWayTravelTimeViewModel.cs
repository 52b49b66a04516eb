/*
 * Shows a TwoWayTravelTimeObservation's travel time and turnaround time as TimeSpan values under
 * "Properties". Unlike TwoWayRangeViewModel, it shows no source or target names.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Two-Way Travel Time")]
    public class TwoWayTravelTimeViewModel : ObservationViewModel
    {
        public TwoWayTravelTimeViewModel(TwoWayTravelTimeObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Returns null when the held observation is another type, and both properties then throw.
        /// </summary>
        private TwoWayTravelTimeObservation TwoWayTravelTimeObservation =>
            observation as TwoWayTravelTimeObservation;

        [Category("Properties")]
        [DisplayName("Travel Time")]
        public TimeSpan TravelTime => TwoWayTravelTimeObservation.TravelTime;

        [Category("Properties")]
        [DisplayName("Turnaround Time")]
        public TimeSpan TurnAroundTime => TwoWayTravelTimeObservation.TurnAroundTime;

        /// <summary>
        /// Null and non-matching observations are ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is TwoWayTravelTimeObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
