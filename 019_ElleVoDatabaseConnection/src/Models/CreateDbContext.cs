/*
 * Recovers a LocalDB database for a DbContext type by removing any existing registration of it and
 * reattaching its .mdf file if that file is on disk. It then hands the location-aware connection
 * string and the test delegate to AttemptCreation.
 */
using System;
using System.Data.Entity;
using System.IO;

using ElleVo.Common.Sql;

namespace ElleVo.DatabaseConnection.Models
{
    public static partial class CreateDbContext<T> where T : DbContext
    {
        #region Private Methods

        private static T HandleLocalDbExceptions(IConnectionProvider connectionProvider, string databaseName, Func<T, bool> testMethod)
        {
            var manager = new SqlServerManager();

            // Connections are broken first and both steps run against master, because SQL Server
            // won't detach a database that is in use.
            if (manager.DatabaseExists(connectionProvider.GetConnectionStringNoLocation(databaseName)))
            {
                manager.BreakConnections(connectionProvider.GetConnectionStringNoLocation("master"), databaseName);
                manager.DetachDatabase(connectionProvider.GetConnectionStringNoLocation("master"), databaseName);
            }

            // Checked again so that a database that is still registered stops recovery rather than
            // clashing with the attach below.
            if (manager.DatabaseExists(connectionProvider.GetConnectionStringNoLocation(databaseName)))
            {
                throw new InvalidOperationException("Failed to detach database");
            }

            // With no file on disk nothing is attached, and creation goes ahead directly.
            if (DatabaseFileExists(connectionProvider, databaseName))
            {
                manager.AttachDatabase(connectionProvider.GetConnectionStringNoLocation("master"), databaseName, connectionProvider.GetLocalFileName(databaseName));
            }

            return AttemptCreation(connectionProvider.GetConnectionString(databaseName), testMethod);
        }

        private static bool DatabaseFileExists(IConnectionProvider connectionProvider, string databaseName)
        {
            return File.Exists(connectionProvider.GetLocalFileName(databaseName));
        }

        private static int MaxNumberOfTries = 10;
        private static int DelayBetweenTriesMS = 200;

        #endregion Private Methods

    }

}
