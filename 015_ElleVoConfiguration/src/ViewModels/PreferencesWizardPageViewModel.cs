/*
 * Wraps a PreferencesViewModel, built from the shared CurrentConfiguration, as a wizard page with
 * Priority 21 and a title from the localized Preferences string. Saving the page forwards to that
 * view model's Save.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using Caliburn.Micro;

namespace ElleVo.Configuration.ViewModels
{
    public class PreferencesWizardPageViewModel : WizardScreen
    {
        private readonly PreferencesViewModel preferencesViewModel; 

        public PreferencesWizardPageViewModel(CurrentConfiguration currentConfiguration)
        {
            this.preferencesViewModel = new PreferencesViewModel(currentConfiguration);
            this.DisplayName = ElleVo.Configuration.LocalizedResources.Strings.Preferences;
            this.Priority = 21;
        }

        public PreferencesViewModel PreferencesViewModel
        {
            get { return this.preferencesViewModel; }
        }

        public override void Save()
        {
            this.preferencesViewModel.Save();
        }
    }
}
