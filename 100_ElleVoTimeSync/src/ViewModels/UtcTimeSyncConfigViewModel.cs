/*
 * Hosts the time-sync settings dialog and handles its save and revert cycle. The inner
 * TimeSyncConfigViewModel edits a new TimeSyncConfig built from the live config, so the live
 * settings change only when SaveChanges passes that config to UpdateConfig. After a save or
 * revert, a fresh config and a fresh inner view model replace the old ones.
 */
using System.ComponentModel.Composition;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.TimeSync.Models;

namespace ElleVo.TimeSync.ViewModels
{
    [Export]
    internal sealed class UtcTimeSyncConfigViewModel : SaveableScreen
    {
        private readonly UtcTimeSync utcTimeSync;

        [ImportingConstructor]
        public UtcTimeSyncConfigViewModel(
            UtcTimeSync utcTmeSync,
            DialogButtons dialogButtons = DialogButtons.OkApplyCancel) : base(dialogButtons)
        {
            DisplayName = "Time Synchronization Configuration";
            utcTimeSync = utcTmeSync;
            // Builds the first editable config so that ConfigViewModel is never null once
            // construction finishes.
            UpdateFromModel();
        }

        #region ConfigViewModel

        private TimeSyncConfigViewModel configViewModel;
        public TimeSyncConfigViewModel ConfigViewModel
        {
            get => configViewModel;
            private set
            {
                if (configViewModel == value)
                {
                    return;
                }
                configViewModel = value;
                NotifyOfPropertyChange(nameof(ConfigViewModel));
            }
        }


        #endregion ConfigViewModel

        #region Private Methods

        private void UpdateFromModel()
        {
            ConfigViewModel = new TimeSyncConfigViewModel(new TimeSyncConfig(utcTimeSync.Config));
        }

        #endregion Private Methods

        #region PersistentScreen override
        
        public override bool HasChanges()
        {
            // Uses TimeSyncConfig's own Equals, so only the fields it compares count as changes.
            return !utcTimeSync.Config.Equals(ConfigViewModel.Config);
        }

        public override void SaveChanges()
        {
            if (!HasChanges())
            {
                return;
            }
            utcTimeSync.UpdateConfig(ConfigViewModel.Config);
            // Rebuilding from the model after UpdateConfig makes the dialog start again from the
            // settings UtcTimeSync now holds.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            // Reverting replaces the inner view model, which drops every unsaved edit.
            UpdateFromModel();
        }

        #endregion PersistentScreen override
    }
}
