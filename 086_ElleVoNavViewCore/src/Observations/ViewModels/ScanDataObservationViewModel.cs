/*
 * Wraps a ScanDataObservation under the display name "Scan Data" without exposing any of its
 * values. Update is overridden with an empty body, so it never assigns Observation.
 */
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Scan Data")]
    public class ScanDataObservationViewModel : ObservationViewModel
    {
        public ScanDataObservationViewModel(ScanDataObservation observation)
            : base(observation)
        {
        }

        private ScanDataObservation ScanDataObservation =>
            observation as ScanDataObservation;

        public override void Update(Observation observation)
        {
        }
    }
}
