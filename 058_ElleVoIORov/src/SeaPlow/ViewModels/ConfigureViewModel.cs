/*
 * Dialog screen that edits a new SeaPlowConfig built from the device's current decode config. Ok
 * pushes the edited config to the device only when it is not Equal to the current one, and Cancel
 * closes without applying anything.
 */
using Caliburn.Micro;
using ElleVo.Framework.Results;

namespace ElleVo.IO.Rov.SeaPlow.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(SeaPlowDevice device)
        {
            DisplayName = $"Configure SeaPlow Plow";
            Device = device;

            ConfigViewModel = new SeaPlowConfigViewModel(new Models.SeaPlowConfig(Device.SeaPlowDecodeStrategy.Config));
        }

        public SeaPlowDevice Device { get; }

        public SeaPlowConfigViewModel ConfigViewModel { get; }

        public void Ok()
        {
            // When the configs are equal, UpdateConfig is skipped, so no configuration-changed
            // notification is raised.
            if (!Device.SeaPlowDecodeStrategy.Config.Equals(ConfigViewModel.Config))
            {
                Device.UpdateConfig(ConfigViewModel.Config);
            }

            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }
    }
}
