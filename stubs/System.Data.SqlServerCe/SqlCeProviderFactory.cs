// Stand-in for SQL Server Compact 4.0: the ADO.NET provider factory of System.Data.SqlServerCe.4.0, handing the work to SQLite (Microsoft.Data.Sqlite).
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Registered under the invariant name System.Data.SqlServerCe.4.0 (system.data DbProviderFactories); its
    /// connections open the SQLite file named by the connection string's Data Source.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection();

        public override DbCommand CreateCommand() => new SqliteCommand();

        public override DbParameter CreateParameter() => new SqliteParameter();

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();
    }
}
