using ElleVo.Framework;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Wizard step for the vehicle's attributes settings. Save writes straight to the vehicle with no
    /// change check.
    /// </summary>
    public class AttributesPageWizardScreenViewModel : WizardScreen
    {
        public AttributesPageWizardScreenViewModel(Vehicle vehicle)
        {
            this.DisplayName = "Attributes";
            VM = new AttributesPageViewModel(vehicle, DialogButtons.None);
        }

        public AttributesPageViewModel VM { get; set; }

        public override void Save()
        {
            VM.SaveChanges();
        }
    }
}
