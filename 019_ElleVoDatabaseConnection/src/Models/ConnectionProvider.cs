/*
 * Builds connection strings and local database file paths from a set of SQL Server connection
 * properties, with an optional folder for the database files. The connection info properties read
 * straight from the wrapped properties object. The string methods add the database name and, only
 * when the custom location is switched on, the absolute folder path.
 */
using System;
using System.IO;

using ElleVo.Common.Sql;

namespace ElleVo.DatabaseConnection.Models
{
    public class ConnectionProvider : IConnectionProvider, IHaveConnectionInfo
    {

        private readonly string customFileLocation;
        private readonly bool useCustomLocation;
        private readonly SqlServerConnectionProperties properties;

        public ConnectionProvider(SqlServerConnectionProperties properties, bool useCustomLocation, string customFileLocation)
        {
            this.properties = properties;
            this.useCustomLocation = useCustomLocation;

            // A null location stays null, which makes GetLocalFileName fall back to the user
            // profile folder; any other value is made absolute against the current directory.
            if (customFileLocation != null)
            {
                this.customFileLocation = Path.GetFullPath(customFileLocation);
            }
        }

        public string GetLocalFileName(string databaseName)
        {
            // Example: database "Plant" with no folder gives <user profile>\Plant.mdf. A given
            // folder is used here even when useCustomLocation is false.
            return (customFileLocation == null)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), databaseName) + ".mdf"
                : Path.Combine(customFileLocation, databaseName) + ".mdf";
        }

        public string Password
        {
            get { return properties.Password; }
        }

        public string ServerName
        {
            get { return properties.ServerName; }
        }

        public string UserName
        {
            get { return properties.UserName; }
        }

        public string GetConnectionString(string databaseName)
        {
            // The folder is passed only when useCustomLocation is true;
            // GetConnectionStringNoLocation passes null instead.
            return properties.GetConnectionString(databaseName, useCustomLocation ? customFileLocation : null);
        }

        public string GetConnectionStringNoLocation(string databaseName)
        {
            return properties.GetConnectionString(databaseName, null);
        }

        public string GetEfCoreConnectionString(string databaseName, bool multipleActiveResultSets = false)
        {
            return properties.GetEfCoreConnectionString(databaseName, multipleActiveResultSets, useCustomLocation ? customFileLocation : null);
        }

        public bool IntegratedSecurity
        {
            get { return properties.IntegratedSecurity; }
        }

        public bool IsLocalDb
        {
            get { return properties.IsLocalDb; }
        }

    }
}
