/*
 * Shows a lever arm observation's X, Y and Z Length values in the grid's "Properties" category,
 * read from the current observation on each get. Update adopts the incoming observation only when
 * it is a LeverArmObservation, so other types leave the displayed offsets unchanged.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Lever arm data")]
    public class LeverArmObservationViewModel : ObservationViewModel
    {
        public LeverArmObservationViewModel(LeverArmObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Null for any other observation type, and X, Y and Z dereference it with no check.
        /// </summary>
        private LeverArmObservation LeverArmObservation { get { return Observation as LeverArmObservation; } }

        [Category("Properties")]
        [DisplayName("X")]
        public Length X { get { return LeverArmObservation.X; } }
        
        [Category("Properties")]
        [DisplayName("Y")]
        public Length Y { get { return LeverArmObservation.Y; } }
        
        [Category("Properties")]
        [DisplayName("Z")]
        public Length Z { get { return LeverArmObservation.Z; } }

        public override void Update(Observation observation)
        {
            if (observation is LeverArmObservation leverArmObs)
            {
                Observation = leverArmObs;
            }
        }

    }

}
