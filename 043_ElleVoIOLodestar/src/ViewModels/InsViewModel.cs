/*
 * Edits the INS settings through a working copy of the unit's INS config, taken at first
 * initialization and again on revert. HasChanges compares the copy with the live config, and
 * SaveChangesAsync sends the copy with ApplyConfigAsync. A timeout or any other exception is
 * logged and shown in an error box, so the caller never sees the failure.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The INS settings tab: a copy of the unit's Ins config is edited and sent to the
    /// unit on save.
    /// </summary>
    internal sealed class InsViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private InsConfig config;

        public InsViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None) : base(dialogButtons)
        {
            DisplayName = "INS";
            this.lodestarSystem = lodestarSystem;
        }

        public Ins Ins => lodestarSystem.Config.Ins;

        public InsConfig Config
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
            // Copying keeps the live config untouched until save; because the copy is always a new
            // object, the reference check in the Config setter lets the notification through.
            Config = new InsConfig(Ins.Config);
        }

        public override bool HasChanges()
        {
            // A null Config, as before initialization, makes the expression false instead of
            // throwing.
            return !Config?.Equals(Ins.Config) ?? false;
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await Ins.ApplyConfigAsync(Config);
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
            // Revert takes a fresh copy, dropping every edit.
            UpdateFromModel();
        }
    }
}
