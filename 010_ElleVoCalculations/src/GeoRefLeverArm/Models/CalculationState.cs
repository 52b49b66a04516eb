/*
 * Holds a set of status flags together with the last position, heading, pitch/roll and elevation
 * observations for a calculation.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    internal class CalculationState
    {
        /// <summary>
        /// A single shared instance with flags None, used by Calculation as its initial state.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();

        public CalculationState()
        {
            CalculationStateFlags = CalculationStateFlags.None;
        }

        public CalculationStateFlags CalculationStateFlags { get; set; }

        public Geographic2DObservation Geographic2DObservation { get; set; }

        public HeadingObservation HeadingObservation { get; set; }

        public PitchRollObservation PitchRollObservation { get; set; }

        public ElevationObservation ElevationObservation { get; set; }
    }
}
