/*
 * Hosts an ImportSettingsViewModel in a saveable dialog screen and passes the screen's validation,
 * change detection, save and revert calls straight through to it. Two lazily built commands open
 * file dialogs limited to one settings-file extension. They save the settings to, or load them
 * from, the chosen file.
 */
using System.IO;
using System.Windows.Input;
using Microsoft.Win32;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.Common;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class EditImportSettingsViewModel : SaveableScreen
    {
        private const string loadSaveFilter = "Survey Suite Import Settings File(*.4di)|*.4di";
        private RelayCommand saveToFileCommand;
        private RelayCommand loadFromFileCommand;

        /// <summary>
        /// By default the dialog shows Ok, Cancel and Apply buttons.
        /// </summary>
        public EditImportSettingsViewModel(ImportSettings importSettings,
            DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply)
            : base(dialogButtons)
        {
            DisplayName = "Edit Import Settings";
            ImportSettingsViewModel = new ImportSettingsViewModel(importSettings, true, true, true);
        }

        public ImportSettingsViewModel ImportSettingsViewModel { get; set; }

        public override bool IsValid()
        {
            return ImportSettingsViewModel.IsValid();
        }

        /// <summary>
        /// The screen counts as changed whenever the inner view model reports that it can save.
        /// </summary>
        public override bool HasChanges()
        {
            return ImportSettingsViewModel.CanSave();
        }

        public override void SaveChanges()
        {
            ImportSettingsViewModel.Save();
        }

        public override void RevertChanges()
        {
            ImportSettingsViewModel.Revert();
        }

        public ICommand SaveToFileCommand
        {
            get
            {
                // Built on first access and reused, so bindings always get the same command
                // object. Its can-execute check always returns true.
                if (saveToFileCommand == null)
                {
                    saveToFileCommand = new RelayCommand(param => SaveToFile(), param => CanSaveToFile());
                }
                return saveToFileCommand;
            }
        }

        private void SaveToFile()
        {
            var dlg = new SaveFileDialog
            {
                Filter = loadSaveFilter,
                AddExtension = true
            };
            // Cancelling the dialog or getting a blank file name ends here without touching the
            // settings.
            if (dlg.ShowDialog() != true || string.IsNullOrWhiteSpace(dlg.FileName))
                return;

            // Any exception from saving is swallowed and reported only through a message box, so
            // it does not leave this method.
            try
            {
                ImportSettingsViewModel.SaveToFile(dlg.FileName);
            }
            catch
            {
                MessageBox.Show("failed to save waypoint import settings");
            }
        }

        public bool CanSaveToFile()
        {
            return true;
        }

        public ICommand LoadFromFileCommand
        {
            get
            {
                if (loadFromFileCommand == null)
                {
                    loadFromFileCommand = new RelayCommand(param => LoadFromFile(), param => CanLoadFromFile());
                }
                return loadFromFileCommand;
            }
        }

        private void LoadFromFile()
        {
            var dlg = new OpenFileDialog {Filter = loadSaveFilter, CheckFileExists = true};
            
            // Only a confirmed dialog with a non-blank file name loads. Unlike saving, exceptions
            // from LoadFromFile are not caught here.
            if (dlg.ShowDialog() == true)
            {
                if(!string.IsNullOrWhiteSpace(dlg.FileName))
                    ImportSettingsViewModel.LoadFromFile(dlg.FileName);
            }
        }

        public bool CanLoadFromFile()
        {
            return true;
        }

    }
}
