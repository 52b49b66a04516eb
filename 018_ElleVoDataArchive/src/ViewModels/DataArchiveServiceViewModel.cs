/*
 * Mirrors the state of a DataArchiveService into bindable display values: database size, free disk
 * space, maximum size, minimum sample interval, session name, database name, last write time and
 * last error. It also holds one child view model per observation collector. The constructor calls
 * Start on the RealTimeUIViewModelBase base, and UpdateData, an override of that base, refreshes
 * every value and each collector view model. Numeric sizes are cached in MB fields and their
 * formatted strings are rebuilt only when the number changes. Disposal clears the collector list
 * on the application dispatcher.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using ElleVo.Common.Time;
    using ElleVo.Common.ViewModel;
    using ElleVo.DataArchive.DataAccess;
    using ElleVo.DataArchive.Models;
    using System;
    using System.Collections.ObjectModel;
    using ElleVo.Common.Extensions;

    internal class DataArchiveServiceViewModel : RealTimeUIViewModelBase
    {
        private readonly DataArchiveService dataArchiveService;
        /// <summary>
        /// Filled once from the service in the constructor; collectors added to the service later
        /// do not appear here.
        /// </summary>
        private readonly ObservableCollection<ObservationCollectorViewModel> observationCollectors;

        private string databaseName;
        private string sessionName;
        private TimeSpan minimumSampleInterval;
        private string connectionString;
        private string databaseSizeString;
        /// <summary>
        /// Last size seen, compared with the service value so the string is reformatted only on
        /// change.
        /// </summary>
        private double databaseSizeMB;
        private string maximumDatabaseSizeString;
        /// <summary>
        /// Starts at -1 (set in the constructor) so a maximum of 0 still differs on the first
        /// update and the "Not used" text gets set.
        /// </summary>
        private double maximumDatabaseSizeSMB;
        private double availableDiskSpaceMB;
        private string availableDiskSpaceString;
        /// <summary>
        /// Cached so LastWriteTimeString is reformatted only when the session end time moves.
        /// </summary>
        private DateTime lastWriteTime;
        private string lastWriteTimeString;
        private string lastError;

        public DataArchiveServiceViewModel(DataArchiveService dataArchiveService)
        {
            if (dataArchiveService == null)
            {
                throw new ArgumentNullException();
            }

            this.dataArchiveService = dataArchiveService;

            this.observationCollectors = new ObservableCollection<ObservationCollectorViewModel>();
            foreach (var collector in dataArchiveService.ObservationCollectors)
            {
                this.observationCollectors.Add(new ObservationCollectorViewModel(collector));
            }

            this.maximumDatabaseSizeSMB = -1;
            // Started last, after the collector view models exist, because UpdateData iterates
            // them.
            this.Start();
        }

        public string SessionName
        {
            get => this.sessionName;

            set
            {
                if (value != this.sessionName)
                {
                    this.sessionName = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string DatabaseName
        {
            get => this.databaseName;

            set
            {
                if (value != this.databaseName)
                {
                    this.databaseName = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string ConnectionString
        {
            get => this.connectionString;

            set
            {
                if (value != this.connectionString)
                {
                    this.connectionString = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string DatabaseSizeString
        {
            get => this.databaseSizeString;

            set
            {
                if (value != this.databaseSizeString)
                {
                    this.databaseSizeString = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string MaximumDatabaseSizeString
        {
            get => this.maximumDatabaseSizeString;

            set
            {
                if (value != this.maximumDatabaseSizeString)
                {
                    this.maximumDatabaseSizeString = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string AvailableDiskSpaceString
        {
            get => this.availableDiskSpaceString;

            set
            {
                if (value != this.availableDiskSpaceString)
                {
                    this.availableDiskSpaceString = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public TimeSpan MinimumSampleInterval
        {
            get => this.minimumSampleInterval;

            set
            {
                if (value != this.minimumSampleInterval)
                {
                    this.minimumSampleInterval = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LastWriteTimeString
        {
            get => this.lastWriteTimeString;

            set
            {
                if (value != this.lastWriteTimeString)
                {
                    this.lastWriteTimeString = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string LastError
        {
            get => this.lastError;

            set
            {
                if (value != this.lastError)
                {
                    this.lastError = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public ObservableCollection<ObservationCollectorViewModel> ObservationCollectors => this.observationCollectors;

        protected override void UpdateData()
        {
            // The service reports megabytes; the value is converted to bytes so BytesToString can
            // choose the unit for display.
            if (!this.dataArchiveService.DatabaseSize.IsEqualTo(this.databaseSizeMB))
            {
                this.databaseSizeMB = this.dataArchiveService.DatabaseSize;
                this.DatabaseSizeString = StringExtensions.BytesToString(this.databaseSizeMB.ConvertMegabytesToBytes());
            }

            if (!this.dataArchiveService.AvailableDiskSpace.IsEqualTo(this.availableDiskSpaceMB))
            {
                this.availableDiskSpaceMB = this.dataArchiveService.AvailableDiskSpace;
                this.AvailableDiskSpaceString = StringExtensions.BytesToString(this.availableDiskSpaceMB.ConvertMegabytesToBytes());
            }

            if (!this.dataArchiveService.Config.MaxDatabaseSize.IsEqualTo(this.maximumDatabaseSizeSMB))
            {
                this.maximumDatabaseSizeSMB = this.dataArchiveService.Config.MaxDatabaseSize;
                // A maximum of 0 is shown as "Not used" instead of a size.
                this.MaximumDatabaseSizeString = this.maximumDatabaseSizeSMB == 0 ? $"Not used" : StringExtensions.BytesToString(this.maximumDatabaseSizeSMB.ConvertMegabytesToBytes());
            }

            // Assigned on every update; the setter suppresses the notification when the value is
            // unchanged.
            this.MinimumSampleInterval = this.dataArchiveService.Config.MinSampleInterval;

            // Without a current DataArchiveSession, the session name, database name, last write
            // time and last error keep their previous values.
            if (this.dataArchiveService.CurrentSession is DataArchiveSession session)
            {
                this.SessionName = session.SessionName;
                this.DatabaseName = session.ArchiveDatabase.DatabaseName;
                // The session's UTC end time serves as the last write time.
                if (this.lastWriteTime != session.Session.UtcEndTime)
                {
                    this.lastWriteTime = session.Session.UtcEndTime;
                    this.LastWriteTimeString = this.lastWriteTime.ToDateTimeUserString();
                }

                this.LastError = session.LastError;
            }

            // Each collector view model refreshes in the same pass.
            this.observationCollectors.ForEach(i => i.UpdateData());
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Invoke runs synchronously on the UI dispatcher, so the bound collection is cleared
            // on the thread that owns the views before OnDispose returns.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.observationCollectors.Clear();
            });
        }
    }
}
