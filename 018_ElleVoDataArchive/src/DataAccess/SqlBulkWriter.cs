/*
 * Turns a list of observations into a DataTable and streams it to the server with SqlBulkCopy. The
 * row type's properties are reflected over once for each closed type. ToDataTable and
 * WriteDataAsync both follow the static Columns list, so the table's column names and the
 * bulk-copy mappings always agree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.DataAccess
{
    /// <summary>
    /// Writes observation rows to their table with SqlBulkCopy: one column for each mapped scalar
    /// property of T (navigation properties, [NotMapped] ones and the identity Id are left out).
    /// </summary>
    public class SqlBulkWriter<T> where T : BaseObs
    {
        /// <summary>
        /// Built once per T by the static initializer. Its order fixes both the DataTable column
        /// order and the order of values in each row. IsScalar drops collections and other
        /// reference types such as navigation properties.
        /// </summary>
        private static readonly PropertyInfo[] Columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.Name != "Id" && IsScalar(p.PropertyType) &&
                        p.GetCustomAttribute<NotMappedAttribute>() == null)
            .ToArray();

        private readonly string tableName;

        public SqlBulkWriter(string tableName)
        {
            this.tableName = tableName;
        }

        /// <summary>
        /// A [Column] name takes precedence over the property name, so the DataTable column and its
        /// mapping carry the database column's name.
        /// </summary>
        private static string ColumnName(PropertyInfo property) => property.GetCustomAttribute<ColumnAttribute>()?.Name ?? property.Name;

        private static bool IsScalar(Type type)
        {
            // Unwraps Nullable<T>, so int? counts as scalar just like int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                   type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) ||
                   type == typeof(Guid) || type == typeof(byte[]);
        }

        /// <summary>The rows as a DataTable whose columns match the table's.</summary>
        public static DataTable ToDataTable(IEnumerable<T> observations)
        {
            var table = new DataTable();
            foreach (var column in Columns)
            {
                var type = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
                // Columns take the unwrapped type. An enum becomes a column of its underlying
                // integer type; for example, an int-backed enum gives an Int32 column.
                table.Columns.Add(ColumnName(column), type.IsEnum ? Enum.GetUnderlyingType(type) : type);
            }
            foreach (var observation in observations)
            {
                // Null property values are stored as DBNull.Value. An empty sequence yields a
                // table with columns but no rows.
                table.Rows.Add(Columns.Select(c => c.GetValue(observation) ?? DBNull.Value).ToArray());
            }
            return table;
        }

        public async Task WriteDataAsync(string connectionString, IList<T> observations)
        {
            using (var table = ToDataTable(observations))
            using (var bulkCopy = new SqlBulkCopy(connectionString, SqlBulkCopyOptions.CheckConstraints))
            {
                // The destination is always in the dbo schema.
                bulkCopy.DestinationTableName = "dbo." + tableName;
                foreach (DataColumn column in table.Columns)
                {
                    // Columns are mapped by name rather than by position, so the destination
                    // table's column order does not need to match Columns.
                    bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                }
                // With CheckConstraints the server checks table constraints during the copy; a
                // violation surfaces as an exception from this await.
                await bulkCopy.WriteToServerAsync(table);
            }
        }
    }
}
