namespace ElleVo.DataArchive.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.Sql;
    using DataArchive.DataModels;
    using DatabaseConnection.Models;
    
    /// <summary>
    /// Manages record and playback databases.
    /// </summary>
    public class OnDemandDatabaseManager : DatabaseManagerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OnDemandDatabaseManager"/> class.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="connectionProvider">Provider for database connections.</param>
        /// <param name="serverManager">Provider for database server management.</param>
        public OnDemandDatabaseManager(string projectName, IConnectionProvider connectionProvider, IDatabaseServerManager serverManager)
            : base(projectName, connectionProvider, serverManager)
        {
        }

        /// <inheritdoc />
        /// <summary>
        /// Find databases containing data that falls between the specified time range.
        /// </summary>
        /// <param name="startUtcTime">The start time to find data records for.</param>
        /// <param name="endUtcTime">The end time to find data records for.</param>
        /// <returns>List of databases.</returns>
        public override IList<string> FindDatabases(DateTime startUtcTime, DateTime endUtcTime)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var databases = new List<string>();
                // A database matches when its recorded span overlaps the requested range, with
                // both ends inclusive. For example, a database spanning 10:00 to 11:00 matches a
                // request for 10:59 to 12:00, and also one for 11:00 to 12:00.
                var onDemandDatabases = projectContext.OnDemandDatabases.Where(db => (startUtcTime <= db.MaximumTimeUtc) && (db.MinimumTimeUtc <= endUtcTime));
                // The query runs against the database as this loop enumerates it, so the context
                // must still be open here.
                foreach (var db in onDemandDatabases)
                {
                    // A connection string stored on the record takes priority. Otherwise one is
                    // built from the database name.
                    var connectionString = db.ConnectionString ?? ConnectionProvider.GetConnectionString(db.DatabaseName);
                    databases.Add(connectionString);
                }

                return databases;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Find database names containing data that falls between the specified time range.
        /// </summary>
        /// <param name="startUtcTime">The start time to find data records for.</param>
        /// <param name="endUtcTime">The end time to find data records for.</param>
        /// <returns>List of database names.</returns>
        public override IList<string> FindDatabaseNames(DateTime startUtcTime, DateTime endUtcTime)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                // This uses the same inclusive overlap rule as FindDatabases, but returns names
                // instead of connection strings.
                var databases = projectContext.OnDemandDatabases
                        .Where(db => (startUtcTime <= db.MaximumTimeUtc) && (db.MinimumTimeUtc <= endUtcTime))
                    .Select(s => s.DatabaseName)
                    .ToList();

                return databases;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Find archive database connection string for the specified databaseId.
        /// </summary>
        /// <param name="databaseId">Primary key for the database.</param>
        /// <returns>Archive database connection string.</returns>
        public override string FindArchiveDatabaseConnectionString(int databaseId)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var onDemandDb = projectContext.OnDemandDatabases.FirstOrDefault(db => db.Id == databaseId);
                if (onDemandDb != null)
                {
                    // First try to get the connection string directly from the archive database object.
                    // If not set, then get it from the connection provider.
                    return onDemandDb.ConnectionString ?? ConnectionProvider.GetConnectionString(onDemandDb.DatabaseName);
                }

                // An unknown id yields null rather than an exception.
                return null;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Find archive database name for the specified databaseId.
        /// </summary>
        /// <param name="databaseId">Primary key for the database.</param>
        /// <returns>Archive database name.</returns>
        public override string FindDatabaseName(int databaseId)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var onDemandDb = projectContext.OnDemandDatabases.FirstOrDefault(db => db.Id == databaseId);
                if (onDemandDb != null)
                {
                    return onDemandDb.DatabaseName;
                }

                return null;
            }
        }

        /// <summary>
        /// Get a list of on demand databases for the archive project.
        /// </summary>
        /// <returns>List of on demand databases.</returns>
        public IList<OnDemandDatabase> GetDatabases()
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                // ToList materialises the results before the context is disposed. Returning the
                // query unexecuted would fail once the using block exits.
                return projectContext.OnDemandDatabases.ToList();
            }
        }

        /// <summary>
        /// Get a list of on demand databases for the archive project.
        /// </summary>
        /// <returns>List of on demand databases.</returns>
        public async Task<List<OnDemandDatabase>> GetDatabasesAsync()
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                // AsNoTracking is used because the entities are only read and outlive the context.
                return await projectContext.OnDemandDatabases
                    .AsNoTracking()
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Get an on demand database with the specified databaseId.
        /// </summary>
        /// <param name="databaseId">Primary key for the database.</param>
        /// <returns>On demand database specified by database id.</returns>
        public OnDemandDatabase GetDatabase(int databaseId)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var db = projectContext.OnDemandDatabases.FirstOrDefault(d => d.Id == databaseId);
                if (db != null)
                {
                    // Unlike FindArchiveDatabaseConnectionString, this always uses the provider's
                    // connection string and ignores any stored one.
                    db = db.WithConnectionString(ConnectionProvider.GetConnectionString(db.DatabaseName));
                    return db;
                }

                return null;
            }
        }

        /// <summary>
        /// Get an on demand database with the specified databaseId.
        /// </summary>
        /// <param name="databaseId">Primary key for the database.</param>
        /// <returns>On demand database specified by database id.</returns>
        public async Task<OnDemandDatabase> GetDatabaseAsync(int databaseId)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var db = await projectContext.OnDemandDatabases.FirstOrDefaultAsync(d => d.Id == databaseId);
                if (db != null)
                {
                    db = db.WithConnectionString(ConnectionProvider.GetConnectionString(db.DatabaseName));
                    return db;
                }

                return null;
            }
        }

        /// <summary>
        /// Get an on demand database with the specified name.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>On demand database specified by database name.</returns>
        public OnDemandDatabase GetDatabase(string databaseName)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                // The argument matches either the friendly name or the database name. If several
                // records match, the first one returned by the query wins.
                var db = projectContext.OnDemandDatabases.FirstOrDefault(d => (d.Name == databaseName) || (d.DatabaseName == databaseName));
                if (db != null)
                {
                    db = db.WithConnectionString(ConnectionProvider.GetConnectionString(db.DatabaseName));
                    return db;
                }

                return null;
            }
        }

        /// <summary>
        /// Create an archive database with the specified database name.
        /// </summary>
        /// <param name="name">The friendly name of the database.</param>
        /// <param name="description">The description of the database.</param>
        /// <param name="databaseName">Name of the database to create.</param>
        /// <returns>Archive database object created.</returns>
        public OnDemandDatabase CreateOnDemandDatabase(string name, string description, string databaseName)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                // The duplicate check compares against the trimmed name, but the record below
                // stores the name untrimmed.
                if (projectContext.OnDemandDatabases.Any(d => d.DatabaseName == databaseName.Trim()))
                {
                    throw new InvalidOperationException($"On demand database {databaseName} already exists");
                }

                // MinimumTimeUtc and MaximumTimeUtc start inverted to mean "no data yet".
                // UpdateDatabaseLastUpdated depends on MinimumTimeUtc being MaxValue to detect the
                // first write.
                var newDb = new OnDemandDatabase
                {
                    State = ArchiveDatabaseState.Creating,
                    MinimumTimeUtc = DateTime.MaxValue,
                    MaximumTimeUtc = DateTime.MinValue,
                    Name = name,
                    Description = description,
                    DatabaseName = databaseName,
                };

                // The entity is added before the probe so that the catch block can remove it
                // again.
                projectContext.OnDemandDatabases.Add(newDb);

                try
                {
                    // Any failure in the probe or the save is handled by the catch below.
                    newDb = newDb.WithConnectionString(ConnectionProvider.GetConnectionString(newDb.DatabaseName));

                    // Tests to see if the database or connection will cause an exception.  If it does, then the database is deleted.
                    using (var archiveContext = DataArchiveContext.Create(ConnectionProvider, newDb.DatabaseName))
                    {
                        // Try to read from the database to see if it is valid.
                        var _ = archiveContext.Sessions.AnyAsync().Result;
                    }

                    // The record reaches the Created state only after the archive database has
                    // answered a read. It is still not Active; that needs ActivateDatabase.
                    newDb.State = ArchiveDatabaseState.Created;

                    // if we get here we detected no errors, so try and save the changes to the database.
                    projectContext.SaveChanges();
                    return newDb;
                }
                catch
                {
                    // Remove the database from the config database if there was a problem.
                    projectContext.OnDemandDatabases.Remove(newDb);
                    // This removal is saved so that a failed creation leaves no record behind. If
                    // this save throws, that exception replaces the original one.
                    projectContext.SaveChanges();
                    throw;
                }
            }
        }

        /// <summary>
        /// Create an archive database with the specified database name.
        /// </summary>
        /// <param name="name">The friendly name of the database.</param>
        /// <param name="description">The description of the database.</param>
        /// <param name="databaseName">Name of the database to create.</param>
        /// <returns>Archive database object created.</returns>
        public async Task<OnDemandDatabase> CreateOnDemandDatabaseAsync(string name, string description, string databaseName)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                // This duplicates the synchronous creation path. The rules are the same: the check
                // uses the trimmed name and a failed probe removes the record.
                if (projectContext.OnDemandDatabases.Any(d => d.DatabaseName == databaseName.Trim()))
                {
                    throw new InvalidOperationException($"On demand database {databaseName} already exists");
                }

                var newDb = new OnDemandDatabase
                {
                    State = ArchiveDatabaseState.Creating,
                    MinimumTimeUtc = DateTime.MaxValue,
                    MaximumTimeUtc = DateTime.MinValue,
                    Name = name,
                    Description = description,
                    DatabaseName = databaseName,
                };

                projectContext.OnDemandDatabases.Add(newDb);

                try
                {
                    newDb = newDb.WithConnectionString(ConnectionProvider.GetConnectionString(newDb.DatabaseName));

                    // Tests to see if the database or connection will cause an exception.  If it does, then the database is deleted.
                    using (var archiveContext = DataArchiveContext.Create(ConnectionProvider, newDb.DatabaseName))
                    {
                        // Try to read from the database to see if it is valid.
                        var unused = await archiveContext.Sessions.AnyAsync();
                    }

                    newDb.State = ArchiveDatabaseState.Created;

                    // if we get here we detected no errors, so try and save the changes to the database.
                    projectContext.SaveChanges();
                    return newDb;
                }
                catch
                {
                    // Remove the database from the config database if there was a problem.
                    projectContext.OnDemandDatabases.Remove(newDb);
                    // SaveChanges runs synchronously even in this async method.
                    projectContext.SaveChanges();
                    throw;
                }
            }
        }

        /// <summary>
        /// Activates a database for use.
        /// </summary>
        /// <remarks>
        /// Databases can be created with the <see cref="CreateOnDemandDatabaseAsync"/> method.  However they default to being not active until explicitly called with this
        /// method.
        /// </remarks>
        /// <param name="databaseId">The unique id of the database to activate.</param>
        public void ActivateDatabase(int databaseId)
        {
            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var db = projectContext.OnDemandDatabases.FirstOrDefault(i => i.Id == databaseId);
                // An unknown id makes db null, and this line then throws NullReferenceException.
                if (db.State == ArchiveDatabaseState.Active)
                {
                    // Activating a database that is already active is a no-op and writes nothing.
                    return;
                }

                db.State = ArchiveDatabaseState.Active;

                projectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Updates the last updated time of the database with the specified id.
        /// </summary>
        /// <param name="databaseId">Primary key for the database.</param>
        /// <param name="lastUpdatedTime">The last updated time of the database.</param>
        public void UpdateDatabaseLastUpdated(int databaseId, DateTime lastUpdatedTime)
        {
            // Before initialisation, updates are silently dropped.
            if (!Initialized)
            {
                return;
            }

            using (var projectContext = ProjectContext.Create(ConnectionProvider, ProjectName))
            {
                var db = projectContext.OnDemandDatabases.FirstOrDefault(d => d.Id == databaseId);
                // The first update after creation sets both ends of the span. For example, a first
                // call at 10:00 gives a span of 10:00 to 10:00, and a later call at 10:05 gives
                // 10:00 to 10:05.
                if (db.MinimumTimeUtc == DateTime.MaxValue)
                {
                    db.MinimumTimeUtc = lastUpdatedTime;
                }

                // The maximum is overwritten without comparison, so callers must pass times in
                // non-decreasing order or the span will shrink.
                db.MaximumTimeUtc = lastUpdatedTime;
                projectContext.SaveChanges();
                // Subscribers are notified only after the save succeeds.
                NotifyOnDemandDatabaseUpdated(db);
            }
        }

        #region OnDemandDatabaseUpdated Event
        /// <summary>
        /// Occurs when an on demand database is updated.
        /// </summary>
        public event EventHandler<OnDemandDatabase> OnDemandDatabaseUpdated;

        /// <summary>
        /// Notify that an archive database has been updated.
        /// </summary>
        /// <param name="database">The archive database that was updated.</param>
        private void NotifyOnDemandDatabaseUpdated(OnDemandDatabase database)
        {
            // The event is raised synchronously on the caller's thread.
            OnDemandDatabaseUpdated?.Invoke(this, database);
        }
        #endregion
    }
}
