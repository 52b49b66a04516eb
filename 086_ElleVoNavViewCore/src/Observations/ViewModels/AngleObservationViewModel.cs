/*
 * Presents an AngleObservation to a property display under the label "Angle", exposing the angle
 * and its accuracy as read from the held observation on each access.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Angle")]
    public class AngleObservationViewModel : ObservationViewModel
    {
        public AngleObservationViewModel(AngleObservation observation)
            : base(observation)
        {
        }

        private AngleObservation AngleObservation =>
            observation as AngleObservation;

        [Category("Properties")]
        [DisplayName("Angle")]
        public Angle Angle => AngleObservation.Angle;

        /// <summary>
        /// This property has no Category attribute, so a grid that groups by category places "Angle
        /// Accuracy" apart from Angle, which is in "Properties".
        /// </summary>
        [DisplayName("Angle Accuracy")]
        public Angle SigmaAngle => AngleObservation.SigmaAngle;
        
        /// <summary>
        /// Swaps in a new reading only when it is an AngleObservation; null or any other
        /// observation type is ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is AngleObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
