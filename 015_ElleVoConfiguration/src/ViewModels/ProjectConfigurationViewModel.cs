/*
 * Edits a working copy of the current project configuration for a form. UpdateFromModel copies
 * CurrentConfiguration.ProjectConfiguration into a private object, selects the countries whose
 * codes it lists, and refreshes every binding; most properties then read and write that copy
 * directly. A CollectionChanged handler keeps the copy's numeric country codes in step with
 * SelectedCountries. Save hands the copy to UpdateProjectConfiguration and Revert reloads it, and
 * both commands are enabled only while the copy is unequal to the current configuration.
 * IDataErrorInfo reports an error only for ProjectName.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ISO;
using Caliburn.Micro;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;

namespace ElleVo.Configuration.ViewModels
{
    public class ProjectConfigurationViewModel : Screen, IDataErrorInfo
    {
        private readonly CurrentConfiguration currentConfiguration;
        private ProjectConfiguration projectConfiguration;

        /// <summary>
        /// Defaults to true; the project configuration wizard page sets it to false.
        /// </summary>
        public bool ShowProjectName { get; set; } = true;

        public ProjectConfigurationViewModel(CurrentConfiguration currentConfiguration)
        {
            if (currentConfiguration == null) throw new ArgumentNullException("currentConfiguration");
            this.currentConfiguration = currentConfiguration;

            this.AvailableCountries = new ObservableCollection<Country>(ISO3166.AllCountries);
            this.SelectedCountries = new ObservableCollection<object>();
            this.SelectedCountries.CollectionChanged += SelectedCountries_CollectionChanged;
            
            // The handler is already attached, so adding the initial selection here also rewrites
            // the copy's code array.
            UpdateFromModel();
        }

        private void SelectedCountries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds the whole code array on every add, remove or reset, in selection order, and
            // skips any item that is not a Country.
            this.projectConfiguration.NumericCountryCodes = this.SelectedCountries.OfType<Country>()
                .Select(i => i.CountryCode)
                .ToArray();
        }

        public string ProjectId
        {
            get { return this.projectConfiguration.ProjectId; }
            set { this.projectConfiguration.ProjectId = value; }
        }

        public string ProjectName
        {
            get { return this.projectConfiguration.ProjectName; }
            set { this.projectConfiguration.ProjectName = value; }
        }

        public DateTime StartDate
        {
            get { return this.projectConfiguration.StartDate; }
            set { this.projectConfiguration.StartDate = value; }
        }

        public DateTime? EndDate
        {
            get { return this.projectConfiguration.EndDate; }
            set { this.projectConfiguration.EndDate = value; }
        }

        public string SurveyGeneralType
        {
            get { return this.projectConfiguration.SurveyGeneralType; }
            set { this.projectConfiguration.SurveyGeneralType = value; }
        }

        public string SurveyLayoutDescription
        {
            get { return this.projectConfiguration.SurveyLayoutDescription; }
            set { this.projectConfiguration.SurveyLayoutDescription = value; }
        }

        public string SurveyLocation
        {
            get { return this.projectConfiguration.SurveyLocation; }
            set { this.projectConfiguration.SurveyLocation = value; }
        }

        public ObservableCollection<Country> AvailableCountries { get; }
        /// <summary>
        /// Holds plain objects; only the Country entries in it reach NumericCountryCodes.
        /// </summary>
        public ObservableCollection<Object> SelectedCountries { get; set; }

        public double WesternMostLongitude
        {
            get { return this.projectConfiguration.WesternMostLongitude; }
            set { this.projectConfiguration.WesternMostLongitude = value; }
        }
        public double EasternMostLongitude
        {
            get { return this.projectConfiguration.EasternMostLongitude; }
            set { this.projectConfiguration.EasternMostLongitude = value; }
        }
        public double SouthernMostLatitude
        {
            get { return this.projectConfiguration.SouthernMostLatitude; }
            set { this.projectConfiguration.SouthernMostLatitude = value; }
        }
        public double NorthernMostLatitude
        {
            get { return this.projectConfiguration.NorthernMostLatitude; }
            set { this.projectConfiguration.NorthernMostLatitude = value; }
        }

        public string ClientName
        {
            get { return this.projectConfiguration.ClientName; }
            set { this.projectConfiguration.ClientName = value; }
        }

        public string PositioningContractor
        {
            get { return this.projectConfiguration.PositioningContractor; }
            set { this.projectConfiguration.PositioningContractor = value; }
        }

        public string GeophysicalContractor
        {
            get { return this.projectConfiguration.GeophysicalContractor; }
            set { this.projectConfiguration.GeophysicalContractor = value; }
        }

        public string PositionProcessingContractor
        {
            get { return this.projectConfiguration.PositionProcessingContractor; }
            set { this.projectConfiguration.PositionProcessingContractor = value; }
        }

        public string CreatedBy
        {
            get { return this.projectConfiguration.CreatedBy; }
            set { this.projectConfiguration.CreatedBy = value; }
        }

        public string CheckedBy
        {
            get { return this.projectConfiguration.CheckedBy; }
            set { this.projectConfiguration.CheckedBy = value; }
        }

        public string ApprovedBy
        {
            get { return this.projectConfiguration.ApprovedBy; }
            set { this.projectConfiguration.ApprovedBy = value; }
        }

        public string VesselName
        {
            get { return this.projectConfiguration.VesselName; }
            set { this.projectConfiguration.VesselName = value; }
        }

        public string CompanyLogoPath
        {
            get { return this.projectConfiguration.CompanyLogoPath; }
            set
            {
                // Unlike the other pass-through setters, this one notifies, because BrowseForLogo
                // changes the value from code and the view has to show the new path.
                if (this.projectConfiguration.CompanyLogoPath == value) return;

                this.projectConfiguration.CompanyLogoPath = value;
                this.NotifyOfPropertyChange(() => this.CompanyLogoPath);
            }
        }

        private RelayCommand browseForLogoCommand;
        public ICommand BrowseForLogoCommand
        {
            get
            {
                if (this.browseForLogoCommand == null)
                {
                    this.browseForLogoCommand = new RelayCommand(
                        param => this.BrowseForLogo());
                }

                return this.browseForLogoCommand;
            }
        }

        private void BrowseForLogo()
        {
            // Any exception while building or showing the dialog leaves the stored path as it was.
            try
            {
                // The dialog opens on the current logo path and lists only PNG, BMP, JPG and GIF
                // files.
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    FileName = this.CompanyLogoPath,
                    DefaultExt = ".png",
                    Filter = "(*.PNG;*.BMP;*.JPG;*.GIF)|*.PNG;*.BMP;*.JPG;*.GIF",
                    RestoreDirectory = true
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    // A blank result does not overwrite the existing path.
                    if (!string.IsNullOrWhiteSpace(openFileDialog.FileName))
                    {
                        this.CompanyLogoPath = openFileDialog.FileName;
                    }
                }
            }
            catch
            {

            }
        }

        private void UpdateFromModel()
        {
            // Clearing fires the handler, which writes an empty code array into the old copy that
            // is about to be discarded. It must happen before the new copy is assigned, or it
            // would wipe the new copy's codes. It is skipped on the first call because the handler
            // would dereference the still-null copy.
            if (projectConfiguration != null) SelectedCountries.Clear();
            // Setters write to this new object, not to currentConfiguration.ProjectConfiguration,
            // and CanSave compares the two.
            projectConfiguration = new ProjectConfiguration(currentConfiguration.ProjectConfiguration);
            if (projectConfiguration.NumericCountryCodes != null)
            {
                // foreach keeps iterating the array it read at the start, even though each Add
                // replaces NumericCountryCodes. Unmatched and duplicate-target codes drop out:
                // with codes [A, B] where only A is in AvailableCountries, the copy ends with [A].
                // If no code matches, the handler never fires and the array stays as loaded.
                foreach (var item in projectConfiguration.NumericCountryCodes)
                {
                    Country result = AvailableCountries.FirstOrDefault(i => i.CountryCode == item);
                    if (result != null) SelectedCountries.Add(result); 
                }
            }
            // Raises change notification for every property, since the whole copy was replaced and
            // most setters do not notify.
            this.Refresh();    
        }

        private RelayCommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                // Created on the first read and reused after that.
                return saveCommand ?? (saveCommand = new RelayCommand(
                    param => Save(),
                    param => CanSave));
            }
        }

        public void Save()
        {
            // The view model keeps editing this same object after handing it over; nothing reloads
            // it here.
            this.currentConfiguration.UpdateProjectConfiguration(projectConfiguration);
        }

        public bool CanSave
        {
            get
            {
                // Depends on ProjectConfiguration.Equals, comparing the working copy with the
                // object CurrentConfiguration holds now.
                return !projectConfiguration.Equals(this.currentConfiguration.ProjectConfiguration);
            }
        }

        private RelayCommand revertCommand;
        public ICommand RevertCommand
        {
            get
            {
                // Shares the CanSave guard, so Revert is offered only while there are differences
                // to discard.
                return revertCommand ?? (revertCommand = new RelayCommand(
                    param => Revert(),
                    param => CanSave));
            }
        }

        public void Revert()
        {
            UpdateFromModel();
        }

        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get
            {

                if (propertyName == "ProjectName")
                {
                    // Fails for null, for empty, and for a name that is exactly one space. For
                    // example, " " is rejected, while "  " with two spaces or a tab passes.
                    if (string.IsNullOrEmpty(this.ProjectName) || (this.ProjectName.Contains(" ") && this.ProjectName.Length == 1))
                    {
                        return "Please Enter Valid Project Name";
                    }
                }

                return "";
            }
        }
    }
}
