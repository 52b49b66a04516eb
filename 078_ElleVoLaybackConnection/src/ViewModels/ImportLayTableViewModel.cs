/*
 * Builds an import settings dialog for lay tables. It seeds the settings with the importer's field
 * types, overlays any saved settings file from the local project config folder, and then wraps the
 * settings in an ImportSettingsViewModel. Change checks, saving and reverting go to that view
 * model, and a save also writes the settings back to the file.
 */
using System;
using System.IO;

using Caliburn.Micro;

using ElleVo.Common;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.LaybackConnection.Models;

namespace ElleVo.LaybackConnection.ViewModels
{
    internal class ImportLayTableViewModel : SaveableScreen
    {
        #region Construction

        public ImportLayTableViewModel() : base(DialogButtons.OkCancel | DialogButtons.Apply)
        {
            DisplayName = "Import Lay Table";
            // The field types are set before loading, so a saved file is applied on top of them.
            ImportSettings settings = new ImportSettings()
            {
                Types = GenericLayTableImporter.FieldTypes,
            };
            Settings = settings;
            // Loading happens before ImportSettingsVM is created, so the view model starts from
            // the loaded values.
            TryLoadConfig();
            ImportSettingsVM = new ImportSettingsViewModel(settings, false, true, false);
            
        }

        #endregion

        #region Attributes

        private string ConfigFileName => Path.Combine(Config.LocalConfigProjectFolder, "ImportLayTable.xml");

        #endregion

        #region Properties

        public ImportSettingsViewModel ImportSettingsVM { get; set; }

        public ImportSettings Settings { get; }

        #endregion

        #region Private Methods

        private void TrySaveConfig()
        {
            try
            {
                // Any exception while writing the file is swallowed, so SaveChanges still
                // completes.
                Settings.SaveToFile(ConfigFileName);
            }catch
            {
            }
        }
        private void TryLoadConfig()
        {
            try
            {
                // Any exception while reading the file is swallowed, so construction goes on with
                // the settings as built.
                Settings.LoadFromFile(ConfigFileName);
            }catch
            {
            }
        }
        #endregion
        #region SaveableScreen Members

        public override Boolean HasChanges()
        {
            // Unsaved changes are judged only by whether the settings view model can save.
            return ImportSettingsVM.CanSave();
        }

        public override void SaveChanges()
        {
            ImportSettingsVM.Save();
            // The file is written after the view model has saved, so it holds the settings just
            // applied.
            TrySaveConfig();
        }

        public override void RevertChanges()
        {
            ImportSettingsVM.Revert();
        }

        #endregion

    }
}
