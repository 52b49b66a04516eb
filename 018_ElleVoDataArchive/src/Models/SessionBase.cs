/*
 * Records one session. InitializeAsync finds or adds the station, adds a Session row and one
 * DataSource row per collected source, and routes each source's observations into a shared writer.
 * A one-second timer then calls WriteAsync, which a semaphore limits to one run at a time. Each
 * non-empty write sets the session's start and end to the writer's earliest and latest observation
 * times. Cleanup stops the timer, and FinalizeAsync flushes what is left and saves the Session
 * row. A failed write sets LastError and raises WriteError; the next successful write clears it
 * and raises ErrorCleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Events;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DatabaseConnection.Models;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.DataArchive.Models
{
    /// <summary>
    /// One recording session in a database: a Session row with a DataSource row for each collected
    /// source; the collectors' observations are buffered and bulk-written every second.
    /// </summary>
    public abstract class SessionBase
    {
        private static readonly TimeSpan WriteInterval = TimeSpan.FromSeconds(1);
        private readonly IConnectionProvider connectionProvider;
        private readonly ObservationCollectorService observationCollectorService;
        /// <summary>
        /// Buffers observations from every source's callback until WriteAsync sends them to the
        /// database.
        /// </summary>
        private readonly DataCacheWriterManager writer = new DataCacheWriterManager();
        /// <summary>
        /// Capacity one: a tick that finds the lock taken skips its turn instead of queuing behind
        /// the running write.
        /// </summary>
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Null before InitializeAsync and after Cleanup.
        /// </summary>
        private Timer writeTimer;

        public event EventHandler DatabaseUpdated;
        /// <summary>
        /// The failure is always wrapped in an AggregateException, whatever exception type was
        /// thrown.
        /// </summary>
        public event EventHandler<EventArgs<AggregateException>> WriteError;
        public event EventHandler ErrorCleared;

        protected SessionBase(string databaseName, IConnectionProvider connectionProvider, ObservationCollectorService observationCollectorService, string sessionName)
        {
            DatabaseName = databaseName;
            SessionName = sessionName;
            this.connectionProvider = connectionProvider;
            this.observationCollectorService = observationCollectorService;
        }

        public string DatabaseName { get; }

        public string SessionName { get; }

        /// <summary>
        /// Set by InitializeAsync and used by every bulk write.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Replaced by the row AddOrUpdateSessionAsync returns, both at start and in FinalizeAsync.
        /// </summary>
        public Session Session { get; private set; }

        /// <summary>The message of the last failed write; null once a write succeeds again.</summary>
        public string LastError { get; private set; }

        /// <summary>Adds the session and its data sources to the database and starts writing.</summary>
        public async Task InitializeAsync()
        {
            ConnectionString = connectionProvider.GetConnectionString(DatabaseName);
            using (var context = DataArchiveContext.Create(connectionProvider, DatabaseName))
            using (var dataService = new DataService(context))
            {
                // Reuses the station row with the configured station name, and adds one when none
                // exists.
                var station = await dataService.FindStationAsync(Common.Config.StationName)
                              ?? await dataService.AddStationAsync(new Station { Name = Common.Config.StationName });
                // Start and end begin at the same instant; non-empty writes later replace them
                // with observation times.
                var utcNow = Common.Time.TimeController.UtcNow;
                Session = await dataService.AddOrUpdateSessionAsync(new Session
                {
                    StationId = station.Id,
                    Name = SessionName,
                    UtcStartTime = utcNow,
                    UtcEndTime = utcNow
                });

                // Parents are added before their children, so each child can point at its parent's row.
                var added = new Dictionary<DataSource, DataModels.DataSource>();
                // Sorting by Depth puts roots (depth 0) first, so a parent's row is already in
                // added when its children look it up. A source whose parent is not collected gets
                // a null ParentId.
                foreach (var dataSource in observationCollectorService.DataSources.OrderBy(Depth))
                {
                    var dbObservationType = dataSource.GetDbObservationType();
                    var dbDataSource = dataService.AddDataSource(new DataModels.DataSource
                    {
                        SessionId = Session.Id,
                        DataSourceId = dataSource.Id,
                        Name = dataSource.Name,
                        Description = dataSource.Description,
                        Version = 1,
                        ObservationTypeId = (int?)dbObservationType,
                        ParentId = dataSource.Parent != null && added.TryGetValue(dataSource.Parent, out var parent) ? parent.Id : null
                    });
                    // Kept so that deeper sources can find this row as their parent.
                    added[dataSource] = dbDataSource;
                    // This source's observations reach the shared writer through a callback that
                    // also carries the source's database row.
                    observationCollectorService.RegisterObservationCallback(dataSource, new ObservationCallback(dbDataSource, writer.AddObservation));
                }
            }
            // Started only after every row exists. The first tick comes after one second, then one
            // every second. WriteAsync catches its own write failures.
            writeTimer = new Timer(async _ => await WriteAsync(), null, WriteInterval, WriteInterval);
        }

        private static int Depth(DataSource dataSource)
        {
            var depth = 0;
            // Counts ancestors; for example, a source whose parent has a parent has depth 2.
            for (var parent = dataSource.Parent; parent != null; parent = parent.Parent)
                depth++;
            return depth;
        }

        /// <summary>Stops the periodic writes; the buffered observations stay for FinalizeAsync.</summary>
        public void Cleanup()
        {
            // Stops further ticks, though a tick already running may still finish. A second call
            // finds null and does nothing.
            writeTimer?.Dispose();
            writeTimer = null;
        }

        /// <summary>Writes what is left and stores the session's time span.</summary>
        public async Task FinalizeAsync()
        {
            // If a timer write holds the lock at this moment, this call returns without writing,
            // because WriteAsync skips whenever the lock is taken.
            await WriteAsync();
            using (var context = DataArchiveContext.Create(connectionProvider, DatabaseName))
            using (var dataService = new DataService(context))
            {
                // Saves the start and end times that the writes set on Session.
                Session = await dataService.AddOrUpdateSessionAsync(Session);
            }
        }

        private async Task WriteAsync()
        {
            // A zero timeout makes WaitAsync return false at once when another write holds the
            // lock.
            if (!await writeLock.WaitAsync(0))
                return;
            try
            {
                // Count is taken before the write, so the times are updated and DatabaseUpdated is
                // raised only after a write that had observations.
                var count = writer.Count;
                await writer.WriteAsync(ConnectionString);
                if (count > 0)
                {
                    // The session's times come from observation timestamps, not from wall-clock
                    // time.
                    Session.UtcStartTime = writer.MinObsUtc;
                    Session.UtcEndTime = writer.MaxObsUtc;
                    DatabaseUpdated?.Invoke(this, EventArgs.Empty);
                }
                // ErrorCleared fires only on the first successful write after a failure.
                if (LastError != null)
                {
                    LastError = null;
                    ErrorCleared?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // On failure the session times are left unchanged, because they are set only after
                // the write succeeds.
                LastError = e.Message;
                Trace.WriteLine($"Session {SessionName} write failed: {e.Message}");
                WriteError?.Invoke(this, new EventArgs<AggregateException>(e as AggregateException ?? new AggregateException(e)));
            }
            finally
            {
                // Released in finally, so a failed write does not block every later tick.
                writeLock.Release();
            }
        }
    }

    /// <summary>A recording session in an archive database.</summary>
    public class DataArchiveSession : SessionBase
    {
        /// <summary>
        /// The database name comes from the archive database, and the session name from the caller.
        /// </summary>
        public DataArchiveSession(ArchiveDatabase archiveDatabase, IConnectionProvider connectionProvider, ObservationCollectorService observationCollectorService, string name)
            : base(archiveDatabase.DatabaseName, connectionProvider, observationCollectorService, name)
        {
            ArchiveDatabase = archiveDatabase;
        }

        public ArchiveDatabase ArchiveDatabase { get; }
    }

    /// <summary>A recording session in an on-demand database, named by its start time.</summary>
    public class OnDemandSession : SessionBase
    {
        /// <summary>
        /// The session name is taken from the on-demand database's Name.
        /// </summary>
        public OnDemandSession(OnDemandDatabase onDemandDatabase, IConnectionProvider connectionProvider, ObservationCollectorService observationCollectorService)
            : base(onDemandDatabase.DatabaseName, connectionProvider, observationCollectorService, onDemandDatabase.Name)
        {
            OnDemandDatabase = onDemandDatabase;
        }

        public OnDemandDatabase OnDemandDatabase { get; }
    }
}
