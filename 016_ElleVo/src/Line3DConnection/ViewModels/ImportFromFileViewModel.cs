/*
 * A wizard page for the file part of a 3D line import. It wraps an ImportSettingsViewModel for the
 * parsing options, mirrors that model's field definitions into its own collection, and keeps
 * editable copies of the horizontal CRS and local reference (origin, elevation, rotation) taken
 * from the shared Line3DImportSettings. Save writes the copies back and then saves the inner view
 * model. The two commands round-trip the settings through a .4dr file chosen in a file dialog, and
 * loading refreshes the copies from the settings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.Geodetics;
using Microsoft.Win32;

namespace ElleVo.Line3DConnection.ViewModels
{
    public class ImportFromFileViewModel : WizardScreen
    {
        public ImportFromFileViewModel(Line3DImportSettings line3DImportSettings, bool showTag = true, bool showMult = true)
        {
            Priority = 1;
            DisplayName = "File Settings";
            this.line3DImportSettings = line3DImportSettings;
            // The showTag and showMult flags are passed on to the inner view model unchanged.
            ImportFileSettingsVM = new ImportSettingsViewModel(line3DImportSettings, showTag, showMult, false);
            FieldDefinitions = new ObservableCollection<FieldDefinitionViewModel>();
            // The list is filled once here, before the change handler is attached; from then on
            // every inner property change rebuilds it.
            UpdateFieldDefinitions();
            HorizontalCrs = line3DImportSettings.HorizontalCrs;
            IsLocal = line3DImportSettings.IsLocal;
            ReferenceGeo2D = line3DImportSettings.ReferenceGeo2D;
            ReferenceElevation = line3DImportSettings.ReferenceElevation;
            ReferenceRotation = line3DImportSettings.ReferenceRotation;
            // This subscription is removed in OnDeactivate when the page closes.
            ImportFileSettingsVM.PropertyChanged += OnImportFileSettingsVMPropertyChanged;
        }

        public ImportSettingsViewModel ImportFileSettingsVM { get; private set; }

        public ObservableCollection<FieldDefinitionViewModel> FieldDefinitions { get; set; }

        public IEnumerable<IHorizontalCrs> AvailableCRSs
        {
            get { return Geodesy.Instance.HorizontalSystems; }
        }

        public IHorizontalCrs HorizontalCrs
        {
            get { return horizontalCrs; }
            set
            {
                // Notification is raised only on an actual change, and the same pattern applies to
                // the other reference setters.
                if (value != horizontalCrs)
                {
                    horizontalCrs = value;
                    NotifyOfPropertyChange("HorizontalCrs");
                }
            }
        }

        public bool IsLocal
        {
            get { return isLocal; }
            set
            {
                if (value != isLocal)
                {
                    isLocal = value;
                    NotifyOfPropertyChange("IsLocal");
                    // The reference values are announced again even though they did not change,
                    // together with CanEditReference, which depends on IsLocal.
                    NotifyOfPropertyChange("ReferenceGeo2D");
                    NotifyOfPropertyChange("ReferenceElevation");
                    NotifyOfPropertyChange("ReferenceRotation");
                    NotifyOfPropertyChange("CanEditReference");
                }
            }
        }

        public Geographic2D ReferenceGeo2D
        {
            get { return referenceGeo2D; }
            set
            {
                if (value != referenceGeo2D)
                {
                    referenceGeo2D = value;
                    NotifyOfPropertyChange("ReferenceGeo2D");
                }
            }
        }

        public Length ReferenceElevation
        {
            get { return referenceElevation; }
            set
            {
                if (value != referenceElevation)
                {
                    referenceElevation = value;
                    NotifyOfPropertyChange("ReferenceElevation");
                }
            }
        }

        public Angle ReferenceRotation
        {
            get { return referenceRotation; }
            set
            {
                if (value != referenceRotation)
                {
                    referenceRotation = value;
                    NotifyOfPropertyChange("ReferenceRotation");
                }
            }
        }

        public bool CanEditReference
        {
            // Reference fields can be edited only for a local system, and only when
            // Security.IsSupervisor is true.
            get { return IsLocal && Security.IsSupervisor; }
        }

        private void OnImportFileSettingsVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the inner view model, whatever its name, rebuilds the whole
            // list.
            UpdateFieldDefinitions();
        }

        private void UpdateFieldDefinitions()
        {
            // Clearing and refilling keeps the same collection instance, so bindings to
            // FieldDefinitions stay attached and receive a reset followed by adds.
            FieldDefinitions.Clear();

            foreach (var item in ImportFileSettingsVM.FieldDefinitions)
            {
                FieldDefinitions.Add(item);
            }
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Only a closing deactivation unsubscribes; a page that is only deactivated keeps
                // listening to the inner view model.
                ImportFileSettingsVM.PropertyChanged -= OnImportFileSettingsVMPropertyChanged;
            }

            base.OnDeactivate(close);
        }

        public override void Save()
        {
            // Each value is compared first so that unchanged settings are not reassigned.
            if (line3DImportSettings.HorizontalCrs != HorizontalCrs)
                line3DImportSettings.HorizontalCrs = HorizontalCrs;

            if (line3DImportSettings.IsLocal != IsLocal)
                line3DImportSettings.IsLocal = IsLocal;

            // Reference values are written only when the saved settings are local; for a non-local
            // system, edits to them on this page are not stored.
            if (line3DImportSettings.IsLocal)
            {
                if (line3DImportSettings.ReferenceGeo2D != ReferenceGeo2D)
                    line3DImportSettings.ReferenceGeo2D = ReferenceGeo2D;

                if (line3DImportSettings.ReferenceElevation != ReferenceElevation)
                    line3DImportSettings.ReferenceElevation = ReferenceElevation;

                if (line3DImportSettings.ReferenceRotation != ReferenceRotation)
                    line3DImportSettings.ReferenceRotation = ReferenceRotation;
            }

            // The inner parsing options are saved last, after the CRS and reference values.
            ImportFileSettingsVM.Save();
        }

        public ICommand SaveToFileCommand
        {
            get
            {
                // The command is created on first access and then cached for later reads.
                if (saveToFileCommand == null)
                {
                    saveToFileCommand = new RelayCommand(
                        (param) => SaveToFile(),
                        (param) => CanSaveToFile());
                }

                return saveToFileCommand;
            }
        }
        private void SaveToFile()
        {
            var dlg = new SaveFileDialog();
            dlg.Filter = loadSaveFilter;
            // With this filter, the dialog appends .4dr when the user types a file name without an
            // extension.
            dlg.AddExtension = true;
            var dialogResult = dlg.ShowDialog();

            // A cancelled dialog or a blank name returns without saving anything.
            if (!dialogResult.GetValueOrDefault() || string.IsNullOrWhiteSpace(dlg.FileName))
                return;

            try
            {
                // Save runs first so that the file holds the page's current edits, and it commits
                // them to line3DImportSettings even if writing the file then fails.
                Save();
                line3DImportSettings.SaveToFile(dlg.FileName);
            }
            catch
            {
                // Any exception from Save or from the file write ends here, and the user sees only
                // this message.
                MessageBox.Show("Failed to save line 3D import settings");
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
                    loadFromFileCommand = new RelayCommand(
                        (param) => LoadFromFile(),
                        (param) => CanLoadFromFile());
                }

                return loadFromFileCommand;
            }
        }
        private void LoadFromFile()
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = loadSaveFilter;
            dlg.CheckFileExists = true;

            var dialogResult = dlg.ShowDialog();

            try
            {
                // Loading changes line3DImportSettings; this page's CRS and reference copies
                // are then refreshed from it.
                if (dialogResult.GetValueOrDefault() && !string.IsNullOrWhiteSpace(dlg.FileName))
                {
                    // Only this page's own copies are refreshed below; FieldDefinitions is rebuilt
                    // only if the inner view model raises PropertyChanged.
                    line3DImportSettings.LoadFromFile(dlg.FileName);
                    HorizontalCrs = line3DImportSettings.HorizontalCrs;
                    IsLocal = line3DImportSettings.IsLocal;
                    ReferenceGeo2D = line3DImportSettings.ReferenceGeo2D;
                    ReferenceElevation = line3DImportSettings.ReferenceElevation;
                    ReferenceRotation = line3DImportSettings.ReferenceRotation;
                }
            }
            catch
            {
                // A failure inside LoadFromFile leaves this page's copies as they were, because
                // they are assigned only after it returns.
                MessageBox.Show("Failed to load line 3D import settings from file");
            }
        }

        public bool CanLoadFromFile()
        {
            return true;
        }

        IHorizontalCrs horizontalCrs;
        bool isLocal;
        Geographic2D referenceGeo2D;
        Length referenceElevation;
        Angle referenceRotation;

        private Line3DImportSettings line3DImportSettings;

        /// <summary>
        /// The text before the pipe is the label shown in the dialog, and the text after it is the
        /// pattern; both dialogs use this filter.
        /// </summary>
        private const string loadSaveFilter = "4D Nav Line 3D Import Settings File(*.4dr)|*.4dr";

        private RelayCommand saveToFileCommand;
        private RelayCommand loadFromFileCommand;
    }
}
