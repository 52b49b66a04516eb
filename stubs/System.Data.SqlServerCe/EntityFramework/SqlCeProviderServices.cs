// Stand-in for SQL Server Compact 4.0's EF6 provider (EntityFramework.SqlServerCompact), handing the work to SQLite: SQL from System.Data.SQLite.EF6, commands run on Microsoft.Data.Sqlite.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SQLite.EF6;
using Microsoft.Data.Sqlite;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// EF6 provider services for System.Data.SqlServerCe.4.0 (entityFramework providers).
    /// </summary>
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public static SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        private static readonly DbProviderServices Sqlite =
            (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));

        // The store model's token is SQL CE's "4.0"; SQLite's manifest takes a date format as its token.
        private static readonly DbProviderManifest SqliteManifest = Sqlite.GetProviderManifest("ISO8601");

        private static readonly DbProviderManifest Manifest = new SqlCeProviderManifest(SqliteManifest);

        private SqlCeProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection) => "4.0";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => Manifest;

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
            => new CommandDefinition(Sqlite.CreateCommandDefinition(SqliteManifest, commandTree).CreateCommand());

        /// <summary>
        /// The SQL text and parameters that System.Data.SQLite generated, as a Microsoft.Data.Sqlite command.
        /// </summary>
        private sealed class CommandDefinition : DbCommandDefinition
        {
            private readonly DbCommand generated;

            public CommandDefinition(DbCommand generated) => this.generated = generated;

            public override DbCommand CreateCommand()
            {
                var command = new SqliteCommand(generated.CommandText) { CommandType = generated.CommandType };
                foreach (DbParameter parameter in generated.Parameters)
                    command.Parameters.Add(new SqliteParameter { ParameterName = parameter.ParameterName, DbType = parameter.DbType });
                return command;
            }
        }
    }
}
