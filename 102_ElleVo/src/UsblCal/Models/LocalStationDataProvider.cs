/*
 * Loads USBL calibration data from the logging archive in time windows and turns each new USBL fix
 * into a calibration epoch. The caller registers sessions through UpdateConfig, AddSession or
 * SetActiveSession, and these set the overall time span. Each LoadData call then reads USBL
 * observations and, only when some arrive, the reference position, heading, elevation and
 * pitch/roll observations for the same data sources. Per-stream "last loaded" times carry over
 * between calls so that realtime polling reads only new rows. The new USBL fixes are paired with
 * ancillary values interpolated at their time stamps and handed to the ICalDataReceiver as updated
 * epochs.
 */
namespace ElleVo.UsblCal.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DataArchive.DataAccess;
    using DataArchive.DataModels;
    using Geodetics;
    using NavViewCore.Observations;
    using PositionAverage.Models;
    using System.Data.Entity;

    internal class LocalStationDataProvider : IStationDataProvider
    {
        private readonly List<SessionWrapper> loggingTimes;
        /// <summary>
        /// Kept in the order added, so StartTime comes from the first session and EndTime from the
        /// last.
        /// </summary>
        private readonly List<Session> sessions;
        /// <summary>
        /// Ancillary observations build up across LoadData calls, so an epoch can interpolate
        /// against rows read in earlier polls.
        /// </summary>
        private readonly List<Geographic2DObs> positionObservations;
        private readonly List<ElevationObs> elevationObservations;
        private readonly List<HeadingObs> headingObservations;
        private readonly List<PitchRollObs> pitchRollObservations;
        /// <summary>
        /// Holds only the USBL rows read by the current LoadData call and is emptied at the start
        /// and after epochs are built.
        /// </summary>
        private readonly List<UsblObsWithEx> newUsblObservations;
        private readonly IQueryableDataService queryableDataService;
        private readonly ICalDataReceiver cal;
        private readonly StationDataConfig stationConfig;
        /// <summary>
        /// The session whose entity is reloaded before realtime and closing loads, so a growing
        /// UtcEndTime widens the query window.
        /// </summary>
        private Session activeSession;

        public LocalStationDataProvider(IQueryableDataService queryableDataService, ICalDataReceiver cal, StationDataConfig stationConfig)
        {
            this.sessions = new List<Session>();
            this.loggingTimes = new List<SessionWrapper>();
            this.cal = cal;
            this.stationConfig = stationConfig;
            this.queryableDataService = queryableDataService;

            this.newUsblObservations = new List<UsblObsWithEx>();
            this.positionObservations = new List<Geographic2DObs>();
            this.elevationObservations = new List<ElevationObs>();
            this.pitchRollObservations = new List<PitchRollObs>();
            this.headingObservations = new List<HeadingObs>();
        }

        public DateTime? StartTime => this.sessions.FirstOrDefault()?.UtcStartTime;

        public DateTime? EndTime => this.sessions.LastOrDefault()?.UtcEndTime;

        public IReadOnlyCollection<SessionWrapper> LoggingTimes => this.loggingTimes;
        public IReadOnlyCollection<Session> Sessions => this.sessions;

        /// <summary>
        /// Total USBL rows read since the last InitialLoading.
        /// </summary>
        private long currentObsCount;
        /// <summary>
        /// Resume points per stream; each LoadData window starts at the later of the first
        /// session's start and this time.
        /// </summary>
        private DateTime lastUsblLoadedTime;
        private DateTime lastPositionLoadedTime;
        private DateTime lastElevationLoadedTime;
        private DateTime lastHeadingLoadedTime;
        private DateTime lastAttitudeLoadedTime;
        /// <summary>
        /// Converts reference positions from their own geographic CRS to the working geographic
        /// CRS; until one exists, no epochs are produced.
        /// </summary>
        private IReprojector reprojector;

        /// <summary>
        /// Static interpolators are shared by all instances and used only in EpochFromData.
        /// </summary>
        private static readonly ObsInterpolation<Geographic2DObs> Geo2DInterpolation = new Geographic2DObsInterpolator().Interpolator;

        private static readonly ObsInterpolation<ElevationObs> ElevInterpolation = new ElevationObsInterpolator().Interpolator;

        private static readonly ObsInterpolation<HeadingObs> HeadingInterpolation = new HeadingObsInterpolator().Interpolator;

        private static readonly ObsInterpolation<PitchRollObs> PrInterpolation = new PitchRollObsInterpolator().Interpolator;

        public void UpdateConfig(StationDataConfig config)
        {
            // A config id is skipped when the archive has no such session or it is already
            // registered.
            foreach (var sessionIdEl in config.SessionId)
            {
                var session = this.queryableDataService.FindSession(sessionIdEl);
                if (session == null)
                    continue;

                if (this.sessions.All(s => s.Id != sessionIdEl))
                {
                    this.AddSession(session);
                }
            }
        }

        public void AddSession(Session session)
        {
            this.sessions.Add(session);
            this.loggingTimes.Add(new SessionWrapper(session, true));
        }

        /// <summary>
        /// Registers the session for loading and marks it as the one to reload during realtime
        /// loads; an unknown id changes nothing.
        /// </summary>
        public void SetActiveSession(int sessionId)
        {
            var session = this.queryableDataService.FindSession(sessionId);
            if (session != null)
            {
                this.AddSession(session);
                this.activeSession = session;
            }
        }

        /// <summary>
        /// Reloads once more before clearing, so the final end time recorded in the archive is kept
        /// in Sessions.
        /// </summary>
        public async Task ClearActiveSessionAsync()
        {
            await this.RefreshActiveSessionAsync();
            this.activeSession = null;
        }

        public async Task RefreshActiveSessionAsync()
        {
            if (this.activeSession == null)
                return;

            // Any failure during the reload is ignored and the previously loaded entity values
            // stay in use.
            try
            {
                var context = this.queryableDataService.Context;
                await context.Entry(activeSession).ReloadAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the reprojector only when the observation's CRS code differs from the current
        /// source, so repeated batches in one CRS reuse it.
        /// </summary>
        private void SetReprojector(Geographic2DObs obs)
        {
            if (this.reprojector == null || this.reprojector.SourceCrsId != obs.CrsCode)
            {
                // A CRS matches on its own code or its geographic 2D code, so observations tagged
                // with either resolve to the same entry.
                var srcCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == obs.CrsCode || s.Geog2DCrsCode == obs.CrsCode);

                // A projected CRS is replaced by its base geographic CRS, so the reprojector
                // always maps geographic to geographic.
                if (srcCrs is IProjectedCrs srcProj)
                {
                    srcCrs = srcProj.SourceGeographic2DCrs;
                }

                // When no CRS matches, the existing reprojector, if any, is kept.
                if (srcCrs != null)
                {
                    this.reprojector = ReprojectorFactory.CreateFromCrs(srcCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);
                }
            }
        }

        /// <summary>
        /// Returns the number of epochs passed to the calibration, or 0 when no sessions are
        /// registered, no USBL rows arrive, no reprojector exists, or any step throws.
        /// </summary>
        public async Task<int> LoadData(IProgress<string> progress, CancellationToken cancellation, LoadDataOptions loadDataOption = LoadDataOptions.RealtimeLoading)
        {
            var usblSystemId = this.cal.UsblSystemDataSourceId;
            var headingId = this.cal.HeadingSystemDataSourceId;
            var pitchRollId = this.cal.PitchRollSystemDataSourceId;
            var elevationId = this.cal.ElevationSystemDataSourceId;
            var referenceSystemId = this.cal.ReferenceSystemDataSourceId;

            this.cal.BeaconReferences.Select(s => s.Config.Address).ToList();

            this.newUsblObservations.Clear();
            var dbContext = this.queryableDataService.Context;

            // InitialLoading resets the count and all resume times, so the whole span from the
            // first session's start is read again.
            if (loadDataOption == LoadDataOptions.InitialLoading)
            {
                this.currentObsCount = 0;

                // reset next start times
                this.lastUsblLoadedTime = DateTime.MinValue;
                this.lastPositionLoadedTime = DateTime.MinValue;
                this.lastElevationLoadedTime = DateTime.MinValue;
                this.lastHeadingLoadedTime = DateTime.MinValue;
                this.lastAttitudeLoadedTime = DateTime.MinValue;
            }

            // Saved so a failed load can roll the USBL resume point back and read the same window
            // on the next call.
            var previousUsblLoadedTime = this.lastUsblLoadedTime;

            try
            {
                if (loadDataOption == LoadDataOptions.RealtimeLoading || loadDataOption == LoadDataOptions.ClosingLoading)
                {
                    await this.RefreshActiveSessionAsync();
                }

                // Only beacons with a non-blank address take part; USBL rows whose Code is not in
                // this list are dropped.
                var beaconList = this.cal.BeaconReferences
                    .Where(s => !string.IsNullOrWhiteSpace(s.Config.Address))
                    .Select(s => s.Config.Address)
                    .ToList()
                    ;

                using (var dataService = new DataService(dbContext))
                {
                    // Incremental loads exclude the window start, since that time is the last row
                    // already read; e.g. resume at 10:00:05 skips the row stamped 10:00:05.
                    // Initial loads include both ends.
                    var bookEndData = loadDataOption == LoadDataOptions.RealtimeLoading || loadDataOption == LoadDataOptions.ClosingLoading ? TimeStampLimits.ExcludeUtcStartTime : TimeStampLimits.IncludeUtcStartAndEndTime;

                    var startTime = this.StartTime;
                    var endTime = this.EndTime;
                    if (!startTime.HasValue || !endTime.HasValue)
                    {
                        return 0;
                    }

                    // Example: sessions start 09:00 and the last USBL row read was 10:00:05, so
                    // the window starts at 10:00:05; after a reset MinValue makes it 09:00.
                    var actualStartTime = new[] { startTime.Value, this.lastUsblLoadedTime }.Max();

                    var usblDataSourceIds = new List<int>();
                    var headingDataSourceIds = new List<int>();
                    var pitchRollDataSourceIds = new List<int>();
                    var elevationDataSourceIds = new List<int>();
                    var geoDataSourceIds = new List<int>();
                    // Collects the archive data-source row ids of every registered session that
                    // match each configured system id, so one query per stream covers all
                    // sessions.
                    foreach (var session in this.Sessions)
                    {
                        var dataSources = await dataService.GetDataSourcesAsync(session.Id);
                        var usblDataSources = dataSources.Where(s => s.DataSourceId == usblSystemId);
                        usblDataSourceIds.AddRange(usblDataSources.Select(s => s.Id));
                        var headingDataSources = dataSources.Where(s => s.DataSourceId == headingId);
                        headingDataSourceIds.AddRange(headingDataSources.Select(s => s.Id));
                        var pitchRollDataSources = dataSources.Where(s => s.DataSourceId == pitchRollId);
                        pitchRollDataSourceIds.AddRange(pitchRollDataSources.Select(s => s.Id));
                        var elevationDataSources = dataSources.Where(s => s.DataSourceId == elevationId);
                        elevationDataSourceIds.AddRange(elevationDataSources.Select(s => s.Id));
                        var geoDataSources = dataSources.Where(s => s.DataSourceId == referenceSystemId);
                        geoDataSourceIds.AddRange(geoDataSources.Select(s => s.Id));
                    }

                    // The ancillary streams are read only when USBL rows arrived, so a poll with
                    // no new fixes does no further queries.
                    var usblOrCal = await this.LoadData(dataService, actualStartTime, endTime.Value, usblDataSourceIds, bookEndData, typeof(UsblObs), beaconList, loadDataOption);
                    if (usblOrCal > 0)
                    {
                        // Each stream resumes from its own last time, because streams log at
                        // different rates.
                        actualStartTime = new[] { startTime.Value, this.lastPositionLoadedTime }.Max();
                        await this.LoadData(dataService, actualStartTime, endTime.Value, geoDataSourceIds, bookEndData, typeof(Geographic2DObs), beaconList, loadDataOption);

                        actualStartTime = new[] { startTime.Value, this.lastHeadingLoadedTime }.Max();
                        await this.LoadData(dataService, actualStartTime, endTime.Value, headingDataSourceIds, bookEndData, typeof(HeadingObs), beaconList, loadDataOption);

                        actualStartTime = new[] { startTime.Value, this.lastElevationLoadedTime }.Max();
                        await this.LoadData(dataService, actualStartTime, endTime.Value, elevationDataSourceIds, bookEndData, typeof(ElevationObs), beaconList, loadDataOption);

                        actualStartTime = new[] { startTime.Value, this.lastAttitudeLoadedTime }.Max();
                        await this.LoadData(dataService, actualStartTime, endTime.Value, pitchRollDataSourceIds, bookEndData, typeof(PitchRollObs), beaconList, loadDataOption);
                    }
                }

                // Positions loaded above may have just created the reprojector, so this check
                // comes after all loads.
                if (this.newUsblObservations != null && this.newUsblObservations.Any() && this.reprojector != null)
                {
                    // Moves the USBL resume point to the newest fix used, which overrides the
                    // value set during the USBL query.
                    this.lastUsblLoadedTime = this.newUsblObservations.Max(s => s.Obs.UtcTime);

                    var newEpochs =
                        (await EpochFromData(this.newUsblObservations, 
                            this.positionObservations, 
                            this.elevationObservations, 
                            this.headingObservations, 
                            this.pitchRollObservations, 
                            this.cal,
                            this.stationConfig,
                            this.reprojector))
                        .ToList()
                        ;

                    // Epochs are updated one after another with the caller's cancellation token
                    // and progress before the calibration receives them.
                    foreach (var item in newEpochs)
                    {
                        await item.Update(cancellation, progress);
                    }

                    this.cal.AddObservations(newEpochs);

                    this.newUsblObservations.Clear();
                    return newEpochs.Count();
                }
            }
            catch (Exception ex)
            {
                // Only the USBL resume point is restored; resume times of the other streams keep
                // any progress already made.
                Trace.WriteLine("Average data loading failure - " + ex.Message);
                this.lastUsblLoadedTime = previousUsblLoadedTime;
            }

            return 0;
        }

        /// <summary>
        /// Builds one time and data-source filter and dispatches on the observation type; every
        /// branch appends to the matching list and returns the row count.
        /// </summary>
        private async Task<int> LoadData(IQueryableDataService dataService, 
            DateTime startTime, 
            DateTime endTime, 
            List<int> dataSourceIds, 
            TimeStampLimits bookEndData, 
            Type observationType,
            List<string> beacons,
            LoadDataOptions option
            )
        {
            var filter = new ObservationFilterDefinition
            {
                FilterByTime = true,
                StartTime = startTime,
                EndTime = endTime,
                TimeStampLimits = bookEndData,
                AsTracking = false,
                DataSourceIds = dataSourceIds
            };

            if (observationType == typeof(UsblObs))
            {
                var data = 
                    (await dataService.Context.GetUsblObservations(filter))
                    .Where(t => beacons.Contains(t.Obs.Code))
                    .ToList();

                // The USBL resume point advances only in realtime mode and only once a reprojector
                // exists, so fixes read before any position stay inside the next window.
                if (option == LoadDataOptions.RealtimeLoading && data.Any() && this.reprojector != null)
                {
                    // The resume time is taken from the last returned row and marked UTC so later
                    // Max comparisons use the same kind.
                    this.lastUsblLoadedTime = DateTime.SpecifyKind(data.Last().Obs.UtcTime, DateTimeKind.Utc);
                }

                this.currentObsCount += data.Count;
                return this.AddUsblData(data);
            }

            if (observationType == typeof(Geographic2DObs))
            {
                var data = await dataService.GetObservationsAsync<Geographic2DObs>(filter);
                // As with the other streams, ClosingLoading and InitialLoading read data but leave
                // the resume point unchanged.
                if (option == LoadDataOptions.RealtimeLoading && data.Any())
                {
                    this.lastPositionLoadedTime = DateTime.SpecifyKind(data.Last().UtcTime, DateTimeKind.Utc);
                }

                return this.AddPositionData(data);
            }

            if (observationType == typeof(HeadingObs))
            {
                var data = await dataService.GetObservationsAsync<HeadingObs>(filter);
                if (option == LoadDataOptions.RealtimeLoading && data.Any())
                {
                    this.lastHeadingLoadedTime = DateTime.SpecifyKind(data.Last().UtcTime, DateTimeKind.Utc);
                }

                return this.AddHeadingData(data);
            }

            if (observationType == typeof(PitchRollObs))
            {
                var data = await dataService.GetObservationsAsync<PitchRollObs>(filter);
                if (option == LoadDataOptions.RealtimeLoading && data.Any())
                {
                    this.lastAttitudeLoadedTime = DateTime.SpecifyKind(data.Last().UtcTime, DateTimeKind.Utc);
                }

                return this.AddAttitudeData(data);
            }

            if (observationType == typeof(ElevationObs))
            {
                var data = await dataService.GetObservationsAsync<ElevationObs>(filter);
                if (option == LoadDataOptions.RealtimeLoading && data.Any())
                {
                    this.lastElevationLoadedTime = DateTime.SpecifyKind(data.Last().UtcTime, DateTimeKind.Utc);
                }

                return this.AddElevationData(data);
            }

            // Reached for any other type; the public LoadData catches it and returns 0.
            throw new NotSupportedException("Unsupported observation type");
        }

        public int AddPositionData(IList<Geographic2DObs> po)
        {
            this.positionObservations.AddRange(po);
            if (po.Any())
            {
                // Only the first position of a batch decides the CRS used for the reprojector.
                this.SetReprojector(po.First());
            }
            return po.Count;
        }

        public int AddElevationData(IList<ElevationObs> eo)
        {
            this.elevationObservations.AddRange(eo);
            return eo.Count;
        }

        public int AddHeadingData(IList<HeadingObs> ho)
        {
            this.headingObservations.AddRange(ho);
            return ho.Count;
        }

        public int AddAttitudeData(IList<PitchRollObs> pro)
        {
            this.pitchRollObservations.AddRange(pro);
            return pro.Count;
        }

        private int AddUsblData(IList<UsblObsWithEx> uo)
        {
            this.newUsblObservations.AddRange(uo);
            return uo.Count;
        }

        /// <summary>
        /// Maps the stored integer: 0 to Unknown, 1 to Array, 2 to Beacon; any other value throws,
        /// which aborts the whole load through the caller's catch.
        /// </summary>
        private static NavViewCore.Observations.UsblReference UsblReferenceFromObsInt(int obsIntUsblReference)
        {
            switch (obsIntUsblReference)
            {
                case 0:
                    return NavViewCore.Observations.UsblReference.Unknown;
                case 1:
                    return NavViewCore.Observations.UsblReference.Array;
                case 2:
                    return NavViewCore.Observations.UsblReference.Beacon;
                default:
                    throw new ArgumentOutOfRangeException(nameof(obsIntUsblReference), obsIntUsblReference, "Invalid usbl reference value");
            }
        }

        /// <summary>
        /// Builds one epoch per new USBL fix, in input order, from the fix plus position,
        /// elevation, heading and pitch/roll interpolated at its UTC time over all accumulated
        /// ancillary rows.
        /// </summary>
        private static async Task<IEnumerable<UsblEpoch>> EpochFromData(
            List<UsblObsWithEx> newUsblObservations,
            List<Geographic2DObs> allGeo2DObs, 
            List<ElevationObs> allElevObs, 
            List<HeadingObs> allHeadingObs, 
            List<PitchRollObs> allPitchRollObs,
            ICalDataReceiver cal, 
            StationDataConfig station,
            IReprojector reprojector)
        {
            var results = new List<UsblEpoch>();
            foreach (var thisUsblObservation in newUsblObservations)
            {
                var usblObs = thisUsblObservation.Obs;
                // A fix with no stored extra record gets a fresh one whose Rejected is null, so it
                // counts as used.
                var usblObsEx = thisUsblObservation.Ex ?? new UsblObsEx
                {
                    UsblObs = usblObs,
                    UsblObsId = usblObs.Id
                };

                // Archive values are in metres and are wrapped as Length values; CreatedTime is
                // set from the observation time.
                var obs = new UsblObservationEx
                {
                    UtcTime = usblObs.UtcTime,
                    UsblReference = UsblReferenceFromObsInt(usblObs.UsblReference),
                    UsblObsId = usblObs.Id,
                    Code = usblObs.Code,
                    CreatedTime = usblObs.UtcTime,
                    IsUsed = !(usblObsEx.Rejected ?? false),
                    ModifiedTime = usblObsEx.LastModified,
                    SigmaX = Common.Units.Length.FromMetres(usblObs.SigmaX),
                    SigmaY = Common.Units.Length.FromMetres(usblObs.SigmaY),
                    SigmaZ = Common.Units.Length.FromMetres(usblObs.SigmaZ),
                    XValue = Common.Units.Length.FromMetres(usblObs.X),
                    YValue = Common.Units.Length.FromMetres(usblObs.Y),
                    ZValue = Common.Units.Length.FromMetres(usblObs.Z)
                };

                var timeStamp = usblObs.UtcTime;
                // Each stream is interpolated at exactly the USBL time stamp, so the epoch's
                // reference and attitude match the moment of the fix.
                var geo = await Geo2DInterpolation.Interpolate(allGeo2DObs, timeStamp);
                var elev = await ElevInterpolation.Interpolate(allElevObs, timeStamp);
                var heading = await HeadingInterpolation.Interpolate(allHeadingObs, timeStamp);
                var dt = await PrInterpolation.Interpolate(allPitchRollObs, timeStamp);

                var reference = geo.ToObs();
                var attitude = dt.ToObs();
                var headin = heading.ToObs();
                var elevation = elev.ToObs();

                // Each epoch is tied to the calibration's selected beacon at the time it is built,
                // along with the station config and reprojector.
                var epoch = new UsblEpoch(cal, cal.SelectedBeacon, obs, reference, elevation, headin, attitude, station, reprojector);

                results.Add(epoch);
            }

            return results;
        }
    }
}
