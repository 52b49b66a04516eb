/*
 * Presents a PressureObservation as two text rows under Properties: the pressure and its sigma,
 * each converted with plain ToString. Update swaps in only another PressureObservation, and the
 * private accessor casts the base class field back on every read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// ViewModel for the Pressure Observation
    /// </summary>
    [DisplayName("Pressure")]
    public class PressureObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PressureObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public PressureObservationViewModel(PressureObservation observation)
            : base(observation)
        {
        }

        private PressureObservation PressureObservation
        {
            get { return this.observation as PressureObservation; }
        }

        [Category("Properties")]
        [DisplayName("Pressure")]
        public string Pressure
        {
            get { return this.PressureObservation.Pressure.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("σ Pressure")]
        public string SigmaPressure
        {
            get { return this.PressureObservation.SigmaPressure.ToString(); }
        }

        /// <summary>
        /// Null or any other observation type leaves the current values displayed. Storing the same
        /// instance again raises no change notification.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as PressureObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
