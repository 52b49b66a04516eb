/*
 * Administration contract for a database server. It covers online checks, database and table
 * listing, attach, detach and drop, index and shrink maintenance, size and disk queries, and user
 * permissions. Every member except CreateDatabase takes a connection string, so the server is
 * chosen per call. Some size and listing queries come in Task-returning forms as well as blocking
 * ones.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.Common;
using System.ComponentModel.Composition;

namespace ElleVo.Common.Sql
{
    public interface IDatabaseServerManager
    {
        Task<bool> IsServerOnlineAsync(string connectionString);

        Task<IList<string>> GetDatabaseNamesAsync(string connectionString, string nameFilter = null);

        Task<IList<string>> GetDatabaseTableNamesAsync(string connectionString, string nameFilter = null);

        bool DatabaseExists(string connectionString);

        bool IsDatabaseOnline(string connectionString);

        bool SetDatabaseOffline(string connectionString);

        bool SetDatabaseOnline(string connectionString);


        void RebuildIndexes(string connectionString, double threshold = 60, int fillFactor = 80);

        void ShrinkDatabase(string connectionString, string dbname);




        double GetDatabaseSizeInMB(string connectionString);

        Task<double> GetDatabaseSizeInMBAsync(string connectionString);      

        DateTime GetDatabaseLastAccessedTime(string connectionString);



        double GetAvailableDiskSpace(string connectionString);

        /// <summary>
        /// CreateDatabase takes no arguments, so which server and name it uses must come from the
        /// implementation's own state.
        /// </summary>
        void CreateDatabase();

        /// <summary>
        /// The database name and file name are passed apart from the connection string.
        /// </summary>
        void AttachDatabase(string connectionString, string dbName, string fileName);

        void DetachDatabase(string connectionString, string dbName);

        void DropDatabase(string connectionString, string dbName);


        IEnumerable<String> GetUserPermissions(string connectionString);
    }
}
