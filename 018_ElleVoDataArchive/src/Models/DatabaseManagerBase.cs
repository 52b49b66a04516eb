/*
 * Base for database managers: holds the project name, connection provider and server manager, and
 * exposes an Initialized flag plus the InitializationComplete event. InitializeAsync runs one
 * query against the project catalog and sets the flag only if that query succeeds, and
 * ArchiveDatabaseManager ignores time-range updates until then. Subclasses supply the lookups that
 * map time ranges or ids to connection strings and names.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.Entity;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Models
{
    public abstract class DatabaseManagerBase : IDisposable
    {
        public void Dispose()
        {
        }

        protected DatabaseManagerBase(string projectName, IConnectionProvider connectionProvider, ElleVo.Common.Sql.IDatabaseServerManager serverManager)
        {
            this.ProjectName = projectName;
            this.ConnectionProvider = connectionProvider;
            this.ServerManager = serverManager;
        }

        /// <summary>
        /// If the catalog query throws, Initialized stays false and InitializationComplete is not
        /// raised.
        /// </summary>
        public async Task InitializeAsync()
        {
            using (ProjectContext projectContext = ProjectContext.Create(this.ConnectionProvider, ProjectName))
            {
                await projectContext.ArchiveDatabases.AnyAsync();
            }

            this.Initialized = true;
            this.NotifyInitialized();
        }

        public IConnectionProvider ConnectionProvider { get; }

        public string ProjectName { get; }

        public ElleVo.Common.Sql.IDatabaseServerManager ServerManager { get; }

        public bool Initialized { get; private set; }

        public event EventHandler InitializationComplete;

        private void NotifyInitialized()
        {
            this.InitializationComplete?.Invoke(this, new EventArgs());
        }

        public void LimitOnlineDatabases(int limit)
        {
        }

        /// <summary>
        /// Subclasses return connection strings for every database whose stored data range overlaps
        /// the requested UTC range.
        /// </summary>
        public abstract IList<string> FindDatabases(DateTime startUtcTime, DateTime endUtcTime);

        public abstract string FindArchiveDatabaseConnectionString(int databaseId);

        public abstract IList<string> FindDatabaseNames(DateTime startUtcTime, DateTime endUtcTime);

        public abstract string FindDatabaseName(int databaseId);
    }
}
