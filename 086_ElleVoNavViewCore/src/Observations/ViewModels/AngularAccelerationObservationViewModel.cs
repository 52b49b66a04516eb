/*
 * Presents an AngularAccelerationObservation in a property display, with pitch, roll and heading
 * acceleration grouped under "Properties" and labelled with their X, Y and Z axes. Each value is
 * read from the held observation on every access, and nothing is cached here.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Angular Acceleration")]
    public class AngularAccelerationObservationViewModel : ObservationViewModel
    {
        public AngularAccelerationObservationViewModel(AngularAccelerationObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Casts with as, so if the base held some other observation type this would yield null and
        /// each property below would throw NullReferenceException.
        /// </summary>
        private AngularAccelerationObservation AngularAccelerationObservation =>
            observation as AngularAccelerationObservation;

        [Category("Properties")]
        [DisplayName("Pitch (X) Acceleration")]
        public AngularAcceleration PitchAcceleration => AngularAccelerationObservation.PitchAcceleration;

        [Category("Properties")]
        [DisplayName("Roll (Y) Acceleration")]
        public AngularAcceleration RollAcceleration => AngularAccelerationObservation.RollAcceleration;

        [Category("Properties")]
        [DisplayName("Heading (Z) Acceleration")]
        public AngularAcceleration HeadingAcceleration => AngularAccelerationObservation.HeadingAcceleration;
        
        /// <summary>
        /// Assigns only an AngularAccelerationObservation; null or any other type is ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is AngularAccelerationObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
