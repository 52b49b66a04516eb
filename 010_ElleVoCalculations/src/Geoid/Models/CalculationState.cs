/*
 * Mutable result of one geoid step: status flags, the reference position and elevation, the
 * undulation and the calculated height.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.Geoid.Models
{
    internal class CalculationState
    {
        /// <summary>
        /// One shared instance with default property values.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();
        public CalculationStateFlags CalculationStateFlags { get; set; }
        public Geographic2D ReferenceGeographic2D { get; set; }
        public Length ReferenceElevation { get; set; }
        public Length Undulation { get; set; }
        public Length CalculatedHeight { get; set; }
    }
}
