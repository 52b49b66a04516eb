/*
 * Presents a DensityObservation in a property grid as two text rows under the Properties category:
 * the density and its sigma, each converted with its type's own ToString. The base class holds the
 * observation. Update swaps in a newer one of the same type, and the private accessor casts the
 * stored field back on every read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.Common.Units;

    /// <summary>
    /// ViewModel for the Density Observation
    /// </summary>
    [DisplayName("Density")]
    public class DensityObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DensityObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public DensityObservationViewModel(DensityObservation observation)
            : base(observation)
        {
        }

        private DensityObservation DensityObservation
        {
            get { return this.observation as DensityObservation; }
        }

        [Category("Properties")]
        [DisplayName("Density")]
        public string Density
        {
            get { return this.DensityObservation.Density.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("σ Density")]
        public string SigmaDensity
        {
            get { return this.DensityObservation.SigmaDensity.ToString(); }
        }

        /// <summary>
        /// Anything that is not a DensityObservation, including null, is ignored and the current
        /// values stay displayed. Storing the instance already held raises no change notification,
        /// because the base setter only notifies when the reference differs.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as DensityObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
