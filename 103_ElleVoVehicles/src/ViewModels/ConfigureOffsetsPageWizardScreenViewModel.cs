using System.Linq;
using ElleVo.Framework;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates the VM class for only the Configure Offsets Page in VehicleWizardView
    /// to wrap up its view as a WizardScreen
    /// </summary>
    public class ConfigureOffsetsPageWizardScreenViewModel : WizardScreen
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigureOffsetsPageWizardScreenViewModel(Vehicle vehicle)
        {
            // Hosts the offsets editor as a wizard page.
            DisplayName = "Offset Locations";

            VM = new ConfigureOffsetsPageViewModel(vehicle, DialogButtons.None);

            // Add is called before anything else, so the first entry is this new offset, inherited
            // from any selected one, and it is the one named Origin.
            VM.Add(); // Add un-editable origin first

            // The name is taken from localized resources, so the origin's name depends on the UI
            // language.
            VM.OffsetLocations.First().Name = LocalizedResources.Strings.Origin;
        }

        // underlying view model
        public ConfigureOffsetsPageViewModel VM { get; set; }

        /// <summary>
        /// Performs save action for the wizard page.
        /// </summary>
        public override void Save()
        {
            VM.SaveChanges();
        }
    }
}
