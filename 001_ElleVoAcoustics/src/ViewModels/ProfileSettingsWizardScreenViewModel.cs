/*
 * Wizard step for a profile's name, location and UTC time stamp. The constructor copies them from
 * the given SvImportSettings, the view edits plain auto-properties, and Save writes all three back
 * onto that same settings object.
 */
using System;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    class ProfileSettingsWizardScreenViewModel : WizardScreen
    {
        private SvImportSettings settings;

        public ProfileSettingsWizardScreenViewModel(SvImportSettings settings)
        {
            DisplayName = "Settings";
            this.settings = settings;
            Name = settings.Name;
            Location = settings.Location;
            TimeStampUtc = settings.TimeStampUtc;
        }

        public string Name { get; set; }
        public Geographic2D Location { get; set; }
        public DateTime TimeStampUtc { get; set; }

        public override void Save()
        {
            settings.Name = Name;
            settings.Location = Location;
            settings.TimeStampUtc = TimeStampUtc;
        }
    }
}
