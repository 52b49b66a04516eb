/*
 * Wraps one archive recording service behind a database-service base class. It owns an
 * ArchiveDatabaseManager bound to a connection provider, starts and stops a DataArchiveService
 * over that manager, and hands out DataService readers for stored databases.
 * SetConnectionProviderAsync has to run before any start or query, because the manager field is
 * only assigned there. Start and stop attach and detach the same four event handlers, and the
 * running service's database size is republished on a child data source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Interfaces;
using ElleVo.NavViewCore.Observations;
using EventArgs = System.EventArgs;

namespace ElleVo.DataArchive.Models
{
    public class ArchiveDatabaseService : DatabaseServiceBase, IArchiveDatabaseService
    {
        /// <summary>
        /// Registers a new data source with the real-time observation service and adds a "Current
        /// Database Size" child under it. Config gets a fresh default instance before LoadConfig
        /// runs, so loading has an object in place.
        /// </summary>
        public ArchiveDatabaseService(string serviceName, bool replayMode, Guid id) : base(serviceName)
        {
            Id = id;
            Name = serviceName;
            Description = serviceName;
            this.replayMode = replayMode;
            dataSource = DataSourceFactory.Create(this);
            RealTimeObservationService.Instance.AddDataSource(dataSource);
            CurrentDataBaseSize = new DataSource<DoubleObservation>(UniqueName.CreateForNamespace(dataSource.Id, "Current Database Size", null, null), null);

            dataSource.AddChild(CurrentDataBaseSize);
            Config = new DataArchiveConfig();
            LoadConfig();
        }

        public DataSource<DoubleObservation> CurrentDataBaseSize { get; }
        #region Public Properties

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DataArchiveService DataArchiveService => dataArchiveService;

        public ArchiveDatabaseManager DatabaseManager => archiveDatabaseManager;

        public bool Initialized { get; private set; }

        /// <summary>
        /// Activity depends only on whether a recording service instance exists, so a failed start,
        /// which clears the field, leaves this false.
        /// </summary>
        public override bool IsActive => dataArchiveService != null;

        public bool ShouldStart { get; private set; }

        public DataArchiveConfig ArchiveConfig => Config;

        public double MaxDatabaseSize => ArchiveConfig.MaxDatabaseSize;

        public string LoggingName => ArchiveConfig.LoggingName;

        public string BackupLocation => ArchiveConfig.BackupLocation;

        public async Task InitializeAsync()
        {
            // Replay mode never starts recording. ShouldStart comes from the IsActive value read
            // in FromXElement, so an archive that was active when last saved resumes here.
            // Initialized is set and the event raised even when the start fails, because
            // StartDataArchiveServiceAsync returns null instead of throwing.
            if (!replayMode && ShouldStart)
                await StartDataArchiveServiceAsync();

            Initialized = true;
            NotifyInitialized();
        }

        public override IEnumerable<IQueryableDataService> CreateDataServices(DateTime startUtcTime, DateTime endUtcTime)
        {
            // Builds one DataService per database name the manager finds for the UTC range, and
            // ToList creates them all at once. If SetConnectionProviderAsync has not yet set the
            // manager, this throws on the null field.
            return archiveDatabaseManager.FindDatabaseNames(startUtcTime, endUtcTime).Select(item =>
                new DataService(ConnectionProvider, item)).ToList();
        }

        public override IQueryableDataService CreateDataService(int databaseId)
        {
            var dbName = archiveDatabaseManager.FindDatabaseName(databaseId);
            // An unknown id yields null rather than an exception.
            if (dbName == null)
                return null;
            else
                return new DataService(ConnectionProvider, dbName);
        }

        public void UpdateConfig(DataArchiveConfig config)
        {
            Config = new DataArchiveConfig(config);
            SaveConfig();
        }

        public void ExportTemplate()
        {
            var destFile = FileHelpers.GetSaveFileName("4D Nav Logging Config File (*.4DL)|*.4DL", null, "Save File");
            // A blank or whitespace path skips the export. The root is named ArchiveLoggingConfig,
            // the same name ImportTemplate looks for.
            if (!string.IsNullOrWhiteSpace(destFile))
            {
                var configElem = ToXElement("ArchiveLoggingConfig");
                XDocumentHelper.SaveDocument(destFile, new XComment(string.Empty), configElem);
            }
        }

        public void ImportTemplate()
        {
            var srcFile = FileHelpers.GetOpenFileName("4D Nav Logging Config File (*.4DL)|*.4DL", "Open File", "");
            if (!string.IsNullOrWhiteSpace(srcFile))
            {
                var configElem = XDocumentHelper.LoadDocument(srcFile, "ArchiveLoggingConfig");
                // Importing sets ShouldStart and Config through FromXElement, but neither saves
                // nor starts anything.
                FromXElement(configElem);
            }
        }

        public async Task<StartInfo> StartDataArchiveServiceAsync()
        {
            // If a service already exists, this does nothing and returns null, the same result as
            // a failed start.
            if (dataArchiveService == null)
            {
                dataArchiveService = new DataArchiveService(archiveDatabaseManager, ServerManager, Config);
                // Handlers are attached before StartAsync so that errors and size updates raised
                // while starting reach this class.
                dataArchiveService.WriteError += OnDataServiceWriteError;
                dataArchiveService.ErrorCleared += OnDataServiceErrorCleared;
                dataArchiveService.DataWrittenToDatabase += OnDataWrittenToDatabase;
                dataArchiveService.DatabaseSizeQueried += OnDataServiceDatabaseSizeQueried;

                try
                {
                    Trace.WriteLine($"Starting data archive service {Config.LoggingName}");
                    await dataArchiveService.StartAsync();
                    NotifyDataArchiveServiceStarted();
                    // SaveConfig runs after the field is set, so IsActive is true at that point.
                    SaveConfig();

                    var currentSession = dataArchiveService.CurrentSession;
                    var info = new StartInfo()
                    {
                        DatabaseName = currentSession.DatabaseName,
                        SessionName = currentSession.SessionName
                    };
                    return info;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Starting data archive service {Config.LoggingName} failed: {ex.Message}");
                    // On failure the exception is only traced. The handlers are detached, the
                    // instance is disposed and the field is cleared, so IsActive turns false and a
                    // later call can retry; the method then returns null.
                    if (dataArchiveService != null)
                    {
                        dataArchiveService.WriteError -= OnDataServiceWriteError;
                        dataArchiveService.ErrorCleared -= OnDataServiceErrorCleared;
                        dataArchiveService.DataWrittenToDatabase -= OnDataWrittenToDatabase;
                        dataArchiveService.DatabaseSizeQueried -= OnDataServiceDatabaseSizeQueried;
                        dataArchiveService.Dispose();
                        dataArchiveService = null;
                    }
                }
            }

            return null;
        }

        public override async Task StopServiceAsync(bool shouldSave)
        {
            if (dataArchiveService != null)
            {

                try
                {
                    // The finally block detaches, disposes and clears the service and raises
                    // DataArchiveServiceStopped even if StopAsync throws. In that case the
                    // exception propagates and SaveConfig is skipped.
                    await dataArchiveService.StopAsync();
                }
                finally
                {
                    dataArchiveService.WriteError -= OnDataServiceWriteError;
                    dataArchiveService.ErrorCleared -= OnDataServiceErrorCleared;
                    dataArchiveService.DataWrittenToDatabase -= OnDataWrittenToDatabase;
                    dataArchiveService.DatabaseSizeQueried -= OnDataServiceDatabaseSizeQueried;
                    dataArchiveService.Dispose();
                    dataArchiveService = null;
                    NotifyDataArchiveServiceStopped();
                }

                if (shouldSave)
                    SaveConfig();
            }

        }

        /// <summary>
        /// Stops a service passed in by the caller rather than the owned one, so dataArchiveService
        /// stays untouched. A null service returns null without saving; otherwise the result is
        /// whatever time StopAsync yields.
        /// </summary>
        public override async Task<DateTime?> StopServiceAsync(bool shouldSave, IOnDemandDataService service)
        {
            DateTime? result = null;
            if (service != null)
            {
                try
                {
                    result = await service.StopAsync();
                }
                finally
                {
                    service.WriteError -= OnDataServiceWriteError;
                    service.ErrorCleared -= OnDataServiceErrorCleared;
                    service.DataWrittenToDatabase -= OnDataWrittenToDatabase;
                    service.DatabaseSizeQueried -= OnDataServiceDatabaseSizeQueried;
                    service.Dispose();
                    NotifyDataArchiveServiceStopped();
                }

                if (shouldSave)
                    SaveConfig();
            }

            return result;
        }


        public override async Task SetConnectionProviderAsync(IConnectionProvider connectionProvider)
        {
            // Changing the provider is refused while recording, since the running service was
            // built with the current manager.
            if (IsActive)
            {
                throw new InvalidOperationException("Unable to change SQL server properties when recording is active.");
            }

            var dbMgr = new ArchiveDatabaseManager(ElleVo.Common.Config.ProjectName, connectionProvider, ServerManager);
            // The new manager is initialized before either field is assigned, so if
            // InitializeAsync throws, the previous manager and provider stay in place.
            await dbMgr.InitializeAsync();
            this.archiveDatabaseManager = dbMgr;
            ConnectionProvider = connectionProvider;
        }

        #endregion Public Properties

        #region XML Serialization

        protected override XElement ToXElement(XName name)
        {
            // IsActive is written as the live state, and FromXElement reads it back into
            // ShouldStart rather than IsActive.
            var element = new XElement(name,
                new XElement("IsActive", IsActive));
            element.Add(ArchiveConfig.ToXElement("Config"));

            return element;
        }

        protected override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing IsActive element keeps the current ShouldStart. Config.FromXElement
            // receives the Config child, which may be null.
            ShouldStart = (bool?)element.Element("IsActive") ?? ShouldStart;
            Config.FromXElement(element.Element("Config"));
        }

        #endregion XML Serialization

        #region Events

        public event EventHandler<EventArgs<DataArchiveService>> DataArchiveServiceStarted;
        public event EventHandler<EventArgs> DataArchiveServiceStopped;

        public void NotifyChanged()
        {
            SaveConfig();
        }

        public event EventHandler InitializationComplete;

        protected void OnDataServiceDatabaseSizeQueried(object sender, EventArgs e)
        {
            // Each size query publishes the running service's DatabaseSize, stamped with the
            // current system time.
            CurrentDataBaseSize.Publish(
                new DoubleObservation(TimeController.SystemNow, dataArchiveService.DatabaseSize));
        }

        #endregion Events

        private DataArchiveService dataArchiveService;
        private ArchiveDatabaseManager archiveDatabaseManager;
        private readonly bool replayMode;

        private readonly DataSource dataSource;

        #region private methods

        private void NotifyDataArchiveServiceStarted()
        {
            DataArchiveServiceStarted?.Invoke(this, new EventArgs<DataArchiveService>(dataArchiveService));
        }

        private void NotifyDataArchiveServiceStopped()
        {
            DataArchiveServiceStopped?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyInitialized()
        {
            InitializationComplete?.Invoke(this, EventArgs.Empty);
        }
        #endregion private methods
    }
}
