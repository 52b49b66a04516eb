/*
 * Shows a UsblObservation as four Length rows: the X, Y and Z values and an accuracy, all returned
 * typed for the grid to format. Update stores only UsblObservation instances, and the private
 * accessor casts them back from the base class field for every row.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// ViewModel for the Usbl Observation
    /// </summary>
    [DisplayName("USBL")]
    public class UsblObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UsblObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public UsblObservationViewModel(UsblObservation observation)
            : base(observation)
        {
        }

        private UsblObservation UsblObservation
        {
            get { return this.observation as UsblObservation; }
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

        [Category("Properties")]
        [DisplayName("Accuracy")]
        public Length Accuracy
        {
            // Accuracy is a single Length, not one value per axis.
            get { return this.UsblObservation.Accuracy; }
        }

        [Category("Properties")]
        public override void Update(Observation observation)
        {
            // Null and other observation types are ignored, leaving the current rows in place.
            // Storing the instance already held raises no change notification, because the base
            // setter compares references.
            var obs = observation as UsblObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
