/*
 * Hosts the Arado configuration dialog. It builds a new AradoConfig from the device's current
 * decode config and wraps it in AradoConfigViewModel, so every edit goes to that new object. Ok
 * pushes the edited config to the device only if it differs, while Cancel closes and leaves the
 * device untouched.
 */
using Caliburn.Micro;
using ElleVo.Framework.Results;
using System.Windows;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.Arado.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(AradoDevice device)
        {
            DisplayName = "Configure Arado Plow";

            Device = device;
            ConfigViewModel = new AradoConfigViewModel(new Models.AradoConfig(Device.AradoDecodeStrategy.Config));
        }

        public AradoDevice Device { get; }

        public AradoConfigViewModel ConfigViewModel { get; }

        public void Ok()
        {
            // Equals decides whether anything changed, so a dialog closed with no edits skips
            // UpdateConfig entirely.
            if (!Device.AradoDecodeStrategy.Config.Equals(ConfigViewModel.Config))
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
