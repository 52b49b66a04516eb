using ElleVo.Maps.ViewModels;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates the VM class for only the OutlineViewPage in VehicleWizardView
    /// to wrap up its view as a WizardScreen
    /// </summary>
    public class OutlinePageWizardScreenViewModel : Framework.WizardScreen
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OutlinePageWizardScreenViewModel(Vehicle vehicle)
        {
            // Hosts the 2D outline editor as a wizard page with no dialog buttons of its own.
            DisplayName = "2D Outline";

            // View model
            VM = new ObjectGraphics2DViewModel(vehicle.ObjectGraphics2D, false, true, Framework.DialogButtons.None);
        }

        // underlying view model
        public ObjectGraphics2DViewModel VM { get; set; }

        /// <summary>
        /// Performs save action for the wizard page. Conditionally calls save if valid
        /// </summary>
        public override void Save()
        {
            // Invalid input is dropped without any message. Save does nothing unless IsValid
            // returns true.
            if (VM.IsValid())
                VM.SaveChanges();
        }
    }
}
