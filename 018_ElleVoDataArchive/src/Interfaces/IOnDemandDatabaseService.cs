/*
 * Contract for on-demand recording. It lists and creates on-demand databases, by blocking or async
 * calls, and hands out data services for them. It starts and stops individual recording services
 * and announces each start and stop by event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ElleVo.Common.Events;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Interfaces
{
  public interface IOnDemandDatabaseService : IDatabaseService, IQueryableDatabaseService
  {
    OnDemandDatabaseManager DatabaseManager { get; }
    IEnumerable<OnDemandDatabase> OnDemandDatabases { get; }
    Task<List<OnDemandDatabase>> GetOnDemandDatabasesAsync();

    /// <summary>
    /// Starts a service over the given sources, minimum sample interval and database id, and
    /// returns the service that the two-argument StopServiceAsync later takes; throwOnError is
    /// false unless passed.
    /// </summary>
    Task<IOnDemandDataService> StartOnDemandServiceAsync(IEnumerable<NavViewCore.Observations.DataSource> dataSources, TimeSpan minSampleInterval, int databaseId, bool throwOnError = false);
    /// <summary>
    /// Overload beside the inherited StopServiceAsync(bool) that names which service to stop and
    /// yields a nullable time.
    /// </summary>
    Task<DateTime?> StopServiceAsync(bool shouldSave, IOnDemandDataService service);

    Task<OnDemandDatabase> CreateOnDemandDatabaseAsync(string name, string description, string databaseName);
    OnDemandDatabase CreateOnDemandDatabase(string name, string description, string databaseName);
    DataAccess.DataService GetOnDemandDataService(int databaseId);
    OnDemandDatabase GetOnDemandDatabase(int databaseId);

    /// <summary>
    ///   Get OnDemandDatabase asynchronously.
    /// </summary>
    Task<OnDemandDatabase> GetOnDemandDatabaseAsync(int databaseId);
    /// <summary>
    /// Lookup by database name, alongside the id-based overloads.
    /// </summary>
    OnDemandDatabase GetOnDemandDatabase(string databaseName);

    event EventHandler<EventArgs<IOnDemandDataService>> OnDemandServiceStarted;
    event EventHandler<EventArgs> OnDemandServiceStopped;
  }
}
