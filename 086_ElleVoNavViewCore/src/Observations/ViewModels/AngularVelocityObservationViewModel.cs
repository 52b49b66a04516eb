/*
 * Presents an AngularVelocityObservation in a property display, with pitch, roll and heading
 * velocities under "Properties" and labelled with their X, Y and Z axes. All three are read from
 * the held observation each time they are queried.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Angular Velocity")]
    public class AngularVelocityObservationViewModel : ObservationViewModel
    {
        public AngularVelocityObservationViewModel(AngularVelocityObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Returns null if the held observation is not an AngularVelocityObservation, and every
        /// property below would then throw on access.
        /// </summary>
        private AngularVelocityObservation AngularVelocityObservation =>
            observation as AngularVelocityObservation;

        [Category("Properties")]
        [DisplayName("Pitch (X) Velocity")]
        public AngularVelocity PitchVelocity => AngularVelocityObservation.PitchVelocity;

        [Category("Properties")]
        [DisplayName("Roll (Y) Velocity")]
        public AngularVelocity RollVelocity => AngularVelocityObservation.RollVelocity;

        [Category("Properties")]
        [DisplayName("Heading (Z) Velocity")]
        public AngularVelocity HeadingVelocity => AngularVelocityObservation.HeadingVelocity;
        
        /// <summary>
        /// Leaves the current observation in place when given null or a different observation type.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is AngularVelocityObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
