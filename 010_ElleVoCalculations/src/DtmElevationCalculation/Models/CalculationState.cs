/*
 * Holds the result of one DTM elevation update: which inputs were valid, the position used, the
 * DTM seabed elevation, the measured altitude and their sum. A new instance has no flags and every
 * value invalid.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.DtmElevationCalculation.Models
{
    internal class CalculationState
    {
        public CalculationState()
        {
            CalculationStateFlags = CalculationStateFlags.None;
            MeasuredBodyGeographic2D = Geographic2D.Invalid;
            SeabedElevation = Length.Invalid;
            MeasuredAltitude = Length.Invalid;
            AltimeterElevation = Length.Invalid;
        }

        public CalculationStateFlags CalculationStateFlags { get; set; }
        public Geographic2D MeasuredBodyGeographic2D { get; set; }
        public Length SeabedElevation { get; set; }
        public Length MeasuredAltitude { get; set; }
        public Length AltimeterElevation { get; set; }

        /// <summary>
        /// One shared all-invalid instance; the status view compares states by reference, so
        /// reusing it means repeated empty updates count as no change.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();
    }
}
