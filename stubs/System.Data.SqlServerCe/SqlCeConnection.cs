// Stand-in for SQL Server Compact 4.0: a connection that opens the .sdf named by a SQL CE connection string as a SQLite file, handing the work to SQLite (Microsoft.Data.Sqlite).
using System.Data.Common;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : SqliteConnection
    {
        static SqlCeConnection()
        {
            // The e_sqlite3 provider loads the native library by name from the program's folder; SQLitePCL's
            // Batteries.Init() is not used, since under Mono its dynamic loader asks for "dl".
            raw.SetProvider(new SQLite3Provider_e_sqlite3());
        }

        public SqlCeConnection()
        {
            // SQL Server's CHARINDEX(find, search): the 1-based position, 0 when absent; SQL CE's default collation
            // compares without case. System.Data.SQLite.EF6 writes it for string.Contains and IndexOf.
            CreateFunction("CHARINDEX", (string find, string search) =>
                find == null || search == null ? (int?)null : search.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1, true);
        }

        /// <summary>
        /// Takes a SQL CE connection string ("Data Source=...;Persist Security Info=False;") and keeps the
        /// keywords that SQLite knows.
        /// </summary>
        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                var sqlCe = new DbConnectionStringBuilder { ConnectionString = value };
                var sqlite = new SqliteConnectionStringBuilder();
                foreach (string key in sqlCe.Keys)
                    if (sqlite.ContainsKey(key))
                        sqlite[key] = sqlCe[key];
                base.ConnectionString = sqlite.ToString();
            }
        }

        /// <summary>
        /// EF6 maps a connection back to its provider through this factory's invariant name.
        /// </summary>
        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;
    }
}
