/*
 * Edits the configuration's Name and Description through a working copy. SaveChanges copies the
 * working copy into the live config, RevertChanges copies it back the other way, and HasChanges
 * compares the two with Equals.
 */
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class UsblCalSettingsViewModel : SaveableScreen
    {
        #region Constructor

        private UsblCalProcessingConfig localConfig;
        private UsblCalProcessingConfig modelConfig;

        public UsblCalSettingsViewModel(UsblCalibration cal, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply) : base(buttons)
        {
            // The same object as cal.Config, not a copy, so SaveChanges writes straight into the
            // calibration.
            modelConfig = cal.Config;
            localConfig = new UsblCalProcessingConfig(cal.Config);
            DisplayName = "Calibration Settings";
            RevertChanges();
        }
        #endregion

        #region Properties

        public string Name
        {
            get => localConfig.Name;
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }
        public string Description
        {
            get => localConfig.Description;
            set
            {
                localConfig.Description = value;
                NotifyOfPropertyChange(nameof(Description));

            }
        }
        #region Public Methods

        public override bool HasChanges()
        {
            return !localConfig.Equals(modelConfig);
        }

        public override void SaveChanges()
        {
            modelConfig.UpdatePropertiesFrom(localConfig);
        }

        public override void RevertChanges()
        {
            // Copies into the existing working copy instead of replacing it, then Refresh
            // announces every property to the bindings.
            localConfig.UpdatePropertiesFrom(modelConfig);
            this.Refresh();
        }
        #endregion


        #endregion
    }
}
