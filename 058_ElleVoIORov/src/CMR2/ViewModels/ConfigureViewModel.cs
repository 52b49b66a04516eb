/*
 * Dialog that edits a CMR2Config built from the device's current decode config. Ok hands the
 * edited config to the device only when it differs, and Cancel closes without touching the device.
 */
using Caliburn.Micro;

using ElleVo.IO.Rov.CMR2.Models;

namespace ElleVo.IO.Rov.CMR2.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(CMR2Device device)
        {
            this.DisplayName = "Configure CMR2 ROV";

            this.Device = device;
            this.ConfigViewModel = new CMR2ConfigViewModel(new CMR2Config(this.Device.CMR2DecodeStrategy.Config));
        }

        public CMR2Device Device { get; }

        public CMR2ConfigViewModel ConfigViewModel { get; }

        public void Ok()
        {
            // Equal configs skip UpdateConfig, so pressing Ok with nothing changed leaves the
            // device as it was.
            if (!this.Device.CMR2DecodeStrategy.Config.Equals(this.ConfigViewModel.Config))
            {
                this.Device.UpdateConfig(this.ConfigViewModel.Config);
            }

            this.TryClose();
        }

        public void Cancel()
        {
            this.TryClose();
        }
    }
}
