using ElleVo.Framework;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Wizard step for the vehicle's calculation settings. Save writes straight to the vehicle with no
    /// change check.
    /// </summary>
    public class CalculationPageWizardScreenViewModel : WizardScreen
    {
        public CalculationPageWizardScreenViewModel(RealTimeVehicle vehicle)
        {
            this.DisplayName = "Calculation";
            VM = new CalculationPageViewModel(vehicle, DialogButtons.None);
        }

        public CalculationPageViewModel VM { get; set; }

        public override void Save()
        {
            VM.SaveChanges();
        }
    }
}
