/*
 * Lets the user edit a copy of a RelativePositionDynamicBody calculation's configuration in a
 * saveable dialog screen. OnInitialize and RevertChanges both call UpdateFromModel. It copies the
 * live config, finds the total-station and reference body-state data sources by the ids stored in
 * the copy, and rebuilds the target manager over the copy. Picking a data source in the view
 * writes its Id into the copy. HasChanges compares the copy with the live config, and SaveChanges
 * hands the calculation a further copy and then notifies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.RelativePosition.Models;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.ViewModels;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class ConfigureRelativePositionDynamicBodyViewModel : SaveableScreen
    {
        #region Fields

        private readonly RelativePositionDynamicBody calculation;
        private bool isReadOnly;
        private BodyStateDataSource referenceBodyStateDataSource;
        private DataSource<TotalStationObservation> totalStationDataSource;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Until OnInitialize runs, TargetManagerVM is built over the calculation's live config;
        /// UpdateFromModel later replaces it with one built over the working copy.
        /// </summary>
        public ConfigureRelativePositionDynamicBodyViewModel(RelativePositionDynamicBody calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            TargetManagerVM = TargetManagerViewModel<TargetConfig>.Create(calculation.Config);
            // Non-supervisors start read-only; IsReadOnly can still change this later.
            isReadOnly = !Security.IsSupervisor;
        }

        #endregion Constructors

        #region Methods

        protected override void OnInitialize()
        {
            UpdateFromModel();

            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // Edits go to this copy, so the calculation is untouched until SaveChanges; HasChanges
            // relies on the two being separate objects.
            Config = new RelativePositionDynamicBodyConfig(calculation.Config);
            // Assigned through the property setter. A found source writes its own Id back into
            // Config. A failed lookup gives null, which leaves the stored id as it was.
            TotalStationDataSource = RealTimeObservationService.FindDataSource<TotalStationObservation>(Config.TotalStationDataSourceId);
            ReferenceBodyStateDataSource = RealTimeObservationService.FindBodyStateDataSource(Config.ReferenceBodyStateDataSourceId);
            // Rebuilt after Config is replaced, so target edits land in the new copy rather than
            // in one that has been discarded.
            TargetManagerVM = TargetManagerViewModel<TargetConfig>.Create(Config);
            // Makes bound views re-read Name, Config and both selected sources after the copy is
            // swapped.
            Refresh();
        }

        /// <summary>
        /// Determine whether changes have been made.
        /// </summary>
        /// <returns><c>True</c> if a new configuration is different.</returns>
        public override bool HasChanges()
        {
            return !Config.Equals(calculation.Config);
        }

        /// <summary>
        /// Save configuration change.
        /// </summary>
        public override void SaveChanges()
        {
            try
            {
                // Hands over another copy so the calculation does not share the object this screen
                // keeps editing.
                calculation.UpdateConfig(new RelativePositionDynamicBodyConfig(Config));
                calculation.NotifyConfigChanged();
            }
            catch (Exception ex)
            {
                // A failure in either call is only shown as a message; Config keeps the user's
                // edits.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Revert to existing configuration.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        /// <summary>
        /// Indicates whether the configuration may be edited.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange();
                    // IsEnabled is derived from isReadOnly, so it must be notified whenever
                    // isReadOnly changes.
                    NotifyOfPropertyChange(() => IsEnabled);
                }
            }
        }

        /// <summary>
        /// Indicates whether the configuration may not be edited.
        /// </summary>
        public bool IsEnabled
        {
            get { return !isReadOnly; }
        }

        public string Name
        {
            get { return Config.Name; }
        }

        public RelativePositionDynamicBodyConfig Config { get; private set; }

        public IEnumerable<DataSource> TotalStationDataSources
        {
            // Queried again on each get, so the list reflects the service's current sources.
            get { return RealTimeObservationService.Instance.AllDataSourcesOfType<TotalStationObservation>(); }
        }

        public IEnumerable<BodyStateDataSource> BodyStateDataSources
        {
            get { return RealTimeObservationService.Instance.AllDataSources.OfType<BodyStateDataSource>(); }
        }

        public DataSource ReferenceBodyStateDataSource
        {
            get
            {
                return referenceBodyStateDataSource;
            }

            set
            {
                if (referenceBodyStateDataSource != value)
                {
                    // The 'as' cast turns a source of any other type into null. A null value
                    // clears the selection but leaves ReferenceBodyStateDataSourceId unchanged in
                    // Config, and the notification still fires.
                    referenceBodyStateDataSource = value as BodyStateDataSource;
                    if (referenceBodyStateDataSource is not null)
                    {
                        Config.ReferenceBodyStateDataSourceId = referenceBodyStateDataSource.Id;
                    }

                    NotifyOfPropertyChange();
                }
            }
        }

        public DataSource TotalStationDataSource
        {
            get
            {
                return totalStationDataSource;
            }

            set
            {
                if (totalStationDataSource != value)
                {
                    // Works like the reference setter: a source that is not a total-station
                    // source, or null, clears the field and keeps the previous
                    // TotalStationDataSourceId.
                    totalStationDataSource = value as DataSource<TotalStationObservation>;
                    if (totalStationDataSource is not null)
                    {
                        Config.TotalStationDataSourceId = totalStationDataSource.Id;
                    }

                    NotifyOfPropertyChange();
                }
            }
        }

        public BindableObject TargetManagerVM { get; set; }

        #endregion Methods
    }
}
