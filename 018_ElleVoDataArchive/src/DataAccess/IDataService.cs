/*
 * Declares the archive's data access contracts. IQueryableDataService reads observations,
 * roll-ups, data sources, sessions and stations, mostly in both blocking and Task-returning forms.
 * IDataService adds Add methods and SaveChanges on top of it. TimeStampLimits is a flag set saying
 * which ends of a time range are included.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.DataAccess
{
  [Flags] public enum TimeStampLimits
  {
    Neither = 0,
    IncludeStart = 1,
    IncludeEnd = 2,
    /// <summary>
    /// IncludeBoth is IncludeStart | IncludeEnd (1 | 2 = 3), so HasFlag(IncludeStart) holds for
    /// both IncludeStart and IncludeBoth.
    /// </summary>
    IncludeBoth = 3,

    // The names that the USBL calibration uses for the same limits.
    None = Neither,
    StartIsStart = IncludeStart,
    EndIsEnd = IncludeEnd,
    Both = IncludeBoth,
    /// <summary>
    /// Exclusive, ExcludeUtcStartTime and StartOnly all equal IncludeEnd (2), while Inclusive,
    /// IncludeUtcStartAndEndTime and StartEnd equal IncludeBoth (3). Because names share values,
    /// turning a value back into text may give any name in its group.
    /// </summary>
    Exclusive = IncludeEnd,
    Inclusive = IncludeBoth,
    ExcludeUtcStartTime = IncludeEnd,
    IncludeUtcStartAndEndTime = IncludeBoth,
    StartOnly = IncludeEnd,
    StartEnd = IncludeBoth
  }

  /// <summary>
  /// Extends the read contract with Add methods and the SaveChanges pair, which return int results,
  /// and is disposable like the read contract.
  /// </summary>
  public interface IDataService : IQueryableDataService, IDisposable
  {
    bool IsValid();
    Task<bool> IsValidAsync();

    DataSource AddDataSource(DataSource dataSource);

    int AddEntities<T>(IEnumerable<T> entities) where T : class;
    Task<int> AddEntitiesAsync<T>(IEnumerable<T> entities) where T : class;

    Session AddOrUpdateSession(Session session);
    Station AddStation(Station station);

    int SaveChanges();
    Task<int> SaveChangesAsync();
  }

  public interface IQueryableDataService : IDisposable
  {
    Task<List<T>> GetObservationsAsync<T>(ObservationFilterDefinition filter) where T : BaseObs;
    Task<List<BaseObs>> GetSessionObservationsAsync(Session session);
    Task<RollUpObservation<T>> GetRollupValueAsync<T>(ObservationFilterDefinition filter) where T : BaseObs;
    Task<List<Controls.DataSourceSelector.ObservationData>> GetObservationTimesAsync<T>(ObservationFilterDefinition filter) where T : BaseObs;

    DataArchiveContext Context { get; }

    DataSource FindDataSource(Guid dataSourceId);
    Task<DataSource> FindDataSourceAsync(Guid dataSourceId);

    IList<DataSource> FindDataSources(Guid dataSourceId);
    Task<IList<DataSource>> FindDataSourcesAsync(Guid dataSourceId);

    /// <summary>
    /// Overload that narrows the data source lookup to one session id.
    /// </summary>
    DataSource FindDataSource(Guid dataSourceId, int sessionId);
    Task<DataSource> FindDataSourceAsync(Guid dataSourceId, int sessionId);

    Station FindStation(string stationName);
    Task<Station> FindStationAsync(string stationName);

    IList<DataSource> GetDataSources(int sessionId, int observationTypeId);
    Task<IList<DataSource>> GetDataSourcesAsync(int sessionId);
    Task<IList<DataSource>> GetDataSourcesAsync(int sessionId, int observationTypeId);

    Task<IList<DataSource>> GetDataSourcesAsync(int sessionId, Guid dataSourceId);
    Task<IList<DataSource>> GetDataSourcesAsync();

    IList<DataSource> GetDataSources(int sessionId, Guid dataSourceId); //all obs types

    Session FindSession(int sessionId);
    Task<Session> FindSessionAsync(int sessionId);
    IList<Session> GetSessions();
    Task<IList<Session>> GetSessionsAsync();

    IList<Station> GetStations();
    Task<IList<Station>> GetStationsAsync();
  }
}
