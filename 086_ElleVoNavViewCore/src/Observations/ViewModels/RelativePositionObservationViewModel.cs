/*
 * Shows a RelativePositionObservation as three Length rows, X, Y and Z, returned as typed values
 * for the grid to format. Update keeps only RelativePositionObservation instances in the base
 * class field.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.Common.Units;

    /// <summary>
    /// ViewModel for the Relative Position Observation
    /// </summary>
    [DisplayName("Relative Position")]
    public class RelativePositionObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelativePositionObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public RelativePositionObservationViewModel(RelativePositionObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Casts the stored field to RelativePositionObservation. All three rows read through it,
        /// so they always describe the same observation.
        /// </summary>
        private RelativePositionObservation UsblObservation
        {
            get { return this.observation as RelativePositionObservation; }
        }

        [Category("Properties")]
        [DisplayName("X")]
        public Length XValue
        {
            get { return this.UsblObservation.XValue; }
        }

        [Category("Properties")]
        [DisplayName("Y")]
        public Length YValue
        {
            get { return this.UsblObservation.YValue; }
        }

        [Category("Properties")]
        [DisplayName("Z")]
        public Length ZValue
        {
            get { return this.UsblObservation.ZValue; }
        }

        /// <summary>
        /// Any other type, or null, is ignored. Storing the same instance again changes nothing,
        /// since the base setter only notifies when the reference differs.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as RelativePositionObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
