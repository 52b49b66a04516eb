/*
 * Wizard page where the user edits file import settings, picks an input horizontal CRS, and saves
 * or loads those settings as a file. It wraps an ImportSettingsViewModel and copies that model's
 * field definitions into its own observable collection whenever the model reports any property
 * change. When the wizard commits, it forwards Save to the model. The subscription is removed when
 * the page closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Microsoft.Win32;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes.Importers.ViewModels
{
    public class ImportFromFileViewModel : WizardScreen
    {
        #region Properties

        public ImportSettingsViewModel ImportFileSettingsVM
        {
            get; private set;
        }

        /// <summary>
        /// A copy of the wrapped model's list, rebuilt in full by UpdateFieldDefinitions. Items
        /// added here are not pushed back to the model.
        /// </summary>
        public ObservableCollection<FieldDefinitionViewModel> FieldDefinitions
        {
            get; set;
        }

        /// <summary>
        /// Read afresh from the Geodesy singleton on every get.
        /// </summary>
        public IEnumerable<IHorizontalCrs> AvailableCRSs
        {
            get => Geodesy.Instance.HorizontalSystems;
        }

        private IHorizontalCrs horizontalCrs;
        /// <summary>
        /// RouteImporter reads this after the dialog closes to choose the import CRS. A change
        /// notice is raised only when the value differs.
        /// </summary>
        public IHorizontalCrs HorizontalCrs
        {
            get => this.horizontalCrs;
            set
            {
                if (value != this.horizontalCrs)
                {
                    this.horizontalCrs = value;
                    this.NotifyOfPropertyChange(nameof(HorizontalCrs));
                }
            }
        }
        #endregion

        private const string loadSaveFilter = "Nordwell Import Settings File(*.4dr)|*.4dr";
        /// <summary>
        /// The last argument to ImportSettingsViewModel is always false here. The CRS starts as the
        /// working system, and the handler is attached after the first fill, so construction fills
        /// the list only once.
        /// </summary>
        public ImportFromFileViewModel(ImportSettings importFileSettings, bool showTag = true, bool showMult = true)
        {
            this.Priority = 1;
            this.DisplayName = "File Settings";
            ImportFileSettingsVM = new ImportSettingsViewModel(importFileSettings, showTag, showMult, false);
            FieldDefinitions = new ObservableCollection<FieldDefinitionViewModel>();
            UpdateFieldDefinitions();
            this.HorizontalCrs = Geodesy.Instance.Working;
            ImportFileSettingsVM.PropertyChanged += OnImportFileSettingsVMPropertyChanged;
        }

        /// <summary>
        /// Any property name triggers a full rebuild, not only changes to the field list.
        /// </summary>
        private void OnImportFileSettingsVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateFieldDefinitions();
        }

        private void UpdateFieldDefinitions()
        {
            FieldDefinitions.Clear();

            foreach (var fieldDef in ImportFileSettingsVM.FieldDefinitions)
            {
                FieldDefinitions.Add(fieldDef);
            }
        }

        /// <summary>
        /// Only a closing deactivation unsubscribes, so a page that is hidden and shown again keeps
        /// tracking the model.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                ImportFileSettingsVM.PropertyChanged -= OnImportFileSettingsVMPropertyChanged;
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Commits the edits to the wrapped model. RouteImporter calls this on every page after the
        /// dialog returns true.
        /// </summary>
        public override void Save()
        {
            ImportFileSettingsVM.Save();
        }

        #region Save Command

        private RelayCommand saveToFileCommand;
        /// <summary>
        /// Created once, on first read. CanSaveToFile always allows it.
        /// </summary>
        public ICommand SaveToFileCommand
        {
            get
            {
                if (saveToFileCommand == null)
                {
                    saveToFileCommand = new RelayCommand(param => this.SaveToFile(), param => this.CanSaveToFile());
                }
                return saveToFileCommand;
            }
        }

        /// <summary>
        /// A cancelled dialog does nothing. Only errors from writing the file are caught, and they
        /// show a fixed message with no detail.
        /// </summary>
        private void SaveToFile()
        {
            SaveFileDialog dialog = new SaveFileDialog();

            dialog.Filter = loadSaveFilter;
            dialog.AddExtension = true;
            var result = dialog.ShowDialog();

            try
            {
                if (result == true)
                    ImportFileSettingsVM.SaveToFile(dialog.FileName);
            }
            catch
            {
                MessageBox.Show("failed to save route import settings");
            }
        }

        public bool CanSaveToFile()
        {
            return true;
        }

        #endregion

        #region Load Command

        private RelayCommand loadFromFileCommand;
        /// <summary>
        /// Created once, on first read. CanLoadFromFile always allows it.
        /// </summary>
        public ICommand LoadFromFileCommand
        {
            get
            {
                if (loadFromFileCommand == null)
                {
                    loadFromFileCommand = new RelayCommand(param => this.LoadFromFile(), param => this.CanLoadFromFile());
                }
                return loadFromFileCommand;
            }
        }

        private void LoadFromFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = loadSaveFilter;
            dialog.CheckFileExists = true;
            var result = dialog.ShowDialog();

            try
            {
                // A blank file name is ignored, as is a cancelled dialog. A failed load shows a
                // fixed message.
                if(result == true && !string.IsNullOrWhiteSpace(dialog.FileName))
                    ImportFileSettingsVM.LoadFromFile(dialog.FileName);
            }
            catch
            {
                MessageBox.Show("Failed to load route import settings from file");
            }
        }

        public bool CanLoadFromFile()
        {
            return true;
        }

        #endregion
    }
}
