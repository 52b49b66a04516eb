/*
 * Binds the generic provider status view model to pitch and roll observations, passing the
 * provider straight to the base constructor and adding no state.
 */
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusPitchRollProviderViewModel : StatusObservationProviderViewModel<PitchRollObservation>
    {
        public StatusPitchRollProviderViewModel(ObservationProvider<PitchRollObservation> observationProvider)
            : base(observationProvider)
        { }
    }
}
