/*
 * Tests data archive queries by running them against an in-memory archive instead of a database. A
 * DataQuery with one heading column reads rows through Archive, and its result is checked cell by
 * cell against text formatted with the column's own format, so no number format is written into
 * the test. A separate test formats a pitch and roll observation through a copied formatter
 * config. The last test removes and restores a query in the list view model built over
 * SavedQueries. Archive serves both as the database service and as its only data service, and
 * every member a query must not reach throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Events;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.Query.ViewModels;
using ElleVo.NavViewCore.Observations;
using Xunit;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;
using Station = ElleVo.DataArchive.DataModels.Station;

namespace ElleVo.DataArchive.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// Every row and query time is an offset from this UTC instant.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 7, 3, 6, 0, 0, DateTimeKind.Utc);

        // An archive of one database holding the given heading rows.
        private class Archive : IQueryableDatabaseService, IQueryableDataService
        {
            /// <summary>
            /// The rows are copied into a list that each observation request filters.
            /// </summary>
            private readonly List<HeadingObs> rows;
            public Archive(params HeadingObs[] rows) { this.rows = rows.ToList(); }
            /// <summary>
            /// Any database id or time range yields this same instance, so every query reads the
            /// same rows.
            /// </summary>
            public IQueryableDataService CreateDataService(int databaseId) => this;
            public IEnumerable<IQueryableDataService> CreateDataServices(DateTime startUtcTime, DateTime endUtcTime) => new[] { this };
            /// <summary>
            /// Both ends of the filter are inclusive, so a record exactly at the start or end time
            /// is returned. Cast&lt;T&gt; throws if a query asks for a type that HeadingObs does
            /// not convert to.
            /// </summary>
            public Task<List<T>> GetObservationsAsync<T>(ObservationFilterDefinition filter) where T : BaseObs =>
                Task.FromResult(rows.Where(r => r.UtcTime >= filter.StartTime && r.UtcTime <= filter.EndTime).Cast<T>().ToList());
            public void Dispose() { }
            /// <summary>
            /// The members from here on throw, so a query path that reaches them fails the test.
            /// </summary>
            public Task<List<BaseObs>> GetSessionObservationsAsync(Session session) => throw new NotSupportedException();
            public Task<RollUpObservation<T>> GetRollupValueAsync<T>(ObservationFilterDefinition filter) where T : BaseObs => throw new NotSupportedException();
            public Task<List<ObservationData>> GetObservationTimesAsync<T>(ObservationFilterDefinition filter) where T : BaseObs => throw new NotSupportedException();
            public DataArchiveContext Context => throw new NotSupportedException();
            public DataSource FindDataSource(Guid dataSourceId) => throw new NotSupportedException();
            public Task<DataSource> FindDataSourceAsync(Guid dataSourceId) => throw new NotSupportedException();
            public IList<DataSource> FindDataSources(Guid dataSourceId) => throw new NotSupportedException();
            public Task<IList<DataSource>> FindDataSourcesAsync(Guid dataSourceId) => throw new NotSupportedException();
            public DataSource FindDataSource(Guid dataSourceId, int sessionId) => throw new NotSupportedException();
            public Task<DataSource> FindDataSourceAsync(Guid dataSourceId, int sessionId) => throw new NotSupportedException();
            public Station FindStation(string stationName) => throw new NotSupportedException();
            public Task<Station> FindStationAsync(string stationName) => throw new NotSupportedException();
            public IList<DataSource> GetDataSources(int sessionId, int observationTypeId) => throw new NotSupportedException();
            public Task<IList<DataSource>> GetDataSourcesAsync(int sessionId) => throw new NotSupportedException();
            public Task<IList<DataSource>> GetDataSourcesAsync(int sessionId, int observationTypeId) => throw new NotSupportedException();
            public Task<IList<DataSource>> GetDataSourcesAsync(int sessionId, Guid dataSourceId) => throw new NotSupportedException();
            public Task<IList<DataSource>> GetDataSourcesAsync() => throw new NotSupportedException();
            public IList<DataSource> GetDataSources(int sessionId, Guid dataSourceId) => throw new NotSupportedException();
            public Session FindSession(int sessionId) => throw new NotSupportedException();
            public Task<Session> FindSessionAsync(int sessionId) => throw new NotSupportedException();
            public IList<Session> GetSessions() => throw new NotSupportedException();
            public Task<IList<Session>> GetSessionsAsync() => throw new NotSupportedException();
            public IList<Station> GetStations() => throw new NotSupportedException();
            public Task<IList<Station>> GetStationsAsync() => throw new NotSupportedException();
        }

        // The saved queries: one query.
        private class SavedQueries : IDataQueryService
        {
            /// <summary>
            /// One default query gives the list view model an item to select and remove.
            /// </summary>
            public IList<DataQuery> DataQueries { get; } = new List<DataQuery> { new DataQuery() };
            public IList<int> SelectedDatabases { get; } = new List<int>();
            /// <summary>
            /// The empty add and remove accessors drop every subscription, so no change is ever
            /// reported through these events.
            /// </summary>
            public event EventHandler<EventArgs<DataQuery>> DataQueryAdded { add { } remove { } }
            public event EventHandler<EventArgs<DataQuery>> DataQueryRemoved { add { } remove { } }
            /// <summary>
            /// Add and Remove change the same list that DataQueries returns.
            /// </summary>
            public void Add(DataQuery query) => DataQueries.Add(query);
            public void Remove(DataQuery query) => DataQueries.Remove(query);
            public void ClearDatabases() { }
            public void AddDatabase(int dbId) { }
            public void Load() { }
        }

        /// <summary>
        /// Each call builds a heading column for a data source with a fresh id; Archive ignores the
        /// id and returns all its rows.
        /// </summary>
        private static Formatter HeadingColumn() =>
            FormatterFactory.Create(QueryDataSourceProviderFactory.Create(typeof(HeadingObservation), Guid.NewGuid(), "Gyro", "Vessel|Gyro"));

        // A fixed-interval query of one heading source recorded at 0 s and 2 s: a row a second,
        // the one between the records interpolated.
        [Fact]
        public async Task FixedIntervalQueryInterpolatesRowsBetweenRecords()
        {
            // A 1 s interval from 0 s to 2 s gives rows at 0, 1 and 2 s.
            var query = new DataQuery { Method = QueryMethod.FixedInterval, OutputInterval = TimeSpan.FromSeconds(1) };
            var column = HeadingColumn();
            query.AddColumn(column);
            var archive = new Archive(new HeadingObs(Start, 10, null), new HeadingObs(Start.AddSeconds(2), 20, null));

            var result = await query.RunQueryAsync(archive, Start, Start.AddSeconds(2), new Progress<string>(), CancellationToken.None);

            var format = column.Format;
            // Cell 1 of each row holds the heading. The middle value is expected to be 10 + (20 −
            // 10) · 1/2 = 15 degrees.
            Assert.Equal(new[] { 10.0, 15.0, 20.0 }.Select(d => Angle.FromDegrees(d).ToString(format)), result.QueryResult.Select(r => r[1]));
        }

        // A row after the last record has no heading to give.
        [Fact]
        public async Task RowPastTheRecordsHasNoValue()
        {
            var query = new DataQuery { Method = QueryMethod.FixedInterval, OutputInterval = TimeSpan.FromSeconds(1) };
            query.AddColumn(HeadingColumn());

            // One record at 0 s and a query from 0 s to 1 s: the row at 1 s lies after the last
            // record.
            var result = await query.RunQueryAsync(new Archive(new HeadingObs(Start, 10, null)), Start, Start.AddSeconds(1), new Progress<string>(), CancellationToken.None);

            Assert.Equal(2, result.QueryResult.Count);
            // The empty cell is expected to be the invalid angle written in the first formatter's
            // format.
            Assert.Equal(Angle.Invalid.ToString(result.Formatters[0].Format), result.QueryResult[1][1]);
        }

        // The quick fix report formats each source's observation through its formatter
        // config (a copy, as the fix query holds it): pitch and roll land in their own columns, in order.
        [Fact]
        public void QuickFixReportFormatsAnObservationThroughItsStoredConfig()
        {
            var column = FormatterFactory.Create(QueryDataSourceProviderFactory.Create(typeof(PitchRollObservation), Guid.NewGuid(), "MRU", "Vessel|MRU"));
            // The copy is built from the column's config, so formatting runs through the stored
            // config and not the live column.
            var stored = new FormatterConfig(column.GetConfig());
            var observation = new PitchRollObservation(Start.SystemFromUtc(), Angle.FromDegrees(1.5), Angle.FromDegrees(-0.25));

            var text = stored.CreateObsFormatter().FormatObs(observation);

            // Both expected values use the first item's format, so the test assumes pitch and roll
            // share it.
            var format = stored.Items[0].Format;
            Assert.Equal(new[] { Angle.FromDegrees(1.5).ToString(format), Angle.FromDegrees(-0.25).ToString(format) }, text);
        }

        // A saved query removed in the list dialog is listed again when the dialog's changes are
        // reverted (cancel).
        [Fact]
        public void RevertedQueryListShowsTheRemovedQueryAgain()
        {
            var saved = new SavedQueries();
            var list = new DataQueryListConfigViewModel(saved, null);
            // Selects the only query so that Remove acts on it.
            list.SelectedItem = list.DataQueries.FirstOrDefault();
            list.Remove();

            list.RevertChanges();

            // Assert.Same requires the restored entry to wrap the original DataQuery object, not a
            // copy of it.
            Assert.Same(saved.DataQueries[0], list.DataQueries.Single().DataQuery);
        }
    }
}
