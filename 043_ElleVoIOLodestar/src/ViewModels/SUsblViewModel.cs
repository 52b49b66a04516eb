/*
 * Edits the SUSBL settings of a Lodestar system in a dialog. It works on a copy of the live
 * config, taken at initialization and on revert, and compares that copy with the live config to
 * report changes. On save it hands the copy to the device, showing a message box instead of
 * rethrowing if that fails.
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
    internal sealed class SUsblViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private SusblConfig config;

        public SUsblViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.Default) : base(dialogButtons)
        {
            DisplayName = "SUSBL";
            this.lodestarSystem = lodestarSystem;
        }

        /// <summary>
        /// Resolved through the system config on each access, so it always refers to the current
        /// Susbl object.
        /// </summary>
        public Susbl Susbl => lodestarSystem.Config.Susbl;

        public SusblConfig Config
        {
            get => config;
            private set
            {
                if (config == value) return;
                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }

        public double LatencyMilliseconds
        {
            // Latency is exposed in milliseconds for binding: setting 250 stores a TimeSpan of
            // 0.25 seconds.
            get => Config.Latency.TotalMilliseconds;
            set => Config.Latency = TimeSpan.FromMilliseconds(value);
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new SusblConfig(Susbl.Config);
            // Raised explicitly because LatencyMilliseconds is derived from Config and raises no
            // notification of its own when Config is replaced.
            NotifyOfPropertyChange(nameof(LatencyMilliseconds));
        }

        public override bool HasChanges()
        {
            // Before initialization Config is null, the comparison yields null rather than false,
            // and so no changes are reported.
            return Config?.Equals(Susbl.Config) == false;
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await Susbl.ApplyConfigAsync(Config);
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
