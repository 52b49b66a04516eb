/*
 * Shows a LinearVelocityObservation's X, Y and Z velocities under "Properties". Although the
 * members are named velocity, they are typed as Speed values.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Linear Velocity")]
    public class LinearVelocityObservationViewModel : ObservationViewModel
    {
        public LinearVelocityObservationViewModel(LinearVelocityObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Null if the held observation is not a LinearVelocityObservation, which would make each
        /// property throw.
        /// </summary>
        private LinearVelocityObservation LinearVelocityObservation =>
            observation as LinearVelocityObservation;

        [Category("Properties")]
        [DisplayName("X Velocity")]
        public Speed XVelocity => LinearVelocityObservation.XVelocity;

        [Category("Properties")]
        [DisplayName("Y Velocity")]
        public Speed YVelocity => LinearVelocityObservation.YVelocity;

        [Category("Properties")]
        [DisplayName("Z Velocity")]
        public Speed ZVelocity => LinearVelocityObservation.ZVelocity;
        
        /// <summary>
        /// Replaces the observation only with another LinearVelocityObservation; anything else is
        /// ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is LinearVelocityObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
