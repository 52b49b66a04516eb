/*
 * Edits a working DataArchiveConfig for the archive database service and drives recording from it.
 * The view model covers the data source tree, the downsampling settings, the database size limit
 * and the logging name. The constructor loads the config and the tree through UpdateFromModel and
 * subscribes to the service's start and stop events. Those events create or drop a
 * DataArchiveServiceViewModel and refresh the readiness properties, and OnDeactivate with close
 * removes the subscriptions. Saving writes the ids of the checked tree nodes into the working
 * config and passes it to UpdateConfig; StartRecording saves first when anything differs. The
 * IDataErrorInfo indexer keeps an error flag that blocks recording.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;

namespace ElleVo.DataArchive.ViewModels
{
    class DataArchiveSelectionViewModel : Tool, IDataErrorInfo
    {
        /// <summary>
        /// Each validated property owns one bit here, so the combined value stays nonzero while any
        /// of them fails.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            LoggingName = 1 << 0
        }

        /// <summary>
        /// Built from the service's config in UpdateFromModel; the setters only change this object,
        /// and the service receives it through SaveConfig.
        /// </summary>
        DataArchiveConfig config;
        private IArchiveDatabaseService databaseService;
        private RelayCommand saveConfigCommand;
        private RelayCommand exportExportTemplatelateCommand;
        private RelayCommand importTemplateCommand;

        /// <summary>
        /// Positive sizes are clamped into this range, in the same unit as MaxDatabaseSize.
        /// </summary>
        private static double MinimumAllowedDatabaseSize = 50;
        private static double MaximumAllowedDatabaseSize = 10000;

        public DataArchiveSelectionViewModel(IArchiveDatabaseService databaseService)
        {
            DisplayName = "Data Archive";
            DownSampleTypes = new ObservableCollection<Tuple<DecimationStrategyType, string, string>>(ObservationCollectorService.DecimationStrategyTypes);
            this.databaseService = databaseService;
            // Wraps the archive service only if it is already running; otherwise
            // OnDataArchiveServiceStarted creates the wrapper later.
            if (databaseService.IsActive)
            {
                DataArchiveServiceViewModel = new DataArchiveServiceViewModel(databaseService.DataArchiveService);
            }

            // Keep us up to date.
            databaseService.DataArchiveServiceStarted += OnDataArchiveServiceStarted;
            databaseService.DataArchiveServiceStopped += OnDataArchiveServiceStopped;
            // Get all data sources.
            ObservationTriggerDataSources = new ObservableCollection<DataSource>(RealTimeObservationService
                .Instance.AllDataSources);
            UpdateFromModel();
        }

        /// <summary>
        /// Rebuilds the working config and a fresh tree, then checks the saved data sources and the
        /// trigger; ImportTemplate calls this again to show an imported config.
        /// </summary>
        private void UpdateFromModel()
        {
            config = new DataArchiveConfig(databaseService.ArchiveConfig);
            DataSources = RealTimeObservationService.Instance.GetDataSourceTreeViewModel();
            var allSources = new Dictionary<Guid, DataSourceTreeViewModel>();
            // Flattens every node under every root into a lookup by Id; if an id repeats, the
            // later node wins.
            foreach (var source in DataSources.SelectMany(i => i.All))
            {
                allSources[source.Id] = source;
            }
            var selectedItems = new List<DataSourceTreeViewModel>();

            // An id with no node in the tree returns null and changes nothing.
            DataSourceTreeViewModel SelectDataSourceItem(Guid dataSourceId)
            {
                if (!allSources.TryGetValue(dataSourceId, out var item)) return null;

                item.SetIsChecked(true);
                selectedItems.Add(item);
                return item;
            }

            if (config.DataSourceIds != null)
            {
                foreach (var id in config.DataSourceIds)
                {
                    SelectDataSourceItem(id);
                }
            }

            // The trigger source is also checked in the tree, so the next save includes it among
            // DataSourceIds; if its id is not in the tree, the trigger falls back to
            // DataSource.Empty.
            if (config.ObservationTriggerId != Guid.Empty)
            {
                var item = SelectDataSourceItem(config.ObservationTriggerId);
                ObservationTriggerDataSource = item?.DataSource ?? DataSource.Empty;
            }

            // After the checks are set, each selected node resets its check state from
            // DetermineCheckState, walking the list from last to first.
            foreach (var selectedSource in selectedItems.BackwardsIterator())
            {
                selectedSource.SetIsChecked(selectedSource.DetermineCheckState());
            }
        }

        /// <summary>
        /// A value of zero or less stores 0, and any other value is clamped: 20 becomes 50, 20000
        /// becomes 10000, and 300 stays. A value equal to the stored one returns without a change
        /// notification.
        /// </summary>
        public double MaxDatabaseSize
        {
            get { return config.MaxDatabaseSize; }
            set
            {
                if (value == config.MaxDatabaseSize) return;
                if (value <= 0)
                {
                    config.MaxDatabaseSize = 0;
                }
                else
                {
                    config.MaxDatabaseSize = MathHelpers.Clamp(value, MinimumAllowedDatabaseSize, MaximumAllowedDatabaseSize);
                }
                NotifyOfPropertyChange("MaxDatabaseSize");
            }
        }

        public ObservableCollection<Tuple<DecimationStrategyType, string, string>> DownSampleTypes { get; }
        /// <summary>
        /// Also raises both visibility properties, because their getters read this value.
        /// </summary>
        public DecimationStrategyType DownSampleType
        {
            get { return config.DownSampleType; }
            set
            {
                config.DownSampleType = value;
                NotifyOfPropertyChange("DownSampleType");
                NotifyOfPropertyChange("MinSampleIntervalVisibility");
                NotifyOfPropertyChange("ObservationTriggerIdVisibility");
            }
        }

        /// <summary>
        /// The interval field is hidden only for the All strategy.
        /// </summary>
        public Visibility MinSampleIntervalVisibility
        {
            get
            {
                if (DownSampleType == DecimationStrategyType.All)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The trigger picker is shown only for the Bookend strategy.
        /// </summary>
        public Visibility ObservationTriggerIdVisibility
        {
            get
            {
                if (DownSampleType != DecimationStrategyType.Bookend)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Shown as an age string; text that ParseStringToTimeSpan cannot read (null) leaves the
        /// config unchanged and raises no notification.
        /// </summary>
        public string MinSampleInterval
        {
            get
            {
                return config.MinSampleInterval.ToAgeString();
            }
            set
            {
                var interval = value.ParseStringToTimeSpan();
                if (interval != null)
                {
                    config.MinSampleInterval = interval.Value;
                    NotifyOfPropertyChange("MinSampleInterval");
                }
            }
        }

        private DataSource observationTriggerDataSource;
        /// <summary>
        /// A null source stores Guid.Empty, which UpdateFromModel treats as no trigger.
        /// </summary>
        public DataSource ObservationTriggerDataSource
        {
            get
            {
                return observationTriggerDataSource;
            }
            set
            {
                if (observationTriggerDataSource == value) return;
                observationTriggerDataSource = value;
                config.ObservationTriggerId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange("ObservationTriggerDataSource");
            }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (value == isBusy) return;
                isBusy = value;
                NotifyOfPropertyChange("IsBusy");
            }
        }

        private ObservableCollection<DataSourceTreeViewModel> dataSources;
        public ObservableCollection<DataSourceTreeViewModel> DataSources
        {
            get { return dataSources; }
            set
            {
                dataSources = value;
                NotifyOfPropertyChange("DataSources");
            }
        }
        public ObservableCollection<DataSource> ObservationTriggerDataSources { get; private set; }

        private DataArchiveServiceViewModel dataArchiveServiceViewModel;
        /// <summary>
        /// Replacing the wrapper disposes the previous one before storing the new value.
        /// </summary>
        public DataArchiveServiceViewModel DataArchiveServiceViewModel
        {
            get
            {
                return dataArchiveServiceViewModel;
            }
            set
            {
                if (value != dataArchiveServiceViewModel)
                {
                    if (dataArchiveServiceViewModel != null)
                    {
                        dataArchiveServiceViewModel.Dispose();
                    }

                    dataArchiveServiceViewModel = value;
                    NotifyOfPropertyChange("DataArchiveServiceViewModel");
                }
            }
        }

        public bool StartNewDb
        {
            get { return config.StartNewDb; }
            set
            {
                config.StartNewDb = value;
                NotifyOfPropertyChange("StartNewDb");
            }
        }

        public string LoggingName
        {
            get { return config.LoggingName;}
            set
            {
                config.LoggingName = value;
                NotifyOfPropertyChange("LoggingName");
            }
        }

        /// <summary>
        /// Subscriptions are removed only when closing, so the service stops referencing this view
        /// model; a deactivation without close keeps them.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Unhook observers.
                databaseService.DataArchiveServiceStarted -= OnDataArchiveServiceStarted;
                databaseService.DataArchiveServiceStopped -= OnDataArchiveServiceStopped;

                DataArchiveServiceViewModel?.Dispose();
                DataArchiveServiceViewModel = null;
            }

            base.OnDeactivate(close);
        }

        #region Commands

        /// <summary>
        /// A new command is built on every read, unlike the cached RelayCommands below.
        /// </summary>
        public ICommand StartRecordingCommand
        {
            get
            {
                return new AsyncDelegateCommand(() => StartRecording(), () => CanStartRecording);
            }
        }

        /// <summary>
        /// Collects every node of every root whose IsChecked is anything but false, in tree order;
        /// SaveConfig and DataSourcesDifferent rely on this order.
        /// </summary>
        private IEnumerable<DataSource> SelectedItems
        {
            get
            {
                var results = new List<DataSource>();
                foreach (var group in DataSources)
                {
                    foreach (var item in group.All)
                    {
                        if (item.IsChecked != false)
                        {
                            results.Add(item.DataSource);
                        }
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Pending edits are saved first so the service starts with them; the finally block clears
        /// IsBusy even if starting throws.
        /// </summary>
        private async Task StartRecording()
        {
            try
            {
                IsBusy = true;
                // Save the config.
                if (CanSaveConfig()) SaveConfig();

                await databaseService.StartDataArchiveServiceAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public bool CanStartRecording => Security.IsSupervisor && IsReadyToRecord;

        /// <summary>
        /// Ready when a service exists, it is not running, and the indexer has recorded no
        /// validation error.
        /// </summary>
        public bool IsReadyToRecord => databaseService != null && !databaseService.IsActive && !IsError();

        public ICommand SaveConfigCommand
        {
            get
            {
                return saveConfigCommand ?? (saveConfigCommand = new RelayCommand(
                           param => SaveConfig(),
                           param => CanSaveConfig()));
            }
        }

        private void SaveConfig()
        {
            config.DataSourceIds = SelectedItems.Select(i => i.Id).ToList();
            databaseService.UpdateConfig(config);
        }

        /// <summary>
        /// Requires CanStartRecording, so nothing can be saved while recording or without
        /// supervisor rights. A change is detected either through config Equals or through the
        /// selected id list.
        /// </summary>
        public bool CanSaveConfig()
        {
            // Unsaved data-source changes enable saving only when the user can start recording.
            return CanStartRecording && databaseService != null
                   && (!config.Equals(databaseService.ArchiveConfig) || DataSourcesDifferent());
        }

        /// <summary>
        /// The id comparison depends on order: saved [A, B] against tree order [B, A] counts as
        /// different. A null saved list always counts as different, and two empty lists do not.
        /// </summary>
        private bool DataSourcesDifferent()
        {
            if (config.DataSourceIds == null) return true;
            if (config.DataSourceIds.Any() && SelectedItems.Any())
            {
                return !config.DataSourceIds.SequenceEqual(SelectedItems.Select(s => s.Id));
            }

            if (config.DataSourceIds.Any() && !SelectedItems.Any()) return true;

            if (!config.DataSourceIds.Any() && SelectedItems.Any()) return true;

            return false;
        }

        public ICommand ExportTemplateCommand
        {
            get
            {
                return exportExportTemplatelateCommand ?? (exportExportTemplatelateCommand = new RelayCommand(
                           param => ExportTemplate(),
                           param => CanExportTemplate()));
            }
        }

        private void ExportTemplate()
        {
            databaseService.ExportTemplate();
        }

        /// <summary>
        /// Enabled only when CanSaveConfig is false, which includes while recording or without
        /// supervisor rights.
        /// </summary>
        public bool CanExportTemplate()
        {
            return !CanSaveConfig();
        }

        public ICommand ImportTemplateCommand
        {
            get
            {
                return importTemplateCommand ?? (importTemplateCommand = new RelayCommand(
                           param => ImportTemplate(),
                           param => CanImportTemplate()));
            }
        }

        private void ImportTemplate()
        {
            databaseService.ImportTemplate();
            UpdateFromModel();
        }

        public bool CanImportTemplate()
        {
            return CanStartRecording;
        }

        public ICommand StopRecordingCommand
        {
            get
            {
                return new AsyncDelegateCommand(() => StopRecording(), () => CanStopRecording);
            }
        }

        private async Task StopRecording()
        {
            IsBusy = true;
            try
            {
                await databaseService.StopServiceAsync(true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public bool CanStopRecording => IsReadyToStop && Security.IsSupervisor;

        public bool IsReadyToStop => databaseService != null && databaseService.IsActive;

        /// <summary>
        /// Setting the wrapper to null disposes the old one through the setter; the readiness
        /// properties are raised so the commands re-evaluate.
        /// </summary>
        private void OnDataArchiveServiceStopped(object sender, EventArgs e)
        {
            DataArchiveServiceViewModel = null;
            NotifyOfPropertyChange("CanStopRecording");
            NotifyOfPropertyChange("CanStartRecording");
            NotifyOfPropertyChange("IsReadyToRecord");
            NotifyOfPropertyChange("IsReadyToStop");
        }

        private void OnDataArchiveServiceStarted(object sender, Common.Events.EventArgs<DataArchiveService> e)
        {
            DataArchiveServiceViewModel = new DataArchiveServiceViewModel(e.Value);
            NotifyOfPropertyChange("CanStopRecording");
            NotifyOfPropertyChange("CanStartRecording");
            NotifyOfPropertyChange("IsReadyToRecord");
            NotifyOfPropertyChange("IsReadyToStop");
        }

        public override PaneLocation PreferredLocation => PaneLocation.Right;

        /// <summary>
        /// Always null; the per-property messages come from the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        private bool error;
        public bool IsError()
        {
            return error;
        }

        private DataArchiveSelectionViewModel.PropertyFields propertyError;
        /// <summary>
        /// Only LoggingName is validated; other names return null. Every call recomputes the error
        /// flag from the stored bits, so an earlier failure keeps recording blocked until
        /// LoggingName passes again. Example: "a/b" contains '/', an invalid file-name character,
        /// so it gets the message and sets the bit.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string result = null;
                switch (property)
                {
                    case "LoggingName":
                        // Do not allow characters that get filtered out when creating a database name
                        if (Path.GetInvalidFileNameChars().Intersect(LoggingName).Any())
                        {
                            result = "Logging name contains invalid characters";
                            propertyError |= PropertyFields.LoggingName;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.LoggingName;
                        }
                        break;
                }
                error = propertyError > 0;
                return result;
            }
        }

        #endregion

    }
}
