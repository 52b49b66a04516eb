/*
 * Holds the result of one update tick: flags saying which inputs were present, valid and fresh
 * enough, plus those observations themselves. A new instance has no flags and null observations.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.PredictedPosition.Models
{
    internal class CalculationState
    {
        public CalculationState()
        {
            CalculationStateFlags = CalculationStateFlags.None;
        }

        public CalculationStateFlags CalculationStateFlags { get; set; }

        public Geographic2DObservation Geographic2DObservation { get; set; }

        public LinearVelocityObservation LinearVelocityObservation { get; set; }

        public LinearAccelerationObservation LinearAccelerationObservation { get; set; }

        public HeadingObservation HeadingObservation { get; set; }

        public AngularVelocityObservation AngularVelocityObservation { get; set; }

        public AngularAccelerationObservation AngularAccelerationObservation { get; set; }

        /// <summary>
        /// One shared instance with no flags, used as the calculation's State until the first tick
        /// replaces it.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();
    }
}
