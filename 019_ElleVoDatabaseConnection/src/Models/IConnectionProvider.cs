/*
 * Extends the connection info with methods that turn a database name into a file path or
 * connection strings, with or without the file location.
 */
using ElleVo.Common.Sql;

namespace ElleVo.DatabaseConnection.Models
{
    public interface IConnectionProvider : IHaveConnectionInfo
    {
        string GetLocalFileName(string databaseName);

        string GetConnectionString(string databaseName);

        string GetConnectionStringNoLocation(string databaseName);

        string GetEfCoreConnectionString(string databaseName, bool multipleActiveResultSets = false);
    }
}
