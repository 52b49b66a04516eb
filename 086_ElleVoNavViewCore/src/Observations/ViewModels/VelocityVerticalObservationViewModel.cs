/*
 * Shows a VelocityVerticalObservation as one Speed row, velocity Z, returned typed for the grid to
 * format. The private accessor casts the base class field back on each read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    using ElleVo.Common.Units;

    /// <summary>
    /// ViewModel for the VelocityVerticalObservation Observation
    /// </summary>
    [DisplayName("Vertical Velocity")]
    public class VelocityVerticalObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityVerticalObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public VelocityVerticalObservationViewModel(VelocityVerticalObservation observation)
            : base(observation)
        {
        }

        private VelocityVerticalObservation VelocityVerticalObservation
        {
            get { return this.observation as VelocityVerticalObservation; }
        }

        [Category("Properties")]
        [DisplayName("Velocity Z")]
        public Speed Z
        {
            get { return this.VelocityVerticalObservation.VelocityZ; }
        }

        /// <summary>
        /// Only a VelocityVerticalObservation replaces the stored one; null and other types are
        /// ignored. Storing the same instance again raises no change notification, because the base
        /// setter compares references.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as VelocityVerticalObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
