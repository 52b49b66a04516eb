/*
 * Describes a database connection that tests its readiness asynchronously, reports changes through
 * ReadyChanged, and exposes its SQL Server properties and a provider of per-database connection
 * strings.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Sql;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.DatabaseConnection.Interfaces
{
    public interface IDatabaseConnection : IConfigChanged
    {
        Task InitializeAsync();

        bool IsEnabled { get; }

        SqlServerConnectionProperties ConnectionProperties { get; }

        IConnectionProvider ProjectConnectionProvider { get; }

        bool IsConnectionReady { get; }

        event EventHandler<bool> ReadyChanged;
    }
}
