/*
 * Wraps a ProjectConfigurationViewModel as a wizard page with Priority 20, titled from the
 * localized ProjectConfigurationTitle string. It turns ShowProjectName off, and its Save forwards
 * to the inner view model, which writes the working copy into CurrentConfiguration.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using Caliburn.Micro;

namespace ElleVo.Configuration.ViewModels
{
    public class ProjectConfigurationWizardPageViewModel : WizardScreen
    {
        private readonly ProjectConfigurationViewModel projectConfigurationViewModel;

        public ProjectConfigurationWizardPageViewModel(CurrentConfiguration currentConfiguration)
        {
            projectConfigurationViewModel = new ProjectConfigurationViewModel(currentConfiguration);
            projectConfigurationViewModel.ShowProjectName = false;
            this.DisplayName = ElleVo.Configuration.LocalizedResources.Strings.ProjectConfigurationTitle;
            this.Priority = 20;
        }

        public ProjectConfigurationViewModel ProjectConfigurationViewModel
        {
            get { return projectConfigurationViewModel; }
        }

        public override void Save()
        {
            this.projectConfigurationViewModel.Save();
        }
    }
}
