/*
 * Common contract for a database-backed service: a name, a connection provider set asynchronously,
 * an active flag, an async stop that may save, and a data-written event.
 */
using System;
using System.Threading.Tasks;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.DataArchive.Interfaces
{
  public interface IDatabaseService : IQueryableDatabaseService
  {
    string ServiceName { get; }
    IConnectionProvider ConnectionProvider { get; }
    bool IsActive { get; }
    Task SetConnectionProviderAsync(IConnectionProvider connectionProvider);
    Task StopServiceAsync(bool shouldSave);
    event EventHandler DataWrittenToDatabase;
  }
}
