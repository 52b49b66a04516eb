/*
 * Backs a data source selector control by keeping its display range, selection range and chosen
 * data source ids, and by building lists of TimePeriod values from the archive databases whose ids
 * were passed in. The saved state lives in a per-selector XML file that the constructor loads and
 * Save rewrites, through ToXElement and FromXElement. GetTimePeriodsAsync takes one of two paths:
 * a hierarchy item with children goes through the private GetSessions overload, which yields
 * session spans and recorded data spans, while a leaf item has its observation timestamps read by
 * type and handed to TimePeriodParser. When checkForData is set, HasObservationData walks down the
 * hierarchy to decide whether a session span is worth showing. No connection is kept between
 * calls: each query resolves the selected archives again and opens its own context or DataService
 * per archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.DatabaseConnection;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    /// <summary>
    /// Holds no open database state between calls; the only state kept across calls is the
    /// configuration properties and the observation-time cache.
    /// </summary>
    public class DataSourceSelectorModel : IDataSourceSelectorModel
    {
        // Private fields
        private readonly IArchiveDatabaseService archiveDatabaseService;
        /// <summary>
        /// Used only to build the configuration file name, so two selectors built with the same
        /// name read and write the same file.
        /// </summary>
        private readonly string selectorName;
        /// <summary>
        /// Observation times keyed first by DataSourceId and then by session Id.
        /// GetTimePeriodsAsync clears it at the start of each archive, so entries only live for the
        /// archive being processed and session ids from different archives never meet in it.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<int, List<ObservationData>>> cachedObservationTimes;
        /// <summary>
        /// When false, the private GetSessions overload adds a session span for every matching data
        /// source row without querying any observation table.
        /// </summary>
        private readonly bool checkForData;
        /// <summary>
        /// Kept as the given reference and not copied, so Contains runs against it on every
        /// database lookup. An empty sequence selects no archives, and every query then returns
        /// false or an empty list.
        /// </summary>
        private readonly IEnumerable<int> selectedDatabaseIds;
        private DateTime displayStart;

        /// <summary>
        /// Creates a new instance of the <see cref="DataSourceSelectorModel"/> class.
        /// </summary>
        /// <param name="archiveDatabaseService">The archive database service.</param>
        /// <param name="selectedDatabaseIds">Ids of selected databases to be included.</param>
        /// <param name="selectorName">The selector name.</param>
        public DataSourceSelectorModel(IArchiveDatabaseService archiveDatabaseService, IEnumerable<int> selectedDatabaseIds, string selectorName,  bool checkForData)
        {
            this.archiveDatabaseService = archiveDatabaseService;
            this.selectorName = selectorName;
            this.checkForData = checkForData;
            this.selectedDatabaseIds = selectedDatabaseIds;
            cachedObservationTimes = new Dictionary<Guid, Dictionary<int, List<ObservationData>>>();
            // Must run after selectorName is assigned, because ConfigFilePath builds the file name
            // from it; it restores the saved ranges and ids before the control reads them.
            LoadConfig();
        }

        #region IDataSourceSelectorModel Members

        /// <summary>
        /// Determines whether there is any data source data within the specified <paramref name="dataSource"/>.
        /// </summary>
        /// <param name="dataSource">The data source being matched.</param>
        /// <returns><c>true</c> if any data exists; otherwise, <c>false</c>.</returns>
        public bool HasSessions(ElleVo.NavViewCore.Observations.DataSource dataSource)
        {
            // Returns true for the first selected archive whose DataSources table has a row with
            // this id. Only the existence of that row is tested, not sessions or observations. The
            // comparison uses dataSource.Id from the observations type, not a DataSourceId
            // property.
            foreach (ArchiveDatabase archive in SelectedDatabases)
            {
                // The context is disposed before the next archive is opened, and an early return
                // inside the using block still disposes it.
                using (DataArchiveContext archiveContext = DataArchiveContext.Create(archiveDatabaseService.ConnectionProvider, archive.DatabaseName))
                {
                    // found the specific data source
                    if (archiveContext.DataSources.Where(ds => ds.DataSourceId == dataSource.Id).Any())
                        return true;
                }
            }
            // Reached when no archive is selected or none of them holds the id.
            return false;
        }

        /// <summary>
        /// Gets all of the archive database sessions.
        /// </summary>
        public List<TimePeriod> GetSessions()
        {
            List<TimePeriod> timePeriods = new List<TimePeriod>();

            // Applies the same id filter as SelectedDatabases but materializes the archive list
            // first. Every session of every selected archive is returned, whatever data sources it
            // holds, and sessions are not merged across archives.
            foreach (ArchiveDatabase archiveDatabase in archiveDatabaseService.DatabaseManager.AllCurrentArchiveDatabases().ToArray().Where(s => selectedDatabaseIds.Contains(s.Id)))
            {
                using (DataArchiveContext archiveContext = DataArchiveContext.Create(archiveDatabaseService.ConnectionProvider, archiveDatabase.DatabaseName))
                {
                    // Session times are stamped as UTC without shifting the clock value; for
                    // example an unspecified 12:00 becomes 12:00 UTC.
                    foreach (Session session in archiveContext.Sessions)
                    {
                        // Create a new time period
                        var timePeriod = new TimePeriod(
                            DateTime.SpecifyKind(session.UtcStartTime, DateTimeKind.Utc),
                            DateTime.SpecifyKind(session.UtcEndTime, DateTimeKind.Utc),
                            session.Description);
                        timePeriods.Add(timePeriod);
                    }
                }
            }

            // The order is archive order, then session enumeration order; nothing is sorted.
            return timePeriods;
        }

        /// <summary>
        /// Returns null, not an empty list, as soon as cancellation is seen at any of its checks,
        /// so callers must tell null apart from empty. The token is only polled and is not passed
        /// to the awaited queries.
        /// </summary>
        public async System.Threading.Tasks.Task<List<TimePeriod>> GetTimePeriodsAsync(
            HierarchyBuilder<DataSource>.Item dataSourceItem, TimeSpan minimumInterval, System.Threading.CancellationToken cancellationToken)
        {
            List<TimePeriod> timePeriods = new List<TimePeriod>();
            DataSource dataSource = dataSourceItem.Value;
            if (cancellationToken.IsCancellationRequested)
                return null;
            // A group item with children is answered from session and recorded data spans instead
            // of observation timestamps.
            if (dataSourceItem.Children.Any())
            {
                timePeriods.AddRange(GetSessions(dataSourceItem));
                return timePeriods;
            }

            // A leaf item: for each selected archive, a DataService is opened and each of its
            // sessions is examined in turn.
            foreach (ArchiveDatabase archive in SelectedDatabases)
            {
                if (cancellationToken.IsCancellationRequested)
                    return null;
                if (archive.ConnectionString == null)
                    archiveDatabaseService.ConnectionProvider.GetConnectionString(archive.DatabaseName);
                DataService dataService = new DataService(archiveDatabaseService.ConnectionProvider, archive.DatabaseName);
                cachedObservationTimes.Clear();
                var sessions = dataService.GetSessions();
                foreach (var session in sessions)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return null;
                    List<ObservationData> observationTimes = null;
                    // Both dictionary levels are checked before indexing because the Dictionary
                    // indexer throws KeyNotFoundException on a missing key.
                    if (cachedObservationTimes.ContainsKey(dataSource.DataSourceId) &&
                        cachedObservationTimes[dataSource.DataSourceId].ContainsKey(session.Id))
                    {
                        observationTimes = cachedObservationTimes[dataSource.DataSourceId][session.Id];
                    }

                    if (observationTimes == null)
                    {
                        // Returns the rows for this session and data source; each row's own Id,
                        // not its DataSourceId, is what the filter below targets.
                        IList<DataModels.DataSource> dataSources = dataService.GetDataSources(session.Id, dataSource.DataSourceId);
                        foreach (var ds in dataSources)
                        {
                            if (cancellationToken.IsCancellationRequested)
                                return null;
                            ObservationFilterDefinition filter = new ObservationFilterDefinition
                            {
                                Ascending = true,
                                DataSourceId = ds.Id
                            };

                            // The type comes from the selector item's data source, not from the
                            // row. A null or unlisted type leaves observationTimes unchanged, so
                            // it stays null for the first row or keeps the previous row's list.
                            // After the loop it holds the list from the last row that was queried.
                            switch ((DbObservationType?)dataSource.ObservationTypeId)
                            {
                                case DbObservationType.Geographic2DObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<Geographic2DObs>(filter);
                                    break;
                                case DbObservationType.ElevationObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<ElevationObs>(filter);
                                    break;
                                case DbObservationType.HeadingObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<HeadingObs>(filter);
                                    break;
                                case DbObservationType.PitchRollObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<PitchRollObs>(filter);
                                    break;
                                case DbObservationType.VelocityHorizontalObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<VelocityHorizontalObs>(filter);
                                    break;
                                case DbObservationType.VelocityVerticalObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<VelocityVerticalObs>(filter);
                                    break;
                                case DbObservationType.SurgeSwayObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<SurgeSwayObs>(filter);
                                    break;
                                case DbObservationType.HeaveObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<HeaveObs>(filter);
                                    break;
                                case DbObservationType.ForceObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<ForceObs>(filter);
                                    break;
                                case DbObservationType.OnePpsObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<OnePpsObs>(filter);
                                    break;
                                case DbObservationType.DistanceObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<DistanceObs>(filter);
                                    break;
                                case DbObservationType.AngleObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<AngleObs>(filter);
                                    break;
                                case DbObservationType.PressureObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<PressureObs>(filter);
                                    break;
                                case DbObservationType.YawObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<YawObs>(filter);
                                    break;
                                case DbObservationType.TemperatureObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<TemperatureObs>(filter);
                                    break;
                                case DbObservationType.IntegerObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<IntegerObs>(filter);
                                    break;
                                case DbObservationType.DoubleObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<DoubleObs>(filter);
                                    break;
                                case DbObservationType.UsblObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<UsblObs>(filter);
                                    break;
                                case DbObservationType.TotalStationObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<TotalStationObs>(filter);
                                    break;
                                case DbObservationType.SpeedObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<SpeedObs>(filter);
                                    break;
                                case DbObservationType.ConductivityObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<ConductivityObs>(filter);
                                    break;
                                case DbObservationType.TorqueObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<TorqueObs>(filter);
                                    break;
                                case DbObservationType.RelativePositionObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<RelativePositionObs>(filter);
                                    break;
                                case DbObservationType.BooleanObs:
                                    observationTimes = await dataService.GetObservationTimesAsync<BooleanObs>(filter);
                                    break;
                            }

                            // Only the first list stored for a session is kept, because Add is
                            // skipped once that session key exists.
                            if (observationTimes != null)
                            {
                                if (cachedObservationTimes.ContainsKey(dataSource.DataSourceId) == false)
                                    cachedObservationTimes.Add(dataSource.DataSourceId, new Dictionary<int, List<ObservationData>>());

                                Dictionary<int, List<ObservationData>> sessionObservationTimes = cachedObservationTimes[dataSource.DataSourceId];
                                if (sessionObservationTimes.ContainsKey(session.Id) == false)
                                    sessionObservationTimes.Add(session.Id, observationTimes);
                            }
                        }
                    }

                    // Stays null when the session had no rows or the type matched no case; such a
                    // session adds no periods.
                    if (observationTimes != null)
                    {
                        // Create time periods
                        var timePeriodParser = new TimePeriodParser(observationTimes, minimumInterval, dataSource.Name);

                        var timePeriodData = timePeriodParser.GetTimePeriods();
                        timePeriods.AddRange(timePeriodData);
                    }
                }
            }

            // Periods are appended in archive order, then session order.
            return timePeriods;
        }

        /// <summary>
        /// Gets or sets the start of the time period displayed in the control.
        /// </summary>
        /// <value>
        /// The start of the time period displayed in the control.
        /// </value>
        public DateTime DisplayStart
        {
            get
            {
                return displayStart;
            }
            set
            {
                displayStart = value;
            }
        }

        /// <summary>
        /// Gets or sets the end of the time period displayed in the control.
        /// </summary>
        /// <value>
        /// The end of the time period displayed in the control.
        /// </value>
        public DateTime DisplayEnd { get; set; }

        /// <summary>
        /// Gets or sets the selection start time.
        /// </summary>
        public DateTime SelectedStart { get; set; }

        /// <summary>
        /// Gets or sets the selection end  time.
        /// </summary>
        public DateTime SelectedEnd { get; set; }

        /// <summary>
        /// A deferred query, so each enumeration calls AllCurrentArchiveDatabases again and sees
        /// archives added or removed since the previous call.
        /// </summary>
        private IEnumerable<ArchiveDatabase> SelectedDatabases
        {
            get
            {
                return archiveDatabaseService.DatabaseManager.AllCurrentArchiveDatabases().Where(s => selectedDatabaseIds.Contains(s.Id));
            }
        }
        /// <summary>
        /// Gets the selected data source ids.
        /// </summary>
        public List<Guid> SelectedDataSourceIds { get; private set; }

        /// <summary>
        /// Saves the selected data sources.
        /// </summary>
        /// <param name="selectedDataSourceIds">The selected data source ids.</param>
        public void Save(IEnumerable<Guid> selectedDataSourceIds)
        {
            // Copies the sequence so later changes to the caller's collection do not alter the
            // saved ids. SaveConfig then writes the whole state, including the display and
            // selection times.
            SelectedDataSourceIds = new List<Guid>(selectedDataSourceIds);
            SaveConfig();
        }

        #endregion

        #region Local Configuration
        /// <summary>
        /// Gets the configuration file path.
        /// </summary>
        private string ConfigFilePath
        {
            // Example: a selectorName of "Main" gives "Main-DataSourceSelector.xml" in the local
            // project configuration folder. A null name formats as an empty string, giving
            // "-DataSourceSelector.xml".
            get { return Path.Combine(ElleVo.Common.Config.LocalConfigProjectFolder, string.Format("{0}-DataSourceSelector.xml", selectorName)); }
        }

        /// <summary>
        /// Saves the configuration to a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private void SaveConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = ConfigFilePath;
            // The root element is named "DataSourceSelector" and is preceded by a comment node;
            // LoadConfig looks for the same root name.
            XDocumentHelper.SaveDocument(filePath, new XComment("Acme Data Source Selector"), ToXElement("DataSourceSelector"));
        }

        /// <summary>
        /// Loads the configuration file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private void LoadConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = ConfigFilePath;
            // FromXElement is passed as the callback that receives the root element, and it
            // returns early when that element is null.
            XDocumentHelper.LoadDocument(filePath, "DataSourceSelector", FromXElement);
        }

        /// <summary>
        /// Writes this instance to an XML element.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The XML element.</returns>
        private XElement ToXElement(XName name)
        {
            // Times are written in UTC. ToUniversalTime leaves Utc values unchanged and treats
            // Local and Unspecified values as local time; for example a Local 14:00 at UTC+2 is
            // written as 12:00Z.
            var element = new XElement(name,
                new XElement("DisplayStart", DisplayStart.ToUniversalTime()),
                new XElement("DisplayEnd", DisplayEnd.ToUniversalTime()),
                new XElement("SelectedStart", SelectedStart.ToUniversalTime()),
                new XElement("SelectedEnd", SelectedEnd.ToUniversalTime()));
            // Null until Save runs or a load finds stored ids. The SelectedDataSources element is
            // then left out, and a later load leaves the property null.
            if (SelectedDataSourceIds != null)
            {
                XElement dataSourcesElement = new XElement("SelectedDataSources");
                SelectedDataSourceIds.ForEach(ds =>
                {
                    // Each id is written as the Id attribute of its own DataSource element.
                    dataSourcesElement.Add(new XElement("DataSource",
                        new XAttribute("Id",  ds)));
                });
                element.Add(dataSourcesElement);
            }
            return element;
        }

        /// <summary>
        /// Assigns the XML element to this instance.
        /// </summary>
        /// <param name="element">The XML element.</param>
        private void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // The explicit DateTime cast on an XElement throws when the element is missing or its
            // text does not parse. SpecifyKind marks the value as UTC without shifting it,
            // matching what ToXElement wrote.
            DisplayStart = DateTime.SpecifyKind((DateTime)element.Element("DisplayStart"), DateTimeKind.Utc);
            DisplayEnd = DateTime.SpecifyKind((DateTime)element.Element("DisplayEnd"), DateTimeKind.Utc);
            SelectedStart = DateTime.SpecifyKind((DateTime)element.Element("SelectedStart"), DateTimeKind.Utc);
            SelectedEnd = DateTime.SpecifyKind((DateTime)element.Element("SelectedEnd"), DateTimeKind.Utc);
            XElement dataSourcesElement = element.Element("SelectedDataSources");
            if (dataSourcesElement != null)
            {
                var dataSources = dataSourcesElement.Elements("DataSource");
                // An empty SelectedDataSources element leaves SelectedDataSourceIds as it was
                // (null right after construction), so a saved empty list reloads as null.
                if (dataSources.Any())
                {
                    SelectedDataSourceIds = new List<Guid>();
                    foreach (XElement dataSourceElement in dataSources)
                    {
                        // The Guid cast throws if the Id attribute is missing or is not a valid
                        // Guid.
                        SelectedDataSourceIds.Add((Guid)dataSourceElement.Attribute("Id"));
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// For each selected archive, every DataSources row with this data source id can add up to
        /// two periods: the session span, and the recorded DataStart to DataEnd span. Example: with
        /// checkForData true, no observations found, and both bounds set on the row, only the
        /// recorded span is added.
        /// </summary>
        private IEnumerable<TimePeriod> GetSessions(HierarchyBuilder<DataSource>.Item dataSourceItem)
        {
            DataSource dataSource = dataSourceItem.Value;

            var timePeriods = new List<TimePeriod>();
            foreach (ArchiveDatabase archiveDatabase in SelectedDatabases)
            {
                using (DataArchiveContext archiveContext = DataArchiveContext.Create(archiveDatabaseService.ConnectionProvider, archiveDatabase.DatabaseName))
                {
                    foreach (var ds in archiveContext.DataSources.Where(ds => ds.DataSourceId == dataSource.DataSourceId))
                    {
                        int sessionId = ds.SessionId;
                        // First throws InvalidOperationException if the row's SessionId has no
                        // matching session.
                        Session session = archiveContext.Sessions.First(s => s.Id == sessionId);
                        // Short-circuits, so the observation tables are queried only when
                        // checkForData is true.
                        if (!checkForData || HasObservationData(archiveContext, dataSourceItem, session.Id))
                        {
                            // Create a new time period
                            var sessionTimePeriod = new TimePeriod(
                                DateTime.SpecifyKind(session.UtcStartTime, DateTimeKind.Utc),
                                DateTime.SpecifyKind(session.UtcEndTime, DateTimeKind.Utc),
                                dataSource.Name);
                            timePeriods.Add(sessionTimePeriod);
                        }
                        // Both bounds are required; a row with only DataStart set adds nothing
                        // here.
                        if (ds.DataStart.HasValue)
                        {
                            if (ds.DataEnd.HasValue)
                            {

                                // Create a new time period
                                var dataSourceTimePeriod = new TimePeriod(
                                    DateTime.SpecifyKind(ds.DataStart.Value, DateTimeKind.Utc),
                                    DateTime.SpecifyKind(ds.DataEnd.Value, DateTimeKind.Utc),
                                    dataSource.Name);
                                timePeriods.Add(dataSourceTimePeriod);
                            }
                        }
                    }
                }
            }

            return timePeriods;
        }

        /// <summary>
        /// For the first row of this data source in the session whose type matches a case, returns
        /// whether that type's table has any observation pointing at the row's Id. That result is
        /// returned directly, so later rows and children are not consulted. A null or unlisted type
        /// falls through to the children.
        /// </summary>
        private bool HasObservationData(DataArchiveContext archiveContext, HierarchyBuilder<DataSource>.Item dataSourceItem,
            int sessionId)
        {
            DataSource dataSource = dataSourceItem.Value;
            DbObservationType? observationType = (DbObservationType?)dataSource.ObservationTypeId;
            foreach (DataModels.DataSource ds in archiveContext.DataSources
                .Where(ds => ds.DataSourceId == dataSource.DataSourceId && ds.SessionId == sessionId))
            {
                if (observationType.HasValue)
                {
                    switch (observationType.Value)
                    {
                        case DbObservationType.Geographic2DObs:
                            return archiveContext.Geographic2DObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.ElevationObs:
                            return archiveContext.ElevationObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.HeadingObs:
                            return archiveContext.HeadingObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.PitchRollObs:
                            return archiveContext.PitchRollObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.VelocityHorizontalObs:
                            return archiveContext.VelocityHorizontalObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.VelocityVerticalObs:
                            return archiveContext.VelocityVerticalObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.SurgeSwayObs:
                            return archiveContext.SurgeSwayObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.HeaveObs:
                            return archiveContext.HeaveObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.ForceObs:
                            return archiveContext.ForceObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.OnePpsObs:
                            return archiveContext.OnePpsObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.DistanceObs:
                            return archiveContext.DistanceObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.AngleObs:
                            return archiveContext.AngleObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.PressureObs:
                            return archiveContext.PressureObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.YawObs:
                            return archiveContext.YawObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.TemperatureObs:
                            return archiveContext.TemperatureObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.IntegerObs:
                            return archiveContext.IntegerObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.DoubleObs:
                            return archiveContext.DoubleObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.UsblObs:
                            return archiveContext.UsblObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.TotalStationObs:
                            return archiveContext.TotalStationObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.SpeedObs:
                            return archiveContext.SpeedObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.ConductivityObs:
                            return archiveContext.ConductivityObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.TorqueObs:
                            return archiveContext.TorqueObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.RelativePositionObs:
                            return archiveContext.RelativePositionObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.BooleanObs:
                            return archiveContext.BooleanObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.LinearVelocityObs:
                            return archiveContext.LinearVelocityObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.LinearAccelerationObs:
                            return archiveContext.LinearAccelerationObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.AngularVelocityObs:
                            return archiveContext.AngularVelocityObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.AngularAccelerationObs:
                            return archiveContext.AngularAccelerationObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.LeverArmObs:
                            return archiveContext.LeverArmObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.DensityObs:
                            return archiveContext.DensityObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.StringObs:
                            return archiveContext.StringObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.TimeSpanObs:
                            return archiveContext.TimeSpanObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.DistanceAngleObs:
                            return archiveContext.DistanceAngleObs.Any(o => o.DataSourceId == ds.Id);
                        case DbObservationType.EventObs:
                            return archiveContext.EventObs.Any(o => o.DataSourceId == ds.Id);
                    }
                }
            }
            // Reached only when no row matched a case. The recursion follows the hierarchy depth
            // and returns true as soon as any descendant reports data for the same session.
            foreach (HierarchyBuilder<DataSource>.Item child in dataSourceItem.Children)
            {
                if (HasObservationData(archiveContext, child, sessionId))
                    return true;
            }
            // No row of this item and no descendant reported data for the session.
            return false;
        }
    }
}
