/*
 * A wizard step that edits a vehicle's 3D visual through a Configure3DObjectViewModel built from
 * it, with Save passing straight to that model's SaveChanges.
 */
using ElleVo.Framework;
using ElleVo.NavViewCore.Visualizations.ViewModels;

namespace ElleVo.Vehicles.ViewModels
{
    public class Configure3DPageWizardScreenViewModel : WizardScreen
    {
        public Configure3DPageWizardScreenViewModel(Vehicle vehicle)
        {
            DisplayName = "3D Model";
            VM = new Configure3DObjectViewModel(vehicle.Visual3DObject);
        }

        public Configure3DObjectViewModel VM { get; set; }

        public override void Save()
        {
            VM.SaveChanges();
        }
    }
}
