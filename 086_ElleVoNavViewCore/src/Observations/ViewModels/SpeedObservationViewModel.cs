/*
 * Shows a SpeedObservation as a single row, exposing its Speed value typed so the grid formats it.
 * The property named SV is displayed as Speed through its DisplayName.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    using ElleVo.Common.Units;

    [DisplayName("Speed")]
    public class SpeedObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpeedObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public SpeedObservationViewModel(SpeedObservation observation)
            : base(observation)
        {
        }

        private SpeedObservation SpeedObservation
        {
            get { return this.observation as SpeedObservation; }
        }

        [Category("Properties")]
        [DisplayName("Speed")]
        public Speed SV
        {
            get { return this.SpeedObservation.Speed; }
        }

        /// <summary>
        /// Only a SpeedObservation replaces the stored one; anything else, including null, leaves
        /// the row as it was.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as SpeedObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
