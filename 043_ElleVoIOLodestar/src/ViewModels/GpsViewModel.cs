/*
 * Edits a Lodestar system's GPS configuration through a working GpsConfig. The working config is
 * built from the model's config when the screen initializes and again on revert. The view binds to
 * Config, and HasChanges compares it with the model's live config. SaveChangesAsync hands it to
 * the Gps model and reports failures in a message box instead of rethrowing.
 */
using System;
using System.Diagnostics;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    sealed class GpsViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private GpsConfig config;

        public GpsViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None) : base(dialogButtons)
        {
            DisplayName = "Gps";
            this.lodestarSystem = lodestarSystem;
        }
        
        /// <summary>
        /// Read through the system's current config on every access, so it follows whichever Gps
        /// object that config holds.
        /// </summary>
        public Gps Gps => lodestarSystem.Config.Gps;
        
        public GpsConfig Config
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
            Config = new GpsConfig(Gps.Config);
        }

        public override bool HasChanges()
        {
            // Before initialization Config is null, so the comparison yields null rather than
            // false and no changes are reported.
            return Config?.Equals(Gps.Config) == false;
        }

        public override async System.Threading.Tasks.Task SaveChangesAsync()
        {
            try
            {
                await Gps.ApplyConfigAsync(Config);
            }
            catch (TimeoutException e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("Error saving changes: "+e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
