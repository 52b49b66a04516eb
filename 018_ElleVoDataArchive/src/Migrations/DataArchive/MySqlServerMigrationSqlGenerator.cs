using System.Data.Entity.Migrations.Model;
using System.Data.Entity.SqlServer;
using System.Text;

namespace ElleVo.DataArchive.Migrations.DataArchive
{
    /// <summary>
    /// The SQL Server generator, with SQL for <see cref="ChangeIdentityOperation"/>: SQL Server can't
    /// switch IDENTITY on a column in place, so the column is rebuilt as a new one (keys dropped and
    /// restored, dependent foreign key values kept pointing at the same rows).
    /// </summary>
    internal class MySqlServerMigrationSqlGenerator : SqlServerMigrationSqlGenerator
    {
        protected override void Generate(MigrationOperation migrationOperation)
        {
            if (migrationOperation is ChangeIdentityOperation operation)
            {
                Statement(ChangeIdentitySql(operation));
                return;
            }
            base.Generate(migrationOperation);
        }

        public static string ChangeIdentitySql(ChangeIdentityOperation operation)
        {
            var table = operation.PrincipalTable;
            var column = operation.PrincipalColumn;
            var temp = column + "_temp";
            var sql = new StringBuilder();
            sql.AppendLine("DECLARE @name sysname");

            // Foreign keys onto the column and its primary key go first, whatever their names.
            foreach (var dependent in operation.DependentColumns)
            {
                sql.AppendLine(DropConstraintSql(dependent.DependentTable,
                    $"SELECT fk.name FROM sys.foreign_keys fk JOIN sys.foreign_key_columns fkc ON fkc.constraint_object_id = fk.object_id " +
                    $"JOIN sys.columns c ON c.object_id = fkc.parent_object_id AND c.column_id = fkc.parent_column_id " +
                    $"WHERE fk.parent_object_id = OBJECT_ID(N'{dependent.DependentTable}') AND fk.referenced_object_id = OBJECT_ID(N'{table}') AND c.name = N'{dependent.ForeignKeyColumn}'"));
            }
            sql.AppendLine(DropConstraintSql(table,
                $"SELECT name FROM sys.key_constraints WHERE type = 'PK' AND parent_object_id = OBJECT_ID(N'{table}')"));

            if (operation.Change == IdentityChange.SwitchIdentityOff)
            {
                // Values are copied as they are.
                sql.AppendLine($"ALTER TABLE {table} ADD [{temp}] INT NULL");
                sql.AppendLine($"EXEC(N'UPDATE {table} SET [{temp}] = [{column}]')");
            }
            else
            {
                // The new IDENTITY column numbers the rows anew; dependent rows follow their row's new number.
                sql.AppendLine($"ALTER TABLE {table} ADD [{temp}] INT IDENTITY(1,1) NOT NULL");
                foreach (var dependent in operation.DependentColumns)
                {
                    sql.AppendLine($"EXEC(N'UPDATE d SET d.[{dependent.ForeignKeyColumn}] = p.[{temp}] FROM {dependent.DependentTable} d JOIN {table} p ON d.[{dependent.ForeignKeyColumn}] = p.[{column}]')");
                }
            }
            sql.AppendLine($"ALTER TABLE {table} DROP COLUMN [{column}]");
            sql.AppendLine($"EXEC sp_rename N'{table}.{temp}', N'{column}', N'COLUMN'");
            if (operation.Change == IdentityChange.SwitchIdentityOff)
                sql.AppendLine($"ALTER TABLE {table} ALTER COLUMN [{column}] INT NOT NULL");

            // The keys come back under the names Entity Framework gives them.
            sql.AppendLine($"ALTER TABLE {table} ADD CONSTRAINT [PK_{table}] PRIMARY KEY ([{column}])");
            foreach (var dependent in operation.DependentColumns)
            {
                sql.AppendLine($"ALTER TABLE {dependent.DependentTable} ADD CONSTRAINT [FK_{dependent.DependentTable}_{table}_{dependent.ForeignKeyColumn}] " +
                               $"FOREIGN KEY ([{dependent.ForeignKeyColumn}]) REFERENCES {table} ([{column}])");
            }
            return sql.ToString();
        }

        private static string DropConstraintSql(string table, string nameQuery)
        {
            return $"SET @name = ({nameQuery}); IF @name IS NOT NULL EXEC(N'ALTER TABLE {table} DROP CONSTRAINT [' + @name + N']')";
        }
    }
}
