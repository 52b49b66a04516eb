/*
 * Shows a PitchRollObservation as four rows: pitch and roll as Angle values, and their sigmas as
 * nullable Angle values, all left for the grid to format. Update swaps in only another
 * PitchRollObservation, and the typed accessor reads it back from the base class field.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// ViewModel for the Pitch Roll Observation
    /// </summary>
    [DisplayName("Pitch/Roll")]
    public class PitchRollObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PitchRollObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public PitchRollObservationViewModel(PitchRollObservation observation)
            : base(observation)
        {
        }

        private PitchRollObservation PitchRollObservation
        {
            get { return this.observation as PitchRollObservation; }
        }

        [Category("Properties")]
        [DisplayName("Pitch")]
        public Angle Pitch
        {
            get { return this.PitchRollObservation.Pitch; }
        }

        [Category("Properties")]
        [DisplayName("Roll")]
        public Angle Roll
        {
            get { return this.PitchRollObservation.Roll; }
        }

        /// <summary>
        /// The sigma can be absent. A null Angle? is passed straight to the grid rather than
        /// replaced with a default.
        /// </summary>
        [Category("Properties")]
        [DisplayName("σ Pitch")]
        public Angle? SigmaPitch
        {
            get { return this.PitchRollObservation.SigmaPitch; }
        }

        [Category("Properties")]
        [DisplayName("σ Roll")]
        public Angle? SigmaRoll
        {
            get { return this.PitchRollObservation.SigmaRoll;  }
        }

        /// <summary>
        /// Other observation types and null are ignored. Passing the instance already held triggers
        /// no change notification, because the base setter compares references before raising
        /// OnPropertyChanged.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as PitchRollObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
