/*
 * Shows a DistanceObservation's distance and its sigma as Length values, both in the "Distance"
 * category. Neither has a DisplayName, so they appear as Distance and SigmaDistance.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Distance")]
    public class DistanceObservationViewModel : ObservationViewModel
    {
        public DistanceObservationViewModel(DistanceObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Null when the held observation is not a DistanceObservation, and both properties then
        /// throw.
        /// </summary>
        private DistanceObservation DistanceObservation =>
            observation as DistanceObservation;
        
        [Category("Distance")]
        public Length Distance => DistanceObservation.Distance;

        [Category("Distance")]
        public Length SigmaDistance => DistanceObservation.SigmaDistance;

        /// <summary>
        /// A type-checked swap: a null or non-DistanceObservation argument changes nothing.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is DistanceObservation dist)
            {
                this.Observation = dist;
            }
        }
    }
}
