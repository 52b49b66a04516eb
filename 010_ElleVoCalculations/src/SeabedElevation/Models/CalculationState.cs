/*
 * Holds one snapshot of the seabed elevation calculation: the measured body position, elevation,
 * attitude and altitude, the values derived from them, and flags saying which inputs and outputs
 * were valid. Every value starts as Invalid and the flags start as None, so a snapshot returned
 * early still reads as having no result.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Calculations.SeabedElevation.Models
{
    internal class CalculationState
    {
        /// <summary>
        /// Shared all-Invalid snapshot used before the first update. Because it is a single
        /// instance, changing it through the public setters would change it for every holder.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();

        public CalculationState()
        {
            CalculationStateFlags = CalculationStateFlags.None;
            this.MeasuredBodyGeographic2D = Geographic2D.Invalid;
            this.MeasuredBodyElevation = Length.Invalid;
            this.MeasuredAltitude = Length.Invalid;
            this.MeasuredBodyHeading = Angle.Invalid;
            this.MeasuredBodyPitch = Angle.Invalid;
            this.MeasuredBodyRoll = Angle.Invalid;
            this.CorrectedSensorElevation = Length.Invalid;
            this.CorrectedAltitude = Length.Invalid;
            this.SeabedElevation = Length.Invalid;
            this.SeabedGeographic2D = Geographic2D.Invalid;
        }

        public CalculationStateFlags CalculationStateFlags { get; set; }

        public Geographic2D MeasuredBodyGeographic2D { get; set; }

        public Length MeasuredBodyElevation { get; set; }

        public Length MeasuredAltitude { get; set; }

        public Angle MeasuredBodyHeading { get; set; }

        public Angle MeasuredBodyPitch { get; set; }

        public Angle MeasuredBodyRoll { get; set; }

        public Length CorrectedSensorElevation { get; set; }

        public Length CorrectedAltitude { get; set; }

        public Length SeabedElevation { get; set; }

        public Geographic2D SeabedGeographic2D { get; set; }
    }
}
