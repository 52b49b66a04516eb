/*
 * Edits the IMU settings on a private copy of the unit's IMU config, taken when the screen first
 * initializes and again on revert. Change detection compares the copy with the live config, and
 * save hands the copy to ApplyConfigAsync. Failures while saving are logged with Trace and shown
 * in a message box, with a separate text for timeouts, and are not rethrown.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The IMU (lever arm and mounting angles) settings tab: a copy of the unit's Imu config is edited and sent to the
    /// unit on save.
    /// </summary>
    internal sealed class ImuViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private ImuConfig config;

        public ImuViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None) : base(dialogButtons)
        {
            DisplayName = "IMU";
            this.lodestarSystem = lodestarSystem;
        }

        public Imu Imu => lodestarSystem.Config.Imu;

        public ImuConfig Config
        {
            get => config;
            private set
            {
                if (config == value)
                {
                    return;
                }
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
            // Bindings edit a copy so the live config is untouched before save; each copy is a new
            // object, so the Config setter always raises its notification.
            Config = new ImuConfig(Imu.Config);
        }

        public override bool HasChanges()
        {
            // Before OnInitialize has run, Config is null, the lifted negation yields null, and
            // the result falls back to false.
            return !Config?.Equals(Imu.Config) ?? false;
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await Imu.ApplyConfigAsync(Config);
            }
            catch (TimeoutException timeoutEx)
            {
                System.Diagnostics.Trace.WriteLine(timeoutEx);
                Framework.MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                Framework.MessageBox.Show("Error saving changes: " + ex.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
