/*
 * Wizard page for choosing an existing station or naming a new one within the project chosen in
 * OpenProjectData. All choices are written through to that object. The station list is recomputed
 * on every read, and a project change only raises a notification that makes bindings read it
 * again. Choosing a new station adds any INewStationWizardScreen pages resolved from IoC to the
 * wizard, and switching back removes them. Validation serves both the wizard's IsValid and WPF
 * through IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using ElleVo.Framework;
using ElleVo.Common;
using Caliburn.Micro;
using ElleVo.Configuration.Interfaces;
using ElleVo.Framework.Services;

namespace ElleVo.Configuration.ViewModels
{
    public class SelectStationViewModel : WizardScreen, IDataErrorInfo
    {
        private OpenProjectData openProjectData;
        
        private IEnumerable<INewStationWizardScreen> newStationScreens;

        public SelectStationViewModel(OpenProjectData openProjectData)
        {
            if(openProjectData == null)
            {
                throw new ArgumentNullException();
            }
            this.DisplayName = "Select Station";
            this.openProjectData = openProjectData;

            // The subscription comes first so later project changes refresh the list. Reading
            // Stations below already sets ExistingStation to the first station, and the assignment
            // repeats that.
            this.openProjectData.ProjectChanged += this.ProjectChanged;
            this.ExistingStation = this.Stations.FirstOrDefault();

            try
            {
                // If resolution throws, an empty sequence is used, and the new-station branch then
                // adds no pages.
                this.newStationScreens = IoC.GetAll<INewStationWizardScreen>();
            }
            catch
            {
                this.newStationScreens = Enumerable.Empty<INewStationWizardScreen>();
            }
        }

        /// <summary>
        /// Notifying Stations makes the binding call the getter again, which also resets
        /// ExistingStation to the first station of the new project.
        /// </summary>
        private void ProjectChanged(object sender, EventArgs e)
        {
            this.NotifyOfPropertyChange(() => this.Stations);
        }


        public IEnumerable<string> Stations
        {
            get
            {
                // A fresh list on every read. With no project it stays empty, and ExistingStation
                // is left as it was.
                var enumerable = new List<string>();

                if (string.IsNullOrEmpty(this.openProjectData.Project))
                {
                    return enumerable;
                }

                try
                {
                    // Scans <base>/<project>/Local and keeps folders that contain Config, for
                    // example "base/Alpha/Local/S1/Config" gives "S1".
                    var dirs = Directory.GetDirectories(
                        Path.Combine(this.openProjectData.BaseDirectory, this.openProjectData.Project, "Local"));

                    foreach(var dir in dirs)
                    {
                        if(Directory.Exists(Path.Combine(dir, "Config")))
                        {
                            enumerable.Add(Path.GetFileName(dir));
                        }
                    }
                    // A side effect of every read: the selected existing station resets to the
                    // first found, or null if none.
                    this.ExistingStation = enumerable.FirstOrDefault();
                }
                catch(Exception)
                {
                }

                return enumerable;
            }
        }

        public string ExistingStation
        {
            get
            {
                return this.openProjectData.ExistingStation;
            }
            set
            {
                if (value != this.openProjectData.ExistingStation)
                {
                    this.openProjectData.ExistingStation = value;
                    this.NotifyOfPropertyChange("ExistingStation");
                }
            }
        }

        /// <summary>
        /// Pairs each IsNewStation value with its display label.
        /// </summary>
        public IEnumerable<Tuple<bool, string>> StationNameOptions
        {
            get
            {
                yield return new Tuple<bool, string>(false, "Existing Station");
                yield return new Tuple<bool, string>(true, "New Station");
            }
        }

        public bool IsNewStation
        {
            get
            {
                return this.openProjectData.IsNewStation;
            }
            // No equality check, so every assignment raises both notifications and adds or removes
            // the extra pages again. The wizard buttons are then refreshed so navigation reflects
            // the changed page set.
            set
            {
                this.openProjectData.IsNewStation = value;
                this.NotifyOfPropertyChange("IsNewStation");
                this.NotifyOfPropertyChange("IsExistingStation");

                if(this.IsNewStation)
                {
                    if(this.newStationScreens.Any())
                    {
                        this.WizardWindow.AddPages(this.newStationScreens.Cast<IWizardScreen>());
                        this.WizardWindow.InvalidateButtons();
                    }
                }
                else if (this.newStationScreens.Any())
                {
                    this.WizardWindow.RemovePages(this.newStationScreens.Cast<IWizardScreen>());
                    this.WizardWindow.InvalidateButtons();
                }

            }
        }

        public bool IsExistingStation
        {
            get
            {
                return !this.IsNewStation;
            }
        }

        public string NewStation
        {
            get
            {
                return this.openProjectData.NewStation;
            }
            set
            {
                if (value != this.openProjectData.NewStation)
                {
                    this.openProjectData.NewStation = value;
                    this.NotifyOfPropertyChange("NewStation");
                }
            }
        }
        
		public bool IsActiveStation
        {
            get { return this.openProjectData.IsActiveStation; }
            set
            {
                if (value != this.openProjectData.IsActiveStation)
                {
                    this.openProjectData.IsActiveStation = value;
                    this.NotifyOfPropertyChange("IsActiveStation");
                }
            }
        }

        public bool IsOverrideExistingStationIsActiveStation
        {
            get { return this.openProjectData.IsOverrideExistingStationIsActiveStation; }
            set
            {
                if (value != this.openProjectData.IsOverrideExistingStationIsActiveStation)
                {
                    this.openProjectData.IsOverrideExistingStationIsActiveStation = value;
                    this.NotifyOfPropertyChange("IsOverrideExistingStationIsActiveStation");
                }
            }
        }

        /// <summary>
        /// Only the name in use is validated: ExistingStation in existing mode, NewStation in new
        /// mode.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if(this.IsExistingStation)
                {
                    return ValidateStationName(this.ExistingStation) == null;
                }
                else
                {
                    if (ValidateStationName(this.NewStation) != null)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Returns an error message, or null when the name is acceptable. Whitespace-only names
        /// fail the first check; names rejected by Config.IsValidFileName fail the second.
        /// </summary>
        private static string ValidateStationName(string stationName)
        {
            if(string.IsNullOrWhiteSpace(stationName))
            {
                return "Station name cannot be empty.";
            }

            if(!Config.IsValidFileName(stationName))
            {
                return "Station name cannot contain invalid characters";
            }

            return null;
        }

        public override void Save()
        {
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Null means there is no object-level error.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Per-property errors for WPF validation. Any property other than the two names returns an
        /// empty string, which WPF treats as no error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch(propertyName)
                {
                    case "ExistingStation":
                        return ValidateStationName(this.ExistingStation);

                    case "NewStation":
                        return ValidateStationName(this.NewStation);

                    default:
                        return "";
                }
            }
        }

        #endregion
    }
}
