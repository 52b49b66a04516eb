/*
 * Shows an IntegerObservation's Value as one read-only property; the class declares no Update
 * override.
 */
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Integer")]
    public class IntegerObservationViewModel : ObservationViewModel
    {
        public IntegerObservationViewModel(IntegerObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Casts inline on every read, so a held observation of another type would make this throw
        /// NullReferenceException.
        /// </summary>
        [Category("Properties")]
        [DisplayName("Value")]
        public int Value => (observation as IntegerObservation).Value;
    }
}
