/*
 * Holds one snapshot of a lever-arm calculation: the measured position and elevation, the
 * reference position, elevation and attitude, the resulting lever arm, and flags saying which of
 * these were valid. A new instance starts with every value set to its Invalid form and no flags
 * set.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;

namespace ElleVo.Calculations.RelativeLeverArm.Models
{
    internal class CalculationState
    {
        /// <summary>
        /// Shared all-invalid instance that LeverArmCalculation uses as its State until the first
        /// timer tick replaces it.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();

        public CalculationState()
        {
            MeasuredGeographic2D = Geographic2D.Invalid;
            MeasuredElevation = Length.Invalid;
            ReferenceGeographic2D = Geographic2D.Invalid;
            ReferenceElevation = Length.Invalid;
            ReferenceHeading = Angle.Invalid;
            ReferencePitch = Angle.Invalid;
            ReferenceRoll = Angle.Invalid;
            LeverArm = Engineering3D.Invalid;
            CalculationStateFlags = CalculationStateFlags.None;
        }

        /// <summary>
        /// DoUpdate ORs in one bit for each input that passes its validity check; a value whose
        /// flag is absent keeps its Invalid default.
        /// </summary>
        public CalculationStateFlags CalculationStateFlags { get; set; }

        public Geographic2D MeasuredGeographic2D { get; set; }

        public Length MeasuredElevation { get; set; }

        public Geographic2D ReferenceGeographic2D { get; set; }

        public Length ReferenceElevation { get; set; }

        public Angle ReferenceHeading { get; set; }

        public Angle ReferencePitch { get; set; }

        public Angle ReferenceRoll { get; set; }

        public Engineering3D LeverArm { get; set; }
    }
}
