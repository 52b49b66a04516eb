/*
 * Wizard page that either names a new station or picks one to import. When the option is not
 * ProjectAndStation, it serves instead as a new-or-import project page. IsNewStation and
 * IsImportStation are two views of a single flag. StationName and IsValid follow that flag: in
 * create mode they use the typed name and its cached validation result, and in import mode they
 * use the station selected in ImportStationSelectionViewModel. The typed name is validated at
 * construction and again on each IDataErrorInfo lookup of SelectedStation.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Types;
using ElleVo.Framework;
using System.ComponentModel;

namespace ElleVo.Configuration.ViewModels
{
    public sealed class StationNameWizardPageViewModel : WizardScreen, IDataErrorInfo
    {
        private ImportStationSelectionViewModel importStationSelectionViewModel;

        private bool isNewStation;
        private bool isActiveStation;
        private string selectedStation;
        private bool isStationNameValid;

        public StationNameWizardPageViewModel(string selectedStation, string rootProjectsFolder, StationSelectOptions option)
        {
            // The page starts in create mode, with the station marked active.
            this.isNewStation = true;
            this.isActiveStation = true;
            this.selectedStation = selectedStation;

            // Only ProjectAndStation shows station options. Any other option switches the title,
            // the labels and the import view model's ShouldSelectStation to the project variant.
            this.ShowStationOptions = option == Common.Types.StationSelectOptions.ProjectAndStation;
            this.DisplayName = ShowStationOptions ? ElleVo.Configuration.LocalizedResources.Strings.StationName : "New or Import Project";
            this.ImportStationSelectionViewModel = new ImportStationSelectionViewModel(rootProjectsFolder);
            this.ImportStationSelectionViewModel.ShouldSelectStation = this.ShowStationOptions;
            // A new import selection changes IsValid, so the wizard re-checks its buttons.
            this.ImportStationSelectionViewModel.PropertyChanged += (s, e) => this.NotifyOfPropertyChange(() => this.IsValid);
            string error;
            // Validating here gives IsValid a correct value before the view first queries the
            // indexer, so a prefilled valid name makes the page valid at once.
            this.isStationNameValid = ValidateStationName(out error);
        }

        public override void Save()
        {
            // Stores the name in effect, which is the typed name in create mode or the import
            // selection in import mode. No change notification is raised.
            this.selectedStation = this.StationName;
        }

        public bool ShowStationOptions { get; }

        public string ImportExistingString
        {
            get
            {
                if (!this.ShowStationOptions)
                {
                    return ElleVo.Configuration.LocalizedResources.Strings.ImportExistingProject;
                }
                return ElleVo.Configuration.LocalizedResources.Strings.ImportExistingStation;
            }
        }

        public string CreateNewString
        {
            get
            {
                if (!this.ShowStationOptions)
                {
                    return ElleVo.Configuration.LocalizedResources.Strings.CreateNewProject;
                }
                return ElleVo.Configuration.LocalizedResources.Strings.CreateNewStation;
            }
        }

        public string StationName
        {
            get
            {
                if (!this.isNewStation)
                {
                    return this.ImportStation;
                }
                return this.selectedStation;
            }
        }

        public bool IsNewStation
        {
            get
            {
                return isNewStation;
            }
            set
            {
                if (value != isNewStation)
                {
                    isNewStation = value;
                    NotifyOfPropertyChange(() => IsNewStation);
                    // Both notifications are raised because the two properties read the same
                    // field.
                    NotifyOfPropertyChange(() => IsImportStation);
                }
            }
        }

        public bool IsActiveStation
        {
            get
            {
                return isActiveStation;
            }
            set
            {
                if (value != isActiveStation)
                {
                    isActiveStation = value;
                    NotifyOfPropertyChange(() => IsActiveStation);
                }
            }
        }

        public bool IsImportStation
        {
            get
            {
                return !isNewStation;
            }
            set
            {
                // IsImportStation is the negation of isNewStation, so a requested value equal to
                // isNewStation means a change. For example, with isNewStation true, setting
                // IsImportStation to true flips the field to false.
                if (value == isNewStation)
                {
                    isNewStation = !value;
                    NotifyOfPropertyChange(() => IsImportStation);
                    NotifyOfPropertyChange(() => IsNewStation);
                }
            }
        }

        public string SelectedStation
        {
            get
            {
                return selectedStation;
            }

            set
            {
                if (value != selectedStation)
                {
                    selectedStation = value;
                    NotifyOfPropertyChange(() => SelectedStation);
                }
            }
        }

        public ImportStationSelectionViewModel ImportStationSelectionViewModel
        {
            get
            {
                return importStationSelectionViewModel;
            }
            set
            {
                if (value != importStationSelectionViewModel)
                {
                    importStationSelectionViewModel = value;
                    NotifyOfPropertyChange(() => ImportStationSelectionViewModel);
                }
            }
        }

        public string ImportStation
        {
            get
            {
                // Reads straight through to the import view model; in import mode a null or empty
                // selection makes IsValid false.
                return importStationSelectionViewModel.SelectedStation;
            }
        }

        public string ImportProject
        {
            get
            {
                return importStationSelectionViewModel.SelectedProject;
            }
        }

        public string ImportProjectFolder
        {
            get
            {
                return importStationSelectionViewModel.SelectedProjectFolder;
            }
        }

        /// <summary>
        /// Reflects the typed name when creating, otherwise whether an import is selected.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (!this.isNewStation)
                {
                    return !string.IsNullOrEmpty(this.ImportStation);
                }
                return this.isStationNameValid;
            }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get
            {
                if (propertyName == "SelectedStation")
                {
                    string error;
                    // Refreshes the cached flag on each lookup but does not raise IsValid, so the
                    // wizard sees the new value on its next read.
                    this.isStationNameValid = ValidateStationName(out error);
                    return error;
                }
                else return "";
            }
        }

        private bool ValidateStationName(out string errorMsg)
        {
            // A whitespace-only name fails this first check. Unlike the project name page, no
            // check for an existing folder is made.
            if (string.IsNullOrWhiteSpace(this.selectedStation))
            {
                errorMsg = "Station name cannot be empty.";
                return false;
            }

            if (!Config.IsValidFileName(this.selectedStation))
            {
                errorMsg = "Station name cannot contain invalid characters";
                return false;
            }

            // An empty message tells the WPF IDataErrorInfo binding that there is no error.
            errorMsg = string.Empty;
            return true;
        }
    }
}
