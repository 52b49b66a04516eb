/*
 * Dialog view model that edits a copy of the device's Wp3Config. The file picker writes into the
 * copy. Ok hands the copy to the device only when it differs from the current config, and Cancel
 * closes without applying anything.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework.Results;
using Microsoft.Win32;
using ElleVo.IO.Eiva.Wp3.Models;

namespace ElleVo.IO.Eiva.Wp3.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(Wp3Device device)
        {
            DisplayName = "Configure WP3";
            Device = device;
            UpdateFromModel();
        }

        public Wp3Device Device { get; }

        public Wp3Config Config { get; private set; }

        public string Wp3FileName
        {
            get => Config.Wp3FileName ?? string.Empty;
            set
            {
                Config.Wp3FileName = value;
                NotifyOfPropertyChange(nameof(Wp3FileName));
            }
        }

        private void UpdateFromModel()
        {
            // Working on a copy leaves Device.Config unchanged until Ok is pressed.
            Config = new Wp3Config(Device.Config);
        }

        public async Task SelectInputFileAsync()
        {
            var dlg = new OpenFileDialog
            {
                Filter = "EIVA Waypoint Files (*.wp3,*.wp2)|*.wp3;*.wp2",
                FileName = Wp3FileName
            };

            await Show.CommonDialog(dlg).ExecuteAsync();

            // The dialog's FileName is written back whatever the dialog result, and the setter
            // raises the change notification.
            Wp3FileName = dlg.FileName;
        }

        public void Ok()
        {
            // Equality is by file path, so pressing Ok without changing the path skips
            // UpdateConfig.
            if (!Device.Config.Equals(Config))
                Device.UpdateConfig(Config);
            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }
    }
}
