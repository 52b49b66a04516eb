/*
 * Copies one station's Config folder from a project elsewhere into the current project, then
 * offers to open that station. The choice of root, project and station comes from a nested
 * ImportStationSelectionViewModel. Import asks before overwriting an existing station. After a
 * successful copy it can close this screen and ask the shell to open the project with the imported
 * station.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using System.IO;
using System.Diagnostics;
using ElleVo.Framework.Services;

namespace ElleVo.Configuration.ViewModels
{
    public class ImportStationViewModel : Screen
    {
        private readonly string rootProjectsFolder;
        private ImportStationSelectionViewModel importStationSelectionViewModel;
        private IShell shell;

        /// <summary>
        /// A null or whitespace root throws ArgumentException. The root is kept here and also
        /// passed to the selection view model, which can later change its own copy.
        /// </summary>
        public ImportStationViewModel(string rootProjectsFolder, IShell shell)
        {
            if (string.IsNullOrWhiteSpace(rootProjectsFolder))
                throw new ArgumentException("Invalid Root Folder");

            this.rootProjectsFolder = rootProjectsFolder;
            this.shell = shell;
            this.DisplayName = "Import Station";
            this.ImportStationSelectionViewModel = new ImportStationSelectionViewModel(rootProjectsFolder);
        }

        public ImportStationSelectionViewModel ImportStationSelectionViewModel
        {
            get { return this.importStationSelectionViewModel; }
            set
            {
                if (value != this.importStationSelectionViewModel)
                {
                    this.importStationSelectionViewModel = value;
                    this.NotifyOfPropertyChange("ImportStationSelectionViewModel");
                }
            }
        }


        public string ImportStation
        {
            get
            {
                return this.ImportStationSelectionViewModel.SelectedStation;
            }
        }

        public string ImportProject
        {
            get
            {
                return this.ImportStationSelectionViewModel.SelectedProject;
            }
        }

        /// <summary>
        /// This comes from the selection view model, so it follows any folder the user picked
        /// there. The readonly rootProjectsFolder field keeps the constructor's value.
        /// </summary>
        public string ImportRootFolder
        {
            get
            {
                return this.ImportStationSelectionViewModel.SelectedProjectFolder;
            }
        }

        public void Import()
        {
            try
            {
                // Source is <selected root>/<project>/Local/<station>/Config. The target uses the
                // same station name under Config.RootProjectFolder/Local.
                var importStationConfigFolder = Path.Combine(this.ImportRootFolder, this.ImportProject, "Local", this.ImportStation, "Config");
                var currentStationConfigFolder = Path.Combine(Config.RootProjectFolder, "Local", this.ImportStation, "Config");

                if (Directory.Exists(currentStationConfigFolder))
                {
                    // An existing target station needs confirmation; answering No ends the import
                    // before anything is copied.
                    var messageBoxResult =
                        MessageBox.Show(
                            $"Station {this.ImportStation} already exists in the current project.\r\nSelect 'Yes' to overwrite the current station configuration.",
                            "Station Exists", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No);

                    // Back out here
                    if (messageBoxResult == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                // The open-station prompt appears only when CopyFolderContents reports success.
                if (ConfigHelper.CopyFolderContents(importStationConfigFolder, currentStationConfigFolder))
                {
                    var messageBoxResult = MessageBox.Show(
                        $"Successfully imported Station {this.ImportStation}.\r\nSelect 'Yes' to open the new project station.",
                        "Open Project Station", MessageBoxButton.YesNo, MessageBoxImage.Information,
                        MessageBoxButton.No);

                    // Open project here
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        // Opens the current project, Config.ProjectName, with the imported station
                        // as an existing station. The base directory is the root given to this
                        // view model's constructor.
                        var openProjectData = new OpenProjectData(this.rootProjectsFolder)
                        {
                            Project = Config.ProjectName,
                            ExistingStation = this.ImportStation
                        };

                        // Close the dialog
                        this.TryClose(false);

                        // Open the project in the shell
                        this.shell.OpenProject(openProjectData, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the import is written to the trace and not rethrown, so the
                // dialog stays open.
                Trace.WriteLine($"Error importing station: {ex.Message}");
            }
        }

        /// <summary>
        /// Requires a selected station and project. Under Caliburn.Micro's naming convention this
        /// pairs with Import as its guard.
        /// </summary>
        public bool CanImport()
        {
            return !string.IsNullOrWhiteSpace(ImportStation) && !string.IsNullOrWhiteSpace(ImportProject);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
