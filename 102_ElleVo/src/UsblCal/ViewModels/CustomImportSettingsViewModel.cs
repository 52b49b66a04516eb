/*
 * Wizard page that hosts an ImportSettingsViewModel for the given settings and passes Save on to
 * it.
 */
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.Geodetics;
using System.Windows;
using ElleVo.Common;

namespace ElleVo.UsblCal.ViewModels
{
    class CustomImportSettingsViewModel : WizardScreen
    {
        public CustomImportSettingsViewModel(ImportSettings settings)
        {
            DisplayName = "Import Settings";

            ImportSettingsVM = new ImportSettingsViewModel(settings,
                true, true,false);
        }

        public ImportSettingsViewModel ImportSettingsVM { get; set; }

        public override void Save()
        {
            ImportSettingsVM.Save();
        }
    }
}
