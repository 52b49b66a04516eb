/*
 * Presents an ElevationObservation as two text rows under Properties: the elevation and its sigma,
 * both converted with plain ToString and no extra formatting. Update replaces the stored
 * observation only with another ElevationObservation. The private accessor then casts the base
 * class field back for each row, so both rows describe the same observation.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// ViewModel for the Elevation Observation
    /// </summary>
    [DisplayName("Elevation")]
    public class ElevationObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElevationObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public ElevationObservationViewModel(ElevationObservation observation)
            : base(observation)
        {
        }

        private ElevationObservation ElevationObservation
        {
            get { return this.observation as ElevationObservation; }
        }

        [Category("Properties")]
        [DisplayName("Elevation")]
        public string Elevation
        {
            get { return this.ElevationObservation.Elevation.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("σ Elevation")]
        public string SigmaElevation
        {
            get { return this.ElevationObservation.SigmaElevation.ToString(); }
        }

        /// <summary>
        /// Null or any other observation type leaves the rows unchanged. Only a new
        /// ElevationObservation reference reaches the base setter's change notification.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as ElevationObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
