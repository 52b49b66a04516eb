using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.ViewModels;
using ElleVo.Framework.ViewModels;

namespace ElleVo.Waypoints.ViewModels
{
    /// <summary>
    /// Wizard page where the user sets how the waypoint files are parsed; the settings are written
    /// back when the page is left.
    /// </summary>
    public class ImportWaypointFileSettingsWizardScreenViewModel : AsyncConfigurationWizardPageViewModel
    {
        public ImportWaypointFileSettingsWizardScreenViewModel(ImportSettings importSettings)
        {
            DisplayName = "File Settings";
            ImportFileSettingsVM = new ImportSettingsViewModel(importSettings, false, false, false);
        }

        public ImportSettingsViewModel ImportFileSettingsVM { get; }

        public override Task<bool> OnLeaving()
        {
            ImportFileSettingsVM.Save();
            return Task.FromResult(true);
        }

        public override bool IsValid()
        {
            return ImportFileSettingsVM.IsValid();
        }
    }
}
