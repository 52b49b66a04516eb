/*
 * Wizard page that hosts the continuous settings editor over a profile's settings; Save commits
 * the editor's pending changes first and then raises the profile's config-changed notification, so
 * listeners refresh against values already saved.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ContinuousProfileSettingsWizardViewModel : WizardScreen
    {
        readonly ContinuousProfile profile;

        public ContinuousProfileSettingsWizardViewModel(ContinuousProfile profile)
        {
            DisplayName = "Settings";
            this.profile = profile;
            SettingsVM = new ContinuousSettingsViewModel(profile.Settings, ElleVo.Framework.DialogButtons.All);
        }

        public ContinuousSettingsViewModel SettingsVM { get; set; }

        public override void Save()
        {
            SettingsVM.SaveChanges();
            profile.NotifyConfigChanged();
        }
    }
}
