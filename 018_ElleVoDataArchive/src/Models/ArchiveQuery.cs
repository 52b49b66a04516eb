using ElleVo.Common;
using ElleVo.DataArchive.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataAccess;

namespace ElleVo.DataArchive.Models
{
    /// <summary>
    /// Queries observations of type T for one data-source Guid across the archive databases.
    /// </summary>
    class ArchiveQuery<T> where T : BaseObs
    {
        private readonly DatabaseManagerBase databaseManager;

        public ArchiveQuery(DatabaseManagerBase databaseManager)
        {
            if (databaseManager == null)
                throw new ArgumentNullException();
            this.databaseManager = databaseManager;
        }

        /// <summary>
        /// Query for the observations in database
        /// </summary>
        /// <param name="dataSourceGuid">Observation Data Source Unique Guid</param>
        /// <param name="start">Start Time (UTC)</param>
        /// <param name="end">End Time (UTC)</param>
        /// <param name="databaseId">Specific Database Id for direct query</param>
        /// <returns>Requested Observations</returns>
        public async Task<IList<T>> QueryObservationsAsync(Guid dataSourceGuid, DateTime start, DateTime end, TimeSpan? minimumInterval, int databaseId = -1)
        {
            var queryResults = new List<T>();

            //Get the filter definition
            var filter = new ObservationFilterDefinition()
            {
                FilterByTime = true,
                Ascending = true,
                TimeStampLimits = TimeStampLimits.IncludeStart,
                StartTime = start,
                EndTime = end,
            };
            if(minimumInterval.HasValue)
            {
                filter.FilterByMinimumInterval = true;
                filter.MinimumInterval = minimumInterval.Value;
            }

            if (databaseId > 0)
            {
                var dbName = databaseManager.FindDatabaseName(databaseId);
                if (dbName != null)
                {
                    var results = await QuerySession(dataSourceGuid, start, end, databaseManager.ConnectionProvider, dbName, filter);
                    queryResults.AddRange(results);
                }
            }
            else
            {
                //Find all the databases that may contain data
                var databaseNames = databaseManager.FindDatabaseNames(start, end);
                //Run through each of the databases
                foreach (var dbName in databaseNames)
                {
                    var results = await QuerySession(dataSourceGuid, start, end, databaseManager.ConnectionProvider, dbName, filter);
                    //Add to the results
                    queryResults.AddRange(results);
                }
            }
            // Results are grouped by database, then session, then source. Each group is ascending,
            // but the combined list is not re-sorted.
            return queryResults;
        }

        /// <summary>
        /// Query for the observations in database
        /// </summary>
        /// <param name="dataSourceGuid">Observation Data Source Unique Guid</param>
        /// <param name="session">Session to query data from</param>
        /// <param name="databaseId">Specific Database Id for direct query</param>
        /// <returns>Requested Observations</returns>
        public async Task<IList<T>> QueryObservationsAsync(Guid dataSourceGuid, Session session, int databaseId)
        {
            var queryResults = new List<T>();

            // With no time filter, every observation of the session is returned.
            var filter = new ObservationFilterDefinition()
            {
                FilterByTime = false,
                Ascending = true,
            };

            var dbName = databaseManager.FindDatabaseName(databaseId);
            if (dbName != null)
            {
                // Only the session's Id is used; its time bounds are not checked against the
                // database.
                var results = await QuerySession(dataSourceGuid, session, databaseManager.ConnectionProvider, dbName, filter);
                queryResults.AddRange(results);
            }
            return queryResults;
        }

        #region Private

        private static async Task<List<T>> QuerySession(Guid dataSourceGuid, DateTime start, DateTime end, ElleVo.DatabaseConnection.Models.IConnectionProvider connectionProvider, string databaseName, ObservationFilterDefinition filter)
        {

            var queryResults = new List<T>();
            //Get the databaseService
            var dataService = new DataService(connectionProvider, databaseName);
            //Find all the sessions in the database that overlap the time range
            var sessions = from s in dataService.GetSessions()
                           where s.UtcEndTime >= start && s.UtcStartTime <= end
                           select s;

            //Run through each of the sessions
            foreach (var session in sessions)
            {
                //Find all the data sources for the given session that have the given source guid
                var dataSources = dataService.GetDataSources(session.Id, dataSourceGuid);
                foreach (var dataSource in dataSources)
                {
                    //Only one source
                    filter.DataSourceId = dataSource.Id;

                    //Request the observations
                    var result = await dataService.GetObservationsAsync<T>(filter);
                    //Add them to the results
                    queryResults.AddRange(result);
                }
            }
            return queryResults;
        }

        private static async Task<List<T>> QuerySession(Guid dataSourceGuid, Session session, ElleVo.DatabaseConnection.Models.IConnectionProvider connectionProvider, string databaseName, ObservationFilterDefinition filter)
        {
            var queryResults = new List<T>();
            //Get the databaseService
            var dataService = new DataService(connectionProvider, databaseName);

            //Find all the data sources for the given session that have the given source guid
            var dataSources = dataService.GetDataSources(session.Id, dataSourceGuid);
            foreach (var dataSource in dataSources)
            {
                //Only one source
                filter.DataSourceId = dataSource.Id;

                //Request the observations
                var result = await dataService.GetObservationsAsync<T>(filter);
                //Add them to the results
                queryResults.AddRange(result);
            }
            return queryResults;
        }
        #endregion Private
    }
}
