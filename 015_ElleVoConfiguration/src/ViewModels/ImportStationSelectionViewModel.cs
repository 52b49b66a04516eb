/*
 * Lets the user choose a project and one of its stations under a root projects folder, with a
 * folder picker for changing that root. Project names come from the root's subfolders. Station
 * names come from subfolders of <project>/Local that contain a Config folder. Picking a new root
 * reloads projects and selects the first one. Selecting a project reloads the stations and selects
 * the first station, or null when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace ElleVo.Configuration.ViewModels
{
    public class ImportStationSelectionViewModel : Screen
    {
        private string rootProjectsFolder;

        private string selectedProject;

        private string selectedStation;

        private bool isActiveStation;

        private bool isOverrideIsActiveStation;

        private RelayCommand selectFolderCommand;

        /// <summary>
        /// A null, empty or whitespace root folder throws ArgumentException. Stations has to exist
        /// before SelectedProject is assigned, because that setter clears and refills Stations.
        /// </summary>
        public ImportStationSelectionViewModel(string rootProjectsFolder)
        {
            if (string.IsNullOrWhiteSpace(rootProjectsFolder))
                throw new ArgumentException("Invalid Root Folder");

            this.rootProjectsFolder = rootProjectsFolder;
            this.DisplayName = "Import Station";
            this.Stations = new BindableCollection<string>() ;
            this.Projects = new BindableCollection<string>(GetProjects(rootProjectsFolder));
            // With no projects, FirstOrDefault gives null; the setter then does nothing, because
            // the field is already null, and Stations stays empty.
            this.SelectedProject = this.Projects.FirstOrDefault();
        }

        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public bool ShouldSelectStation { get; set; } = true;

        public BindableCollection<string> Projects { get; private set; }


        /// <summary>
        /// Despite the name, this returns the root folder that holds the projects, not a single
        /// project's folder.
        /// </summary>
        public string SelectedProjectFolder
        {
            get
            {
                return this.rootProjectsFolder;
            }
        }

        public string SelectedProject
        {
            get
            {
                return this.selectedProject;
            }
            // A new value reloads Stations before the notification is raised, so bound views
            // already see the new list and the selected station.
            set
            {
                if (value != this.selectedProject)
                {
                    this.selectedProject = value;
                    this.ResetStationsList();
                    this.NotifyOfPropertyChange("SelectedProject");
                }
            }
        }

        public BindableCollection<string> Stations
        {
            get;
            private set;
        }

        public string SelectedStation
        {
            get
            {
                return this.selectedStation;
            }
            set
            {
                if (value != this.selectedStation)
                {
                    this.selectedStation = value;
                    this.NotifyOfPropertyChange("SelectedStation");
                }
            }
        }
        
		/// <summary>
		/// This flag and IsActiveStation are only stored and notified here.
		/// </summary>
		public bool IsOverrideIsActiveStation
        {
            get { return this.isOverrideIsActiveStation; }
            set
            {
                if (value != this.isOverrideIsActiveStation)
                {
                    this.isOverrideIsActiveStation = value;
                    this.NotifyOfPropertyChange("IsOverrideIsActiveStation");
                }
            }
        }

        public bool IsActiveStation
        {
            get { return this.isActiveStation; }
            set
            {
                if (value != this.isActiveStation)
                {
                    this.isActiveStation = value;
                    this.NotifyOfPropertyChange("IsActiveStation");
                }
            }
        }

        /// <summary>
        /// Evaluated lazily and yields only folder names. A missing root yields nothing instead of
        /// throwing.
        /// </summary>
        private static IEnumerable<string> GetProjects(string rootProjectFolder)
        {
            if (Directory.Exists(rootProjectFolder))
            {
                foreach(var dir in Directory.EnumerateDirectories(rootProjectFolder))
                {
                    yield return Path.GetFileName(dir);
                }
            }
        }

        /// <summary>
        /// For example, project folder "root/Alpha" with "root/Alpha/Local/S1/Config" present
        /// yields "S1". A Local subfolder without Config is skipped, and a missing Local folder
        /// ends the sequence.
        /// </summary>
        private static IEnumerable<string> GetStations(string projectFolder)
        {
            if (Directory.Exists(projectFolder))
            {
                var localFolder = Path.Combine(projectFolder, "Local");
                if (!Directory.Exists(localFolder)) yield break;

                foreach (var dir in Directory.EnumerateDirectories(localFolder))
                {
                    if (Directory.Exists(Path.Combine(dir, "Config")))
                    {
                        yield return Path.GetFileName(dir);
                    }
                }
            }
        }

        public ICommand SelectFolderCommand
        {
            get
            {
                if (this.selectFolderCommand == null)
                {
                    // Created on first read and reused; the second delegate is the can-execute
                    // check.
                    this.selectFolderCommand = new RelayCommand(delegate(object param)
                    {
                        this.SelectFolder();
                    }, delegate(object param)
                    {
                        return this.CanSelectFolder();
                    });
                }
                return this.selectFolderCommand;
            }
        }

        private void SelectFolder()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.Title = "Select Root Directory";
            dialog.IsFolderPicker = true;
            dialog.AddToMostRecentlyUsedList = true;
            dialog.InitialDirectory = this.SelectedProjectFolder;
            dialog.EnsurePathExists = true;
            dialog.EnsureReadOnly = false;
            dialog.EnsureValidNames = true;
            dialog.ShowPlacesList = true;

            // The root changes only when the dialog returns OK with a non-empty path that
            // DirectoryInfo accepts.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                if (!string.IsNullOrEmpty(dialog.FileName))
                {
                    if (this.IsValidDirectory(dialog.FileName))
                    {
                        this.rootProjectsFolder = dialog.FileName;
                        this.NotifyOfPropertyChange(() => this.SelectedProjectFolder);

                        this.ResetProjectsList();
                    }
                }
            }
        }

        /// <summary>
        /// True unless the DirectoryInfo constructor throws, for example on a badly formed path; it
        /// does not check that the folder exists.
        /// </summary>
        private bool IsValidDirectory(string fileName)
        {
            try
            {
                var directory = new DirectoryInfo(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void ResetProjectsList()
        {
            this.Projects.Clear();
            this.Projects.AddRange(GetProjects(this.rootProjectsFolder));
            // Selecting the first project cascades through the SelectedProject setter into
            // ResetStationsList.
            this.SelectedProject = this.Projects.FirstOrDefault();
            this.NotifyOfPropertyChange(() => this.Projects);
        }

        private void ResetStationsList()
        {
            this.Stations.Clear();
            // With no project selected, the station list stays empty and SelectedStation becomes
            // null.
            if (selectedProject != null)
            {
                this.Stations.AddRange(GetStations(Path.Combine(this.rootProjectsFolder, selectedProject)));
            }
            this.SelectedStation = this.Stations.FirstOrDefault();
        }


        /// <summary>
        /// Always true, so the folder command is always enabled.
        /// </summary>
        public bool CanSelectFolder()
        {
            return true;
        }
    }
}
