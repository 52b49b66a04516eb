/*
 * Wizard page for choosing a project folder under a base directory held in a shared
 * OpenProjectData. Both the base directory and the chosen project are written straight into that
 * object, so Save has nothing left to do. The project list is read lazily from the base folder's
 * subdirectories. It is dropped and re-read when the user picks a new base folder through the
 * folder command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.Framework;
using ElleVo.Common;
using ElleVo.Common.Commands;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using ElleVo.Framework.Services;

namespace ElleVo.Configuration.ViewModels
{
    public class SelectProjectViewModel : WizardScreen
    {
        private readonly OpenProjectData openProjectData;

        private List<string> projects;

        /// <summary>
        /// A null OpenProjectData throws ArgumentNullException.
        /// </summary>
        public SelectProjectViewModel(OpenProjectData openProjectData)
        {
            if(openProjectData == null)
            {
                throw new ArgumentNullException();
            }
            this.DisplayName = "Select Project";
            this.openProjectData = openProjectData;
        }

        public string BaseDirectory
        {
            get { return this.openProjectData.BaseDirectory; }
        }

        public List<string> Projects
        {
            get
            {
                // Built only on the first read after a reset. If GetDirectories throws, projects
                // stays null, null is returned, and the next read tries again.
                if (this.projects == null)
                {
                    try
                    {
                        var dirs = Directory.GetDirectories(this.openProjectData.BaseDirectory);
                        this.projects = new List<string>(dirs.Length);

                        foreach (var subDir in dirs)
                        {
                            // Only the last path segment is kept, for example "base/Alpha" becomes
                            // "Alpha".
                            this.projects.Add(Path.GetFileName(subDir));
                        }

                        return this.projects;
                    }
                    catch
                    {
                    }
                }

                return this.projects;
            }
        }

        public string SelectedProject
        {
            get { return this.openProjectData.Project; }
            // Writes through to OpenProjectData.Project.
            set
            {
                if (value != this.openProjectData.Project)
                {
                    this.openProjectData.Project = value;
                    this.NotifyOfPropertyChange("SelectedProject");
                }
            }
        }

        /// <summary>
        /// The page is valid once any non-empty project name is set.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.openProjectData.Project);
            }
        }

        /// <summary>
        /// Empty because every edit already lives in openProjectData.
        /// </summary>
        public override void Save()
        {
        }

        private RelayCommand selectFolderCommand;

        public ICommand SelectFolderCommand
        {
            get
            {
                if (this.selectFolderCommand == null)
                {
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
            dialog.InitialDirectory = this.openProjectData.BaseDirectory;
            dialog.EnsurePathExists = true;
            dialog.EnsureReadOnly = false;
            dialog.EnsureValidNames = true;
            dialog.ShowPlacesList = true;

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                if (!string.IsNullOrEmpty(dialog.FileName))
                {
                    if (this.IsValidDirectory(dialog.FileName))
                    {
                        // Changing the base folder does not clear SelectedProject; only the list
                        // is reset.
                        this.openProjectData.BaseDirectory = dialog.FileName;
                        this.NotifyOfPropertyChange(() => this.BaseDirectory);

                        this.ResetProjectsList();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the DirectoryInfo constructor throws; the folder is not checked
        /// for existence.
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

        /// <summary>
        /// Clearing the cache and notifying makes the binding read Projects again, which rescans
        /// the new base folder.
        /// </summary>
        private void ResetProjectsList()
        {
            this.projects = null;
            this.NotifyOfPropertyChange(() => this.Projects);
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
