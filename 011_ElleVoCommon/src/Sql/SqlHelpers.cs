using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Sql;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace ElleVo.Common.Sql
{
    /// <summary>
    /// Static helpers for finding SQL Server and LocalDB instances and for building connection
    /// strings in both SqlClient and EF Core keyword forms.
    /// </summary>
    public class SqlHelpers
    {

        public const string LocalDbServerName = "(localdb)";

        
        /// <summary>
        /// Uses discovery method of System.Data.Sql.SqlDataSourceEnumerator class to find all available SQL Server instances on the local network.
        /// It may take some time (several seconds) for this method to complete due to network broadcasting.
        /// </summary>
        /// <remarks><para>Under .NET 2.0 this method will return both 'real' SQL servers and Express instances installed on the system.</para>
        /// <para>Under .NET 3.5 Express instances are not returned, while 'real' SQL servers are. This is correct behaviour (expected) since 3.5 does not support
        /// Express instances of SQL server.
        /// </para>
        /// </remarks>
        /// 
        /// <seealso href="http://blogs.msdn.com/jfoscoding/archive/2007/07/23/sql-server-express-consideration-9-not-supported-by-sql-smo.aspx"/>
        public static IEnumerable<SqlServerInfo> FindServerInstances()
        {
            // Results go into a list, so a failure in either discovery step below still returns
            // whatever was added before it. An empty result means nothing was found or discovery
            // failed.
            List<SqlServerInfo> servers = new List<SqlServerInfo>();

            try
            {
                foreach (System.Data.DataRow row in System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                {
                    var info = new SqlServerInfo();
                    info.ServerName = row["ServerName"].ToString();
                    info.InstanceName = row["InstanceName"].ToString();
                    info.IsClustered = row["IsClustered"].ToString();
                    info.Version = row["Version"].ToString();
                    servers.Add(info);

                }

                // LocalDB versions are read from the registry rather than from the network
                // enumeration. Each version subkey becomes server "(localdb)" with instance "v"
                // plus the key name, e.g. subkey "11.0" gives instance "v11.0".
                var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions");
                if (regKey != null)
                {
                    foreach (var subKeyName in regKey.GetSubKeyNames())
                    {
                        servers.Add(new SqlServerInfo{ServerName = LocalDbServerName, InstanceName = string.Format("v{0}",subKeyName), Version = subKeyName});
                    }
                }
            }
            catch
            {
                // no way to yield return within a try catch...
            }

            return servers;
        }

        /// <summary>
        /// Discover for all attached SQL databases.  
        /// Filter's databases created by system and database that starts with Microsoft.
        /// </summary>
        public static IEnumerable<string> DiscoverSqlServerDatabases(string serverName, bool isIntergratedSecurity, string userId = null, string password = null)
        {
            var dbList = new List<string>();
            // An empty database name connects without an initial catalog; only the server's
            // database list is needed.
            using (var sqlConnection = GetActiveConnection(serverName, string.Empty, isIntergratedSecurity, userId, password))
            {
                sqlConnection.Open();

                var sqlDataBasesSchema = sqlConnection.GetSchema("databases");

                // GetSchema returns a DataTable, so the connection can close before the rows are
                // read.
                sqlConnection.Close();
                // Matching is exact and case-sensitive: "Master" would not be filtered out.
                var systemDataBases = new[] { "master", "model", "msdb", "tempdb" };

                foreach (System.Data.DataRow currentDataBase in sqlDataBasesSchema.Rows)
                {
                    string dbName = currentDataBase["database_name"] as String;
                    var isSystemDb = systemDataBases.Any(s => dbName.Equals(s));
                    if (!isSystemDb)
                    {
                        dbList.Add(dbName);
                    }
                }
            }
            return dbList;
        }

        public static string GetConnectionString(string serverName, string databaseName, bool useIntegratedSecurity, string userName = null, string password = null, string storageDirectory = null)
        {
            // A null database name becomes an empty catalog, so the login's default database is
            // used.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = serverName,
                InitialCatalog = databaseName ?? string.Empty,
                IntegratedSecurity = useIntegratedSecurity
            };

            // Only LocalDB servers with both a name and a directory get an attached file, e.g.
            // directory C:\Data and name Orders give C:\Data\Orders.mdf.
            if (CanCustomizeStorage(serverName, databaseName, storageDirectory))
            {
                var mdfFile = Path.Combine(storageDirectory, databaseName);
                builder.AttachDBFilename = mdfFile+".mdf";
            }


            // With integrated security, userName and password are ignored.
            if (!useIntegratedSecurity)
            {
                builder.UserID = userName;
                builder.Password = password;
            }

            // Every connection string built here has MARS enabled.
            builder.MultipleActiveResultSets = true; 

            return builder.ConnectionString;
        }

        private static bool CanCustomizeStorage(string serverName, string databaseName, string storageDirectory)
        {
            // The test is a case-insensitive substring check, so "(LocalDB)\v11.0" qualifies.
            if (!serverName.ToLowerInvariant().Contains("localdb"))
            {
                // only attach DB defn as part of connection for localDb products
                return false;
            }

            return databaseName != null && storageDirectory != null;
        }

        public static SqlConnection GetActiveConnection(string serverName, string databaseName, bool useIntegratedSecurity, string userName = null, string password = null, string storageLocation=null)
        {
            var connection = new SqlConnection(GetConnectionString(serverName, databaseName, useIntegratedSecurity, userName, password, storageLocation));

            return connection;
        }

        /// <summary>
        /// Replaces the invalid characters with '_'.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <returns></returns>
        public static string EnsureValidDbName(string dbName)
        {
            // Each invalid file-name character and '=' is replaced by '_', e.g. "a=b" becomes
            // "a_b".
            StringBuilder databaseNameBuilder = new StringBuilder(dbName);
            List<char> invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            // '=' is added so that output of this method always passes IsValidDbName, which
            // rejects the same set.
            invalidChars.Add('=');

            foreach (char invalidFileNameChar in invalidChars)
            {
                databaseNameBuilder.Replace(invalidFileNameChar.ToString(), "_");
            }

            return databaseNameBuilder.ToString();
        }

        /// <summary>
        /// Rejects null, empty, any invalid file-name character and '='.
        /// </summary>
        public static bool IsValidDbName(string dbName)
        {
            return !string.IsNullOrEmpty(dbName) && // do not allow empty db names
                   dbName.IndexOfAny(Path.GetInvalidFileNameChars())==-1  &&
                   dbName.IndexOfAny(new[]{'='}) == -1;
        }


        /// <summary>
        /// Unlike GetConnectionString, MARS here is only added on request. With SQL authentication,
        /// User Id and Password are always emitted, even when null.
        /// </summary>
        public static string GetEfCoreConnectionString(string serverName, string databaseName, bool integratedSecurity, string userName, string password, bool multipleActiveResultSets, string storageDirectory)
        {

            List<string> items = new List<string>
            {
                "Server=" + serverName,
                "Database=" + databaseName,
            };

            if (integratedSecurity)
            {
                items.Add("Trusted_Connection=Yes");

            }
            else
            {
                items.Add("User Id="+userName);
                items.Add("Password="+password);
            }

            if (multipleActiveResultSets)
            {
                items.Add("MultipleActiveResultSets=true");
            }


            if (CanCustomizeStorage(serverName, databaseName, storageDirectory))
            {
                // Uses the same .mdf path rule as GetConnectionString.
                var mdfFile = Path.Combine(storageDirectory, databaseName);
                mdfFile = mdfFile + ".mdf";
                items.Add("AttachDbFilename=" + mdfFile);
            }

            return string.Join(";", items);
        }

    }
}
