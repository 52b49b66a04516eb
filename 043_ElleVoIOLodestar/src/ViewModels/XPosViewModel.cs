/*
 * Edits XPos device settings in a dialog on a copy of the live config, taken at initialization and
 * on revert. Changes are detected by comparing the copy with the live config. Saving hands the
 * copy to the device, and timeouts and other errors are traced and shown rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal sealed class XPosViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private XPosConfig config;

        public XPosViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.Default) : base(dialogButtons)
        {
            DisplayName = "XPos";
            this.lodestarSystem = lodestarSystem;
        }

        /// <summary>
        /// Resolved through the system config on each access, so it always refers to the current
        /// XPos object.
        /// </summary>
        public XPos XPos => lodestarSystem.Config.XPos;

        public XPosConfig Config
        {
            get => config;
            private set
            {
                if (config == value) return;
                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // Working on a copy keeps edits out of the live config until SaveChangesAsync applies
            // them.
            Config = new XPosConfig(XPos.Config);
        }

        public override bool HasChanges()
        {
            // Before initialization Config is null, the comparison yields null rather than false,
            // and no changes are reported.
            return Config?.Equals(XPos.Config) == false;
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await XPos.ApplyConfigAsync(Config);
            }
            catch (TimeoutException timeoutEx)
            {
                Trace.WriteLine(timeoutEx);
                MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);

                MessageBox.Show("Error saving changes: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
