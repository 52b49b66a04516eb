/*
 * Runs archive recording for one project on top of ArchiveDatabaseManager. StartAsync picks the
 * Active database or a spare Created one, creating a spare if needed, opens a DataArchiveSession
 * on it and subscribes to the session's events. Session updates widen the database's time range
 * and are passed on as service notifications. Timer-driven housekeeping measures the current
 * database, prepares a spare at 75% of the configured size limit and switches to it at the limit.
 * serviceState gates switching and stopping, and currentSession is the state that start, switch,
 * stop and housekeeping all read or replace.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Models
{
    public class DataArchiveService : DataServiceBase
    {
        /// <summary>
        /// Housekeeping guard used only through Interlocked: 0 means no pass is running, 1 means a
        /// pass is in progress.
        /// </summary>
        private int housekeepingInProgress;

        public DataArchiveService(ArchiveDatabaseManager archiveDatabaseManager,
            ElleVo.Common.Sql.IDatabaseServerManager serverManager,
            DataArchiveConfig config)
            : base(archiveDatabaseManager, serverManager, config)
        {
            ArchiveDatabaseManager = archiveDatabaseManager;
        }

        public ArchiveDatabaseManager ArchiveDatabaseManager { get; private set; }

        public bool NewDbOnStart
        {
            get { return this.Config.StartNewDb; }
        }

        public string SessionName
        {
            get { return this.Config.SessionName; }
        }

        public string LoggingName
        {
            get { return this.Config.LoggingName; }
        }


        /// <summary>
        /// The active database is dropped in favor of a new one when StartNewDb is set, or when a
        /// logging name is configured that the database name does not contain. The check is a
        /// substring test, so "Run" matches "P-Archive(3)-Run1" but "Run2" does not.
        /// </summary>
        public async Task<Session> StartAsync()
        {
            this.serviceState = ServiceState.Starting;

            // Called first so that GetActiveDatabase below sees at most one Active row.
            this.ArchiveDatabaseManager.EnsureOnlyOneActive();

            ArchiveDatabase archiveDatabase = this.ArchiveDatabaseManager.GetActiveDatabase();

            if (archiveDatabase != null)
            {
                if (NewDbOnStart || (!string.IsNullOrEmpty(LoggingName) && !archiveDatabase.DatabaseName.Contains(LoggingName)))
                {
                    this.ArchiveDatabaseManager.FinalizeDatabase(archiveDatabase.Id);
                    archiveDatabase = null; // create new
                }
            }

            if (archiveDatabase == null)
            {
                // A spare left by housekeeping is reused before a new database is created.
                archiveDatabase = this.ArchiveDatabaseManager.GetNextCreatedDatabase();

                if (archiveDatabase == null)
                {
                    int newDatabaseId = await this.ArchiveDatabaseManager.CreateNextDatabaseAsync(LoggingName);
                    Trace.WriteLine(string.Format("Created new database index {0}", newDatabaseId));
                    // Reads the row back through GetNextCreatedDatabase so the entity used below
                    // carries its connection string.
                    archiveDatabase = this.ArchiveDatabaseManager.GetNextCreatedDatabase();
                }

                this.ArchiveDatabaseManager.ActivateDatabase(archiveDatabase.Id);
            }

            // The session is created only after the database is Active. SetupCurrentSession must
            // run before the state becomes Started, because switching and stopping both depend on
            // currentSession.
            DataArchiveSession session = await this.CreateArchiveSession(archiveDatabase, SessionName);

            this.SetupCurrentSession(session);

            this.serviceState = ServiceState.Started;

            return this.currentSession.Session;
        }

        /// <summary>
        /// Called without being awaited, so it returns to the caller at its first await and logs
        /// any exception itself. The new session is installed first, so writes move to it before
        /// the old database is finalized and the new one activated; only then is the old session
        /// cleaned up.
        /// </summary>
        private async void SwitchToDatabase(ArchiveDatabase archiveDatabase)
        {
            if (this.serviceState != ServiceState.Started)
            {
                return;
            }

            try
            {
                DataArchiveSession newSession = await this.CreateArchiveSession(archiveDatabase, SessionName);

                // StopAsync may have run while the new session was being created, so the state is
                // checked again and the unused session is cleaned up instead of installed.
                if (this.serviceState != ServiceState.Started)
                {
                    await this.CleanupArchiveSession(newSession);
                    return;
                }

                SessionBase sessionToFinalize = this.currentSession;

                SetupCurrentSession(newSession);

                // Assumes the session being replaced is a DataArchiveSession; the cast yields null
                // for any other SessionBase.
                this.ArchiveDatabaseManager.FinalizeDatabase((sessionToFinalize as DataArchiveSession).ArchiveDatabase.Id);
                this.ArchiveDatabaseManager.ActivateDatabase(archiveDatabase.Id);

                await this.CleanupArchiveSession(sessionToFinalize);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception switching database: " + ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Does nothing unless the service is Started. Stopping is set first so that an in-flight
        /// SwitchToDatabase discards its new session.
        /// </summary>
        public async Task StopAsync()
        {
            if (this.serviceState != ServiceState.Started)
            {
                return;
            }

            this.serviceState = ServiceState.Stopping;  

            await this.CleanupArchiveSession(this.currentSession);

            this.currentSession = null;

            this.serviceState = ServiceState.Stopped;
        }

        private async Task<DataArchiveSession> CreateArchiveSession(ArchiveDatabase archiveDatabase, string name)
        {
            DataArchiveSession session = new DataArchiveSession(archiveDatabase, this.ArchiveDatabaseManager.ConnectionProvider, this.observationCollectorService, name);

            await session.InitializeAsync();
            
            Trace.WriteLine(string.Format("Create session {0} in {1}", session.Session.Id, session.ArchiveDatabase.DatabaseName));

            return session;
        }

        /// <summary>
        /// Subscribes to the new session's three events, then refreshes the database size and free
        /// disk space for its connection, so the reported figures follow each switch.
        /// </summary>
        private void SetupCurrentSession(DataArchiveSession dataArchiveSession)
        {
            this.currentSession = dataArchiveSession;
            this.currentSession.DatabaseUpdated += OnCurrentSessionUpdated;
            this.currentSession.WriteError += OnCurrentSessionWriteError;
            this.currentSession.ErrorCleared += OnCurrentSessionErrorCleared;

            this.databaseSizeMB = this.GetDatabaseSizeInMb(this.currentSession.ConnectionString);
            this.NotifyDatabaseSizeQueried();

            this.availableDiskSpaceMB = this.serverManager.GetAvailableDiskSpace(this.currentSession.ConnectionString);
        }

        /// <summary>
        /// Pushes the session's UTC start and end into the catalog, which only widens the stored
        /// range, and then notifies listeners that data was written.
        /// </summary>
        private void OnCurrentSessionUpdated(object sender, EventArgs e)
        {
            DataArchiveSession session = sender as DataArchiveSession;

            if (session?.Session == null)
            {
                return;
            }

            this.ArchiveDatabaseManager.UpdateDatabaseDataUtcTimes(session.ArchiveDatabase.Id, session.Session.UtcStartTime, session.Session.UtcEndTime);
            NotifyDataWrittenToDatabase();
        }

        private void OnCurrentSessionWriteError(object sender, EventArgs<AggregateException> e)
        {
            NotifyWriteError(e);
        }

        private void OnCurrentSessionErrorCleared(object sender, EventArgs e)
        {
            NotifyErrorCleared(e);
        }

        /// <summary>
        /// A failing FinalizeAsync is logged and not rethrown, so stop and switch still complete;
        /// null sessions are ignored.
        /// </summary>
        private async Task CleanupArchiveSession(SessionBase session)
        {
            if (session != null)
            {
                session.DatabaseUpdated -= OnCurrentSessionUpdated;
                session.Cleanup();

                try
                {
                    await session.FinalizeAsync();
                }
                catch
                {
                    Trace.WriteLine("FinalizeAsync failed");
                }

                Trace.WriteLine(string.Format("Finalize session {0} in {1}", session.Session.Id, session.DatabaseName));
            }
        }

        protected override void OnDoHouseKeeping(object state)
        {
            // The flag goes from 0 to 1 only when no pass is running, and the pass resets it to 0
            // when it finishes. Timer ticks that arrive during a pass are dropped rather than queued.
            if (Interlocked.CompareExchange(ref this.housekeepingInProgress, 1, 0) == 0)
            {
                // keep housekeeping from scheduling overlapping threads
                Task.Run(() => this.DoHouseKeepingAsync());
            }
        }

        /// <summary>
        /// Takes currentSession once, so a switch during the pass does not change which database is
        /// measured. Example with MaxDatabaseSize 1000: above 750 MB the indexes are rebuilt and a
        /// spare is created if none exists; at 1000 MB or more the service switches to the spare. A
        /// limit of 0 or less turns off both steps.
        /// </summary>
        protected async void DoHouseKeepingAsync()
        {
            try
            {
                SessionBase sessionToFinalize = this.currentSession;
                if (sessionToFinalize != null)
                {
                    this.databaseSizeMB = this.GetDatabaseSizeInMb(sessionToFinalize.ConnectionString);
                    this.NotifyDatabaseSizeQueried();

                    if (this.Config.MaxDatabaseSize > 0)
                    {
                        if (this.databaseSizeMB > this.Config.MaxDatabaseSize * 0.75)
                        {
                            // rebuild indexes
                            try
                            {
                                this.serverManager.RebuildIndexes(sessionToFinalize.ConnectionString, 60, 80);
                            }
                            catch (Exception exShrink)
                            {
                                Trace.WriteLine("Error shrinking database: " + exShrink.Message);
                            }

                            if (this.ArchiveDatabaseManager.GetNextCreatedDatabase() == null)
                            {
                                int newDatabaseId = await this.ArchiveDatabaseManager.CreateNextDatabaseAsync(LoggingName);
                                Trace.WriteLine(string.Format("Created new database index {0}", newDatabaseId));
                            }

                        }

                        if (this.databaseSizeMB >= this.Config.MaxDatabaseSize)
                        {
                            // When size jumps from under 75% to the limit in one pass, the block
                            // above has already created the spare in this same pass, so a Created
                            // database is normally there to switch to.
                            ArchiveDatabase archiveDatabase = this.ArchiveDatabaseManager.GetNextCreatedDatabase();
                            Trace.WriteLine("Switching to new database " + archiveDatabase.DatabaseName);
                            // SwitchToDatabase is async void, so it returns at its first await.
                            // It updates the database states once the new session is installed.
                            this.SwitchToDatabase(archiveDatabase);
                        }
                    }

                    this.availableDiskSpaceMB = this.serverManager.GetAvailableDiskSpace(sessionToFinalize.ConnectionString);
                }
            }
            catch (Exception ex)
            {
                // don't let an error in housekeeping crash the ArchiveService
                Trace.WriteLine("Exception performing database service housekeeping: " + ex.GetBaseException().Message);
            }
            finally
            {
                // Reset in finally so that a failed pass does not block every later timer tick.
                Interlocked.Exchange(ref this.housekeepingInProgress, 0);
            }
        }
    }
}
