/*
 * Presents a HeadingObservation as two text rows under Properties: the heading and its sigma, each
 * converted with plain ToString. Update keeps only HeadingObservation instances in the base class
 * field, and the private accessor casts that field back for every read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// HeadingObservationViewModel
    /// </summary>
    [DisplayName("Heading")]
    public class HeadingObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeadingObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public HeadingObservationViewModel(HeadingObservation observation)
            : base(observation)
        {
        }

        private HeadingObservation HeadingObservation
        {
            get { return this.observation as HeadingObservation; }
        }

        [Category("Properties")]
        [DisplayName("Heading")]
        public string Heading
        {
            get { return this.HeadingObservation.Heading.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("σ Heading")]
        public string SigmaHeading
        {
            get { return this.HeadingObservation.SigmaHeading.ToString(); }
        }

        /// <summary>
        /// Null or any other observation type is ignored, so the previous heading stays displayed.
        /// Passing the instance already held triggers no notification, since the base setter
        /// compares references first.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as HeadingObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
