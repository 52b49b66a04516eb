/*
 * Keeps the project's catalog of archive databases, where each row has a lifecycle state, a
 * database name and the UTC range of data it holds. Every catalog method opens its own short-lived
 * ProjectContext, reads or changes rows, then disposes it, so no tracked entities carry over from
 * one call to the next. A row is inserted as Creating, becomes Created once
 * CreateNextDatabaseAsync can reach the new database, becomes Active through ActivateDatabase, and
 * is later set to Finalized or Archived. Time-range lookups return rows whose stored range
 * overlaps the query, and UpdateDatabaseDataUtcTimes only widens that range before raising
 * ArchiveUpdated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using ElleVo.Common;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Models
{
    public class ArchiveDatabaseManager : DatabaseManagerBase
    {
        public ArchiveDatabaseManager(string projectName, IConnectionProvider connectionProvider, ElleVo.Common.Sql.IDatabaseServerManager serverManager) : 
            base(projectName, connectionProvider, serverManager)
        {

        }

        /// <summary>
        /// Raised after a database's time range has been saved, with the entity as it stood in that
        /// context as the argument.
        /// </summary>
        public event EventHandler<ArchiveDatabase> ArchiveUpdated;
        private void NotifyArchiveUpdated(ArchiveDatabase database)
        {
            this.ArchiveUpdated?.Invoke(this, database);
        }

        /// <summary>
        /// Raised by ActivateDatabase only when a row's state actually changed to Active, never
        /// when it was already Active.
        /// </summary>
        public event EventHandler ArchiveSwitched;
        private void NotifyArchiveSwitched()
        {
            this.ArchiveSwitched?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// Reads the Active rows into an array, then enumerates the same query again in the same
        /// context. The two passes return the same tracked instances, so the reference compare with
        /// Last() finds one row. Example: Active rows returned as ids 4, 6, 9 leave 9 Active and
        /// set 4 and 6 to Finalized. No ordering is applied, so the row kept is whichever one the
        /// store returns last.
        /// </summary>
        public void EnsureOnlyOneActive()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase[] activeDatabases =context.ArchiveDatabases.Where(s => s.State == ArchiveDatabaseState.Active).ToArray();
                if (activeDatabases.Any())
                {
                    foreach (ArchiveDatabase activeDatabase in context.ArchiveDatabases.Where(s => s.State == ArchiveDatabaseState.Active))
                    {
                        // the last one in our list is considered the active one, all others should be finalized
                        if (activeDatabase != activeDatabases.Last())
                        {
                            activeDatabase.State = ArchiveDatabaseState.Finalized;
                        }
                    }
                    // Runs only when at least one Active row exists, which is why an empty catalog
                    // makes no write.
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns the first Active row, or null when none exists, with a connection string built
        /// from its database name. StartAsync calls EnsureOnlyOneActive first, so at most one row
        /// should match.
        /// </summary>
        public ArchiveDatabase GetActiveDatabase()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((i) => i.State == ArchiveDatabaseState.Active);

                if (database != null)
                {
                    database = database.WithConnectionString(this.ConnectionProvider.GetConnectionString(database.DatabaseName));
                }

                return database;
            }
        }

        /// <summary>
        /// Inserts the row with an inverted range, Minimum at DateTime.MaxValue and Maximum at
        /// DateTime.MinValue. The first UpdateDatabaseDataUtcTimes call then replaces both bounds.
        /// Until that happens, the overlap test in FindDatabases needs startUtcTime &lt;=
        /// DateTime.MinValue, so an empty database is left out of time queries.
        /// </summary>
        public async Task<int> CreateNextDatabaseAsync(string loggingName)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase newDatabase = new ArchiveDatabase()
                {
                    State = ArchiveDatabaseState.Creating,
                    MinimumTimeUtc = DateTime.MaxValue,
                    MaximumTimeUtc = DateTime.MinValue
                };

                context.ArchiveDatabases.Add(newDatabase);

                await context.SaveChangesAsync();  // this will get us an ID to be used for database names

                try
                {
                    // Example: project "P", id 7 and logging name "Run" give "P-Archive(7)-Run". A
                    // null or empty logging name formats as "P-Archive(7)-", which the next step
                    // cuts to "P-Archive(7)".
                    newDatabase.DatabaseName = string.Format("{0}-Archive({1})-{2}", ProjectName, newDatabase.Id, loggingName);

                    newDatabase.DatabaseName = newDatabase.DatabaseName.TrimEnd('-'); // remove trailing '-' if no logging name

                    newDatabase = newDatabase.WithConnectionString(this.ConnectionProvider.GetConnectionString(newDatabase.DatabaseName));

                    Stopwatch sw = Stopwatch.StartNew();
                    // Opens the new archive context and runs one query against it. The state
                    // changes to Created only if this succeeds; otherwise control jumps to the
                    // catch.
                    using (DataArchiveContext archiveContext = await DataArchiveContext.CreateAsync(this.ConnectionProvider, newDatabase.DatabaseName))
                    {
                        await archiveContext.Sessions.AnyAsync();
                    }
                    sw.Stop();
                    Debug.WriteLine("Create database: " + sw.ElapsedMilliseconds);
                    // Created is the state GetNextCreatedDatabase looks for, so the row becomes
                    // the spare database that StartAsync and housekeeping pick up.
                    newDatabase.State = ArchiveDatabaseState.Created;
                    await context.SaveChangesAsync();
                    return newDatabase.Id;
                }
                catch
                {
                    // Removes the row and saves, so a failed creation leaves no Creating row
                    // behind, and then rethrows the original exception to the caller.
                    context.ArchiveDatabases.Remove(newDatabase);
                    await context.SaveChangesAsync();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the first spare database in Created state, with its connection string attached,
        /// or null if no spare has been prepared.
        /// </summary>
        public ArchiveDatabase GetNextCreatedDatabase()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((i) => i.State == ArchiveDatabaseState.Created);

                if (database != null)
                {
                    database = database.WithConnectionString(this.ConnectionProvider.GetConnectionString(database.DatabaseName));
                }

                return database;
            }
        }

        /// <summary>
        /// The id must exist. This method has no null check, unlike FinalizeDatabasesAsync, so an
        /// unknown id leaves database null and the next line throws.
        /// </summary>
        public void FinalizeDatabase(int databaseId)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((i) => i.Id == databaseId);
                database.State = ArchiveDatabaseState.Finalized;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Unknown ids are skipped. All state changes go out in a single save after the loop.
        /// </summary>
        public async Task FinalizeDatabasesAsync(IEnumerable<int> databaseIds)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                foreach (int databaseId in databaseIds)
                {
                    ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((i) => i.Id == databaseId);
                    if (database != null)
                    {
                        database.State = ArchiveDatabaseState.Finalized;
                    }
                }

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Same pattern as FinalizeDatabasesAsync, but sets Archived. Rows in that state drop out
        /// of AllCurrentArchiveDatabases.
        /// </summary>
        public async Task ArchiveDatabasesAsync(IEnumerable<int> databaseIds)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                foreach (int databaseId in databaseIds)
                {
                    ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((i) => i.Id == databaseId);
                    if (database != null)
                    {
                        database.State = ArchiveDatabaseState.Archived;
                    }
                }

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The id must exist. If the row is already Active the method returns with no save and no
        /// event. It does not demote other Active rows; SwitchToDatabase finalizes the old database
        /// before calling this.
        /// </summary>
        public void ActivateDatabase(int databaseId)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((i) => i.Id == databaseId);
                if (database.State == ArchiveDatabaseState.Active)
                {
                    return;
                }

                database.State = ArchiveDatabaseState.Active;
                context.SaveChanges();
            }

            
            // Raised after the context is disposed and only on the path that saved a change.
            this.NotifyArchiveSwitched();
        }

        /// <summary>
        /// Overlap test: a row matches when the query starts no later than its maximum and ends no
        /// earlier than its minimum. Example: query 10:00–11:00 and row 10:30–12:00 match because
        /// 10:00 &lt;= 12:00 and 10:30 &lt;= 11:00; ranges touching at a single instant also match.
        /// A stored connection string is used when present, otherwise one is built from the name.
        /// </summary>
        public override IList<string> FindDatabases(DateTime startUtcTime, DateTime endUtcTime)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                List<string> databases = new List<string>();

                // get all archives which have data in the specified time range
                foreach (ArchiveDatabase database in context.ArchiveDatabases.Where((db) => startUtcTime <= db.MaximumTimeUtc && db.MinimumTimeUtc <= endUtcTime))
                {
                    string connectionString = database.ConnectionString ?? this.ConnectionProvider.GetConnectionString(database.DatabaseName);
                    databases.Add(connectionString);
                }

                return databases;
            }
        }

        /// <summary>
        /// Same overlap rule as FindDatabases, projected to names in one query.
        /// </summary>
        public override IList<string> FindDatabaseNames(DateTime startUtcTime, DateTime endUtcTime)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                return context.ArchiveDatabases.Where((db) => startUtcTime <= db.MaximumTimeUtc && db.MinimumTimeUtc <= endUtcTime).Select(s => s.DatabaseName).ToList();
            }
        }

        /// <summary>
        /// Returns null when no row has the id.
        /// </summary>
        public override string FindArchiveDatabaseConnectionString(int databaseId)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault(db => db.Id == databaseId);

                if (database != null)
                {
                    return database.ConnectionString ?? this.ConnectionProvider.GetConnectionString(database.DatabaseName);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns null when no row has the id.
        /// </summary>
        public override string FindDatabaseName(int databaseId)
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault(db => db.Id == databaseId);

                if (database != null)
                {
                    return database.DatabaseName;
                }
            }

            return null;
        }

        /// <summary>
        /// Leaves out Archived and NotFound rows; Creating, Created, Active and Finalized rows are
        /// included.
        /// </summary>
        public IList<ArchiveDatabase> AllCurrentArchiveDatabases()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                return context.ArchiveDatabases.Where(s => s.State != ArchiveDatabaseState.Archived && s.State != ArchiveDatabaseState.NotFound).ToList();
            }
        }

        public IList<ArchiveDatabase> AllArchiveDatabases()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                return context.ArchiveDatabases.ToList();
            }
        }

        public async Task<IList<ArchiveDatabase>> GetArchiveDatabasesAsync()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                return await context.ArchiveDatabases.ToListAsync();
            }
        }

        /// <summary>
        /// Reads a separate catalog set of on-demand databases, which no other method here changes.
        /// </summary>
        public IList<OnDemandDatabase> AllOnDemandDatabases()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                return context.OnDemandDatabases.ToList();
            }
        }

        public async Task<IList<OnDemandDatabase>> AllOnDemandDatabasesAsync()
        {
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                return await context.OnDemandDatabases.ToListAsync();
            }
        }

        /// <summary>
        /// Example: stored range 10:00–11:00 and new data from 09:30 to 10:45 give 09:30–11:00,
        /// because only a lower minimum or a higher maximum is taken. On a fresh row with the
        /// inverted range, the first call sets both bounds.
        /// </summary>
        public void UpdateDatabaseDataUtcTimes(int databaseId, DateTime minSessionDataUtcTime, DateTime maxSessionDataUtcTime)
        {
            // update database min/max date/times if new data was not already known to be between them.
            // this prevents the database from decreasing its time range accidentally if data rolls away.
            if (!this.Initialized)
            {
                // Until InitializeAsync has finished, updates are dropped silently rather than
                // queued.
                return;
            }
            using (ProjectContext context = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                ArchiveDatabase database = context.ArchiveDatabases.FirstOrDefault((db) => db.Id == databaseId);
                if (database != null)
                {
                    if (minSessionDataUtcTime < database.MinimumTimeUtc)
                    {
                        database.MinimumTimeUtc = minSessionDataUtcTime;
                    }
                    if (maxSessionDataUtcTime > database.MaximumTimeUtc)
                    {
                        database.MaximumTimeUtc = maxSessionDataUtcTime;
                    }
                    // Saves and raises ArchiveUpdated whenever the row exists, even when neither
                    // bound moved.
                    context.SaveChanges();
                    NotifyArchiveUpdated(database);
                }
            }
        }
    }
}
