/*
 * Wizard page for choosing a new project's name and the root directory it goes under. Each
 * IDataErrorInfo lookup of SelectedProject checks for a blank name, then invalid file-name
 * characters, then a name DirectoryInfo rejects, then an existing folder of that name under the
 * base directory. The outcome is stored in isProjectNameValid, which IsValid returns. Every
 * indexer lookup then asks the wizard window to re-evaluate its buttons. A folder-picker command
 * can change the base directory.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ISO;
using ElleVo.Framework;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;

namespace ElleVo.Configuration.ViewModels
{
    public class ProjectNameWizardPageViewModel : WizardScreen, IDataErrorInfo
    {
        private string baseDirectory;
        private string selectedProject;
        /// <summary>
        /// Stays false until the indexer is first asked about SelectedProject, so the page starts
        /// invalid even when a name is prefilled.
        /// </summary>
        private bool isProjectNameValid;

        public ProjectNameWizardPageViewModel(string baseDirectory, string selectedProject)
        {
            this.baseDirectory = baseDirectory;
            DisplayName = ElleVo.Configuration.LocalizedResources.Strings.ProjectName;
            this.selectedProject = selectedProject;
        }

        public override void Save()
        {
            this.selectedProject = this.SelectedProject; ;
        }

        public string BaseDirectory { get { return this.baseDirectory; } }

        public string SelectedProject
        {
            get
            {
                return selectedProject;
            }

            set
            {
                if (value != selectedProject)
                {
                    selectedProject = value;
                    NotifyOfPropertyChange(() => SelectedProject);
                }
            }
        }

        public override bool IsValid
        {
            get
            {
                return this.isProjectNameValid;
            }
        } 

        private RelayCommand selectFolderCommand;
        public ICommand SelectFolderCommand
        {
            get
            {
                if (this.selectFolderCommand == null)
                {
                    this.selectFolderCommand = new RelayCommand(
                        param => this.SelectFolder(),
                        param => this.CanSelectFolder());
                }

                return this.selectFolderCommand;
            }
        }

        private void SelectFolder()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog()
                {
                    Title = "Select Root Directory",
                    IsFolderPicker = true,
                    AddToMostRecentlyUsedList = true,
                    InitialDirectory = this.baseDirectory,
                    EnsurePathExists = true,
                    EnsureReadOnly = false,
                    EnsureValidNames = true,
                    ShowPlacesList = true
                };

            // The conditions short-circuit, so cancelling, an empty path, or a path DirectoryInfo
            // rejects all leave the base directory unchanged.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok &&
                !string.IsNullOrEmpty(dialog.FileName) &&
                IsValidDirectory(dialog.FileName))
            {
                this.baseDirectory = dialog.FileName;
                // Only BaseDirectory is notified. isProjectNameValid keeps the result computed
                // against the previous directory until SelectedProject is checked again.
                NotifyOfPropertyChange(() => BaseDirectory);
            }
        }

        private bool IsValidDirectory(string fileName)
        {
            try
            {
                // The DirectoryInfo constructor throws for paths it cannot accept, such as null or
                // empty ones; the directory does not have to exist.
                DirectoryInfo dir = new DirectoryInfo(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CanSelectFolder()
        {
            return true;
        }        
        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get 
            {
                string error = string.Empty;
                // validate rules
                if (propertyName == "SelectedProject")
                {
                    // The checks run in order, and the first one that fails sets the message.
                    if (string.IsNullOrWhiteSpace(this.selectedProject))
                    {
                        this.isProjectNameValid = false;
                       error = "Project name cannot be empty.";
                    }
                    else if (!Config.IsValidFileName(this.selectedProject))
                    {
                        this.isProjectNameValid = false;
                        error = "Project name contains invalid characters.";
                    }
                    else
                    {
                        bool isValidPath = true;
                        try
                        {
                            // Only the bare name is parsed here, so that any exception message can
                            // become the error text.
                            DirectoryInfo dir = new DirectoryInfo(this.selectedProject);
                        }
                        catch (Exception ex)
                        {
                            this.isProjectNameValid = false;
                            error = ex.Message;
                            isValidPath = false;
                        }

                        if (isValidPath)
                        {
                            // For example, "Survey1" is rejected when a Survey1 folder already
                            // exists under the base directory in effect at the time of the lookup.
                            if (Directory.Exists(Path.Combine(this.baseDirectory, this.selectedProject)))
                            {
                                this.isProjectNameValid = false;
                                error = "Project name cannot be duplicate of an existing project.";
                            }
                            else //OK
                            {
                                this.isProjectNameValid = true;
                            }
                        }
                    }
                }

                // Runs for every property lookup, not only SelectedProject, so WizardWindow has to
                // be set before the view binds to this page.
                this.WizardWindow.InvalidateButtons();
                return error;
            }
        }
    }
}
