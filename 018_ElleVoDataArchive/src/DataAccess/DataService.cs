/*
 * Wraps one Entity Framework DataArchiveContext to read stations, sessions, data sources,
 * observation types and typed observation rows, and to add or save entities. Every member works on
 * that same context, so change tracking and pending changes carry across calls. The observation
 * readers build an IQueryable in stages from an ObservationFilterDefinition: choose data sources,
 * narrow by time, optionally thin by interval, then order. The database is queried once, at the
 * end. Whether Dispose releases the context depends on the constructor used: a context passed in
 * stays with the caller, while one built from a connection provider is disposed here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataModels;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.DataArchive.DataAccess
{
    /// <summary>
    /// Handles all the database connections for the survey data.
    /// </summary>
    public class DataService : IDataService, IQueryableDataService, IDisposable
    {
        /// <summary>
        /// Shared by every query and write in this class, so entities loaded with tracking by one
        /// call are saved by any later SaveChanges call.
        /// </summary>
        private DataArchiveContext context;
        /// <summary>
        /// True only when this instance created the context itself; Dispose checks it so a caller's
        /// context is never closed here.
        /// </summary>
        private bool disposeContext = false;

        /// <summary>
        /// Uses a context the caller already owns, so Dispose leaves it open. A null context throws
        /// ArgumentNullException without a parameter name.
        /// </summary>
        public DataService(DataArchiveContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException();
            }

            this.context = context;
            disposeContext = false;
        }

        /// <summary>
        /// Creates and owns a new context for the named database, so Dispose will release it.
        /// </summary>
        public DataService(IConnectionProvider connectionProvider, string databaseName)
        {

            context = DataArchiveContext.Create(connectionProvider, databaseName);
            // Sets a 180-second command timeout on every command run through this owned context; a
            // context passed to the other constructor keeps its own setting.
            context.Database.CommandTimeout = 180;
            disposeContext = true;
        }
        /// <summary>
        /// Probes the connection and schema by running one cheap query on Stations. The Any result
        /// is discarded, because only whether the query throws matters. Any exception, such as an
        /// unreachable server or a missing table, is swallowed and reported as false.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                var any = context.Stations.Any();
                return true;

            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Async form of IsValid; an exception from the awaited query is caught the same way and
        /// gives false.
        /// </summary>
        public async Task<bool> IsValidAsync()
        {
            try
            {
                await context.Stations.AnyAsync();
                return true;
       
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Exposes the shared context so callers can compose their own queries; they share its
        /// tracking state and its lifetime.
        /// </summary>
        public DataArchiveContext Context => context;

        /// <summary>
        /// Returns the first station whose Name equals stationName, or null when none matches.
        /// </summary>
        public async Task<Station> FindStationAsync(string stationName)
        {
            return await context.Stations.FirstOrDefaultAsync(s => s.Name == stationName);
        }

        public Station FindStation(string stationName)
        {
            return context.Stations.FirstOrDefault(s => s.Name == stationName);
        }

        public async Task<IList<Station>> GetStationsAsync()
        {
            return await context.Stations.ToListAsync();
        }

        public IList<Station> GetStations()
        {
            return context.Stations.ToList();
        }
        public async Task<IList<Session>> GetSessionsAsync()
        {
            return await context.Sessions.ToListAsync();
        }

        /// <summary>
        /// Uses First, so an unknown sessionId throws InvalidOperationException; FindSession
        /// returns null instead.
        /// </summary>
        public Session GetSession(int sessionId)
        {
            return context.Sessions.First(i => i.Id == sessionId);
        }
        public IList<Session> GetSessions()
        {
            return context.Sessions.ToList(); ;
        }

        public Session FindSession(int sessionId)
        {
            return context.Sessions.FirstOrDefault(i => i.Id == sessionId);
        }

        /// <summary>
        /// Uses SingleOrDefault, unlike the sync FindSession, so it throws if more than one row has
        /// this Id and returns null for none.
        /// </summary>
        public async Task<Session> FindSessionAsync(int sessionId)
        {
            return await context.Sessions.SingleOrDefaultAsync(i => i.Id == sessionId);
        }

        /// <summary>
        /// The same DataSourceId Guid can sit on several rows, as FindDataSources shows, and no
        /// ordering is applied, so the row returned among several matches is whichever the database
        /// gives first.
        /// </summary>
        public async Task<DataSource> FindDataSourceAsync(Guid dataSourceId)
        {
            return await context.DataSources.FirstOrDefaultAsync(d => d.DataSourceId == dataSourceId);
        }

        public DataSource FindDataSource(Guid dataSourceId)
        {
            return context.DataSources.FirstOrDefault(d => d.DataSourceId == dataSourceId);
        }

        /// <summary>
        /// Adding the session id narrows the Guid to the row for one session; this returns null
        /// when that session has no such data source.
        /// </summary>
        public async Task<DataSource> FindDataSourceAsync(Guid dataSourceId, int sessionId)
        {
            return await context.DataSources.FirstOrDefaultAsync(d => d.DataSourceId == dataSourceId && d.SessionId == sessionId);
        }

        public IList<DataSource> FindDataSources(Guid dataSourceId)
        {
            return context.DataSources.Where(ds => ds.DataSourceId == dataSourceId).ToList();
        }

        public async Task<IList<DataSource>> FindDataSourcesAsync(Guid dataSourceId)
        {
            return await context.DataSources.Where(ds => ds.DataSourceId == dataSourceId).ToListAsync();
        }

        public DataSource FindDataSource(Guid dataSourceId, int sessionId)
        {
            return context.DataSources.FirstOrDefault(d => d.DataSourceId == dataSourceId && d.SessionId == sessionId);
        }

        /// <summary>
        /// Filters through the Session navigation property rather than the SessionId column; EF
        /// turns this into SQL, so both filters run in the database.
        /// </summary>
        public async Task<IList<DataSource>> GetDataSourcesAsync(int sessionId, int observationTypeId)
        {
            return await context.DataSources.Where(ds => ds.Session.Id == sessionId && ds.ObservationTypeId == observationTypeId).ToListAsync();
        }
        /// <summary>
        /// The identity Select has no effect on the result; this returns every data source row.
        /// </summary>
        public async Task<IList<DataSource>> GetDataSourcesAsync()
        {
            return await context.DataSources.Select(ds => ds).ToListAsync();
        }

        public IList<DataSource> GetDataSources(int sessionId, int observationTypeId)
        {
            return context.DataSources.Where(ds => ds.Session.Id == sessionId && ds.ObservationTypeId == observationTypeId).ToList();
        }


        public async Task<IList<DataSource>> GetDataSourcesAsync(int sessionId, Guid dataSourceId)
        {
            return await context.DataSources.Where(ds => ds.Session.Id == sessionId && ds.DataSourceId == dataSourceId).ToListAsync();
        }

        public IList<DataSource> GetDataSources(int sessionId, Guid dataSourceId)
        {
            return context.DataSources.Where(ds => ds.Session.Id == sessionId && ds.DataSourceId == dataSourceId).ToList();
        }

        public async Task<IList<DataSource>> GetDataSourcesAsync(int sessionId)
        {
            return await context.DataSources.Where(ds => ds.Session.Id == sessionId).ToListAsync();
        }

        /// <summary>
        /// Only this overload eagerly loads Parent with Include and filters on the SessionId
        /// column; GetDataSourcesAsync(int) loads no Parent.
        /// </summary>
        public IList<DataSource> GetDataSources(int sessionId)
        {
            return context.DataSources.Include("Parent").Where(ds => ds.SessionId == sessionId).ToList();
        }
        /// <summary>
        /// Returns the first observation type with this exact Name, or null when none matches.
        /// </summary>
        public async Task<ObservationType> FindObservationTypeAsync(string observationType)
        {
            return await context.ObservationTypes.Where(ot => ot.Name == observationType).FirstOrDefaultAsync();
        }

        public ObservationType FindObservationType(string observationType)
        {
            return context.ObservationTypes.Where(ot => ot.Name == observationType).FirstOrDefault();
        }
        /// <summary>
        /// Builds one query over the entity set for T from the filter. Data sources are chosen in a
        /// fixed order: a single DataSourceId wins, then a non-empty DataSourceIds list, and
        /// otherwise all rows whose Guid equals DataSourceGuid. Time limits, interval thinning and
        /// ordering are then added in that order, and nothing runs until the final ToListAsync.
        /// </summary>
        public async Task<List<T>> GetObservationsAsync<T>(ObservationFilterDefinition filter) where T : BaseObs
        {
            // With AsTracking the returned rows are tracked by the shared context, so edits to
            // them are written by a later SaveChanges call; otherwise they are loaded with no
            // tracking.
            IQueryable<T> observations = filter.AsTracking ? context.Set<T>() : context.Set<T>().AsNoTracking();
            if (filter.DataSourceId != null)
            {
                observations = observations.Where(o => o.DataSourceId == filter.DataSourceId.Value);
            }
            else if (filter.DataSourceIds != null && filter.DataSourceIds.Any())
            {
                // The id list is sent to SQL as an IN list, so every id in it becomes part of the
                // query text.
                observations = observations.Where(o => filter.DataSourceIds.Contains(o.DataSourceId));
            }
            else
            {
                // Kept as an IQueryable and not materialized, so it is folded into the observation
                // query as a correlated subquery and does not run as a separate round trip.
                var dataSources = context.DataSources.Where(ds => ds.DataSourceId == filter.DataSourceGuid);
                observations = observations.Where(o => dataSources.Any(ds => ds.Id == o.DataSourceId));
            }
            if (filter.FilterByTime)
            {
                // A bound within 100 years of DateTime.MinValue or DateTime.MaxValue counts as
                // open-ended, and that side is left unfiltered. For example, StartTime =
                // DateTime.MinValue makes filterBeforeTime false, so rows are limited only by
                // EndTime.
                var year = 100;
                var filterBeforeTime = filter.StartTime > DateTime.MinValue.AddYears(year);
                var filterAfterTime = filter.EndTime < DateTime.MaxValue.AddYears(-year);
                // Each mode sets which ends are inclusive. With a 10:00 to 11:00 window,
                // IncludeStart keeps a row at 10:00:00 and drops one at 11:00:00, and Neither
                // drops both. Any other value leaves the time unfiltered.
                switch (filter.TimeStampLimits)
                {
                    case TimeStampLimits.IncludeBoth:
                        if (filterBeforeTime)
                            observations = observations.Where(i => i.UtcTime >= filter.StartTime);
                        if (filterAfterTime)
                            observations = observations.Where(i => i.UtcTime <= filter.EndTime);
                        break;
                    case TimeStampLimits.IncludeStart:
                        if (filterBeforeTime)
                            observations = observations.Where(i => i.UtcTime >= filter.StartTime);
                        if (filterAfterTime)
                            observations = observations.Where(i => i.UtcTime < filter.EndTime);
                        break;
                    case TimeStampLimits.IncludeEnd:
                        if (filterBeforeTime)
                            observations = observations.Where(i => i.UtcTime > filter.StartTime);
                        if (filterAfterTime)
                            observations = observations.Where(i => i.UtcTime <= filter.EndTime);
                        break;
                    case TimeStampLimits.Neither:
                        if (filterBeforeTime)
                            observations = observations.Where(i => i.UtcTime > filter.StartTime);
                        if (filterAfterTime)
                            observations = observations.Where(i => i.UtcTime < filter.EndTime);
                        break;
                    default:
                        break;
                }
            }
            // Requiring at least one whole second also keeps the bucket divisor from being zero
            // inside the SQL division.
            if (filter.FilterByMinimumInterval && (int)filter.MinimumInterval.TotalSeconds > 0)
            {
                // Thins the data by bucketing on whole seconds from the observation to StartTime
                // and keeping one row per bucket. For example, with a 10 s interval, offsets of 3
                // s and 9 s both fall in bucket 0, so only one survives. The bucket key uses
                // DiffSeconds(UtcTime, StartTime), so observations after StartTime get negative
                // offsets. The interval is cut to whole seconds, so a MinimumInterval under one
                // second is finer than the buckets and no thinning is done. This step runs after
                // the time filter so that only rows inside the window are grouped.
                observations = observations.GroupBy(o => (int)(DbFunctions.DiffSeconds(o.UtcTime, filter.StartTime) / (int)filter.MinimumInterval.TotalSeconds))
                    .Select(grp => grp.FirstOrDefault());

            }
            // Ordering is applied last, so it sorts the rows that survive thinning. With Ascending
            // null, no ORDER BY is added and the database decides the row order.
            if (filter.Ascending.HasValue)
            {
                if (filter.Ascending.Value)
                {
                    observations = observations.OrderBy(i => i.UtcTime);
                }
                else
                {
                    observations = observations.OrderByDescending(i => i.UtcTime);
                }
            }

            // Runs the composed query in one round trip.
            return await observations.ToListAsync();
        }

        /// <summary>
        /// Loads the session's data sources, then reads each one's rows from the typed set that
        /// matches its observation type. The results are concatenated in data-source order. These
        /// rows are tracked, because the helper does not use AsNoTracking.
        /// </summary>
        public async Task<List<BaseObs>> GetSessionObservationsAsync(Session session)
        {
            var dataSources =
                await context.DataSources.Where(s => s.SessionId == session.Id).ToListAsync();
            var results = new List<BaseObs>();
            foreach (var dataSource in dataSources)
            {
                // Each query is awaited before the next one starts, so only one operation runs on
                // the shared context at a time, which an EF6 context requires.
                results.AddRange(await GetObservationsAsync(context, dataSource));
            }

            return results;
        }

        /// <summary>
        /// Casts ObservationTypeId to DbObservationType and queries the matching typed set for rows
        /// of this data source. An id with no case throws ArgumentOutOfRangeException, which ends
        /// GetSessionObservationsAsync without partial results.
        /// </summary>
        private static async Task<IEnumerable<BaseObs>> GetObservationsAsync(DataArchiveContext context, DataSource ds)
        {
            switch ((DbObservationType)ds.ObservationTypeId)
            {
                case DbObservationType.Geographic2DObs:
                    return await context.Geographic2DObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.ElevationObs:
                    return await context.ElevationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.HeadingObs:
                    return await context.HeadingObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.PitchRollObs:
                    return await context.PitchRollObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.VelocityHorizontalObs:
                    return await context.VelocityHorizontalObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.VelocityVerticalObs:
                    return await context.VelocityVerticalObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.SurgeSwayObs:
                    return await context.SurgeSwayObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.HeaveObs:
                    return await context.HeaveObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.ForceObs:
                    return await context.ForceObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.OnePpsObs:
                    return await context.OnePpsObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.DistanceObs:
                    return await context.DistanceObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.AngleObs:
                    return await context.AngleObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.PressureObs:
                    return await context.PressureObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.YawObs:
                    return await context.YawObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.TemperatureObs:
                    return await context.TemperatureObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.IntegerObs:
                    return await context.IntegerObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.DoubleObs:
                    return await context.DoubleObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.UsblObs:
                    return await context.UsblObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.TotalStationObs:
                    return await context.TotalStationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.SpeedObs:
                    return await context.SpeedObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.ConductivityObs:
                    return await context.ConductivityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.RelativePositionObs:
                    return await context.RelativePositionObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.TorqueObs:
                    return await context.TorqueObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.BooleanObs:
                    return await context.BooleanObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.LinearVelocityObs:
                    return await context.LinearVelocityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.LinearAccelerationObs:
                    return await context.LinearAccelerationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.AngularVelocityObs:
                    return await context.AngularVelocityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.AngularAccelerationObs:
                    return await context.AngularAccelerationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.LeverArmObs:
                    return await context.LeverArmObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.DensityObs:
                    return await context.DensityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.StringObs:
                    return await context.StringObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.TimeSpanObs:
                    return await context.TimeSpanObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.DistanceAngleObs:
                    return await context.DistanceAngleObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                case DbObservationType.EventObs:
                    return await context.EventObs.Where(s => s.DataSourceId == ds.Id).ToListAsync();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Chooses data sources in the same order as GetObservationsAsync, then hands the query to
        /// QueryExtensions&lt;T&gt;.GetRollUpAsync with filter.OutputType. No interval thinning or
        /// ordering is applied here.
        /// </summary>
        public async Task<RollUpObservation<T>> GetRollupValueAsync<T>(ObservationFilterDefinition filter) where T : BaseObs
        {
            IQueryable<T> observations = filter.AsTracking ? context.Set<T>() : context.Set<T>().AsNoTracking();
            if (filter.DataSourceId != null)
            {
                observations = observations.Where(o => o.DataSourceId == filter.DataSourceId.Value);
            }
            else if (filter.DataSourceIds != null && filter.DataSourceIds.Any())
            {
                observations = observations.Where(o => filter.DataSourceIds.Contains(o.DataSourceId));
            }
            else
            {
                var dataSources = context.DataSources.Where(ds => ds.DataSourceId == filter.DataSourceGuid);
                observations = observations.Where(o => dataSources.Any(ds => ds.Id == o.DataSourceId));
            }
            if (filter.FilterByTime)
            {
                // Unlike GetObservationsAsync, both bounds are always applied, so values near
                // DateTime.MinValue or DateTime.MaxValue are compared literally and not treated as
                // open ends.
                switch (filter.TimeStampLimits)
                {
                    case TimeStampLimits.IncludeBoth:
                        observations = observations.Where(i => i.UtcTime >= filter.StartTime && i.UtcTime <= filter.EndTime);
                        break;
                    case TimeStampLimits.IncludeStart:
                        observations = observations.Where(i => i.UtcTime >= filter.StartTime && i.UtcTime < filter.EndTime);
                        break;
                    case TimeStampLimits.IncludeEnd:
                        observations = observations.Where(i => i.UtcTime > filter.StartTime && i.UtcTime <= filter.EndTime);
                        break;
                    case TimeStampLimits.Neither:
                        observations = observations.Where(i => i.UtcTime > filter.StartTime && i.UtcTime < filter.EndTime);
                        break;
                    default:
                        break;
                }
            }

            // When a roll-up is returned, its observation is stamped with the window's StartTime,
            // replacing whatever time GetRollUpAsync gave it. A null result is returned unchanged.
            var result = await QueryExtensions<T>.GetRollUpAsync(observations, filter.OutputType);
            if (result != null)
            {
                result.Obs.UtcTime = filter.StartTime;
            }
            return result;
        }

        /// <summary>
        /// Reads rows for filter.DataSourceId only and ignores DataSourceIds, DataSourceGuid and
        /// AsTracking, always loading without tracking. It then wraps each row in ObservationData.
        /// </summary>
        public async Task<List<ObservationData>> GetObservationTimesAsync<T>(ObservationFilterDefinition filter) where T: BaseObs
        {
            var observations = context.Set<T>().AsNoTracking().Where(o => o.DataSourceId == filter.DataSourceId);
            if (filter.FilterByTime)
            {
                // Same four inclusive or exclusive modes as GetRollupValueAsync, with both bounds
                // always applied.
                switch (filter.TimeStampLimits)
                {
                    case TimeStampLimits.IncludeBoth:
                        observations = observations.Where(i => i.UtcTime >= filter.StartTime && i.UtcTime <= filter.EndTime);
                        break;
                    case TimeStampLimits.IncludeStart:
                        observations = observations.Where(i => i.UtcTime >= filter.StartTime && i.UtcTime < filter.EndTime);
                        break;
                    case TimeStampLimits.IncludeEnd:
                        observations = observations.Where(i => i.UtcTime > filter.StartTime && i.UtcTime <= filter.EndTime);
                        break;
                    case TimeStampLimits.Neither:
                        observations = observations.Where(i => i.UtcTime > filter.StartTime && i.UtcTime < filter.EndTime);
                        break;
                    default:
                        break;
                }
            }
            // Thins by the same whole-second buckets measured from StartTime as
            // GetObservationsAsync, whenever FilterByMinimumInterval is set.
            if (filter.FilterByMinimumInterval)
            {
                observations = observations.GroupBy(o => (int)(DbFunctions.DiffSeconds(o.UtcTime, filter.StartTime) / (int)filter.MinimumInterval.TotalSeconds))
                    .Select(grp => grp.FirstOrDefault());

            }
            if (filter.Ascending.HasValue)
            {
                if (filter.Ascending.Value)
                {
                    observations = observations.OrderBy(i => i.UtcTime);
                }
                else
                {
                    observations = observations.OrderByDescending(i => i.UtcTime);
                }
            }

            // Rows are loaded first and wrapped in ObservationData in memory, so the returned list
            // keeps the query's order.
            var obs = await observations.ToListAsync();
            return obs.Select(observation => new ObservationData(observation)).ToList();
        }

        /// <summary>
        /// An entity this context does not track, seen as Detached, is added as new, so a detached
        /// object with an existing key is inserted, not updated. A tracked entity is saved in its
        /// current state. SaveChanges writes every pending change on the shared context, not just
        /// this entity, and the same instance comes back.
        /// </summary>
        public T InsertOrUpdate<T>(T entity) where T : class
        {
            if (context.Entry(entity).State == EntityState.Detached)
            {
                context.Set<T>().Add(entity);
            }
            context.SaveChanges();
            return entity;
        }

        public async Task<T> InsertOrUpdateAsync<T>(T entity) where T : class
        {
            if (context.Entry(entity).State == EntityState.Detached)
            {
                context.Set<T>().Add(entity);
            }
            await context.SaveChangesAsync();
            return entity;
        }
        // Insert
        public Station AddStation(Station station)
        {
            // Goes through InsertOrUpdate, so a station already tracked by this context is saved
            // as an update, not inserted again.
            return InsertOrUpdate(station);
        }

        public async Task<Station> AddStationAsync(Station station)
        {
            return await InsertOrUpdateAsync(station);
        }

        // Insert Or Update
        public Session AddOrUpdateSession(Session session)
        {
            // A session loaded through this context and then edited is saved as an update; a new,
            // untracked one is inserted.
            return InsertOrUpdate(session);
        }

        public async Task<Session> AddOrUpdateSessionAsync(Session session)
        {
            return await InsertOrUpdateAsync(session);
        }

        // Insert
        public DataSource AddDataSource(DataSource dataSource)
        {
            // Like AddStation, a data source already tracked by this context is saved in place and
            // not added again.
            return InsertOrUpdate(dataSource);
        }

        /// <summary>
        /// AddRange marks every entity Added before one save. The count returned covers all entries
        /// written, including any other changes pending on the shared context. An empty sequence
        /// still saves those pending changes.
        /// </summary>
        public async Task<int> AddEntitiesAsync<T>(IEnumerable<T> entities) where T : class
        {
            context.Set<T>().AddRange(entities);
            return await context.SaveChangesAsync();
        }

        /// <summary>
        /// Sync form of AddEntitiesAsync, with the same count and pending-change behaviour.
        /// </summary>
        public int AddEntities<T>(IEnumerable<T> entities) where T : class
        {
            context.Set<T>().AddRange(entities);
            return context.SaveChanges();
        }

        /// <summary>
        /// Writes every pending change on the shared context, including edits to rows loaded with
        /// AsTracking or through Context.
        /// </summary>
        public int SaveChanges()
        {
            return context.SaveChanges();
        }
        public Task<int> SaveChangesAsync()
        {
            return context.SaveChangesAsync();
        }

        /// <summary>
        /// Disposes only a context this instance created; a context passed to the first constructor
        /// stays open for its owner.
        /// </summary>
        public void Dispose()
        {
            if (disposeContext)
                context.Dispose();
        }
    }

}
