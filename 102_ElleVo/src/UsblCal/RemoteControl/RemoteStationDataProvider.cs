/*
 * Pulls USBL fixes, plus the position, elevation, heading and pitch/roll data around them, from a
 * remote station over gRPC. It turns each fix into a calibration epoch and hands the epochs to the
 * calibration receiver. LoadData drives each pass: it refreshes the session's start and end times,
 * fetches USBL fixes first and, only if any arrive, fetches the four supporting streams, each from
 * its own resume time. Supporting observations are cached across passes, so each fix is
 * interpolated against everything loaded so far, while fixes are kept only for the current pass. A
 * closing load clears the caches and resume times and reloads the whole session.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using ElleVo.Acoustics;
using Google.Protobuf.WellKnownTypes;
using ElleVo.Common.Time;
using ElleVo.Common;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Protobuf.Observations;


namespace ElleVo.UsblCal.RemoteControl
{
    /// <summary>
    /// Bound to one calibration receiver for its lifetime, while the station configuration can be
    /// replaced through UpdateConfig.
    /// </summary>
    class RemoteStationDataProvider : IStationDataProvider
    {
        readonly RemoteUsblCal.RemoteUsblCalClient client;

        private readonly ICalDataReceiver cal;
        private StationDataConfig stationConfig;
        
        public DateTime? StartTime { get; private set; }
        public DateTime? EndTime { get; private set; }

        /// <summary>
        /// Resume points for each stream: the next request starts at the later of the session start
        /// and this time. They start as DateTime.MinValue, so the first pass begins at the session
        /// start.
        /// </summary>
        private DateTime lastUsblLoadedTime;
        private DateTime lastPositionLoadedTime;
        private DateTime lastElevationLoadedTime;
        private DateTime lastHeadingLoadedTime;
        private DateTime lastAttitudeLoadedTime;

        private long currentObsCount;

        private int currentPositionObsCount;

        private int currentElevationObsCount;

        private int currentHeadingObsCount;

        private int currentPitchRollObsCount;

        private TimeSpan currentObsElapsedTimeSpan;

        /// <summary>
        /// Supporting-data caches that grow on every pass and are emptied only by a closing load,
        /// so interpolation can reach data fetched in earlier passes.
        /// </summary>
        private readonly List<Geographic2DObservation> positionObservations;

        private readonly List<ElevationObservation> elevationObservations;

        private readonly List<HeadingObservation> headingObservations;

        private readonly List<PitchRollObservation> pitchRollObservations;

        /// <summary>
        /// USBL fixes from the current pass only; cleared at the start of every LoadData and again
        /// after their epochs are handed over.
        /// </summary>
        private readonly List<UsblObservationEx> newUsblObservations;

        /// <summary>
        /// Null until a position batch arrives whose CRS can be found; passed as is, even if null,
        /// to every epoch.
        /// </summary>
        private IReprojector reprojector;

        public RemoteStationDataProvider(RemoteUsblCal.RemoteUsblCalClient client, ICalDataReceiver receiver, StationDataConfig stationConfig)
        {
            this.client = client;
            
            this.cal = receiver;
            this.stationConfig = stationConfig;
            positionObservations = new List<Geographic2DObservation>();
            elevationObservations = new List<ElevationObservation>();
            headingObservations = new List<HeadingObservation>();
            pitchRollObservations = new List<PitchRollObservation>();
            newUsblObservations = new List<UsblObservationEx>();
        }

        /// <summary>
        /// Later requests and new epochs use the replacement configuration, including its station
        /// Id.
        /// </summary>
        public void UpdateConfig(StationDataConfig config)
        {
            stationConfig = new StationDataConfig(config);
        }
        
        /// <summary>
        /// Refreshes the session time frame from the remote station
        /// </summary>
        /// <returns></returns>
        public async Task ClearActiveSessionAsync() {
            // Nothing is reset locally: the caches, resume times and counters stay as they are,
            // and only StartTime and EndTime are reloaded.
            await RefreshActiveSessionAsync();
        }

        /// <summary>
        /// Fetches the session start and end time from the remote station.
        /// </summary>
        /// <returns></returns>
        public async Task RefreshActiveSessionAsync()
        {
            // The two calls run one after the other; each yields null if its call fails or the
            // reply has no time, and LoadData then fetches nothing.
            StartTime = await GetStartTime();
            EndTime = await GetEndTime();
        }

        /// <summary>
        /// Note that we're not using this method!
        /// </summary>
        /// <param name="sessionId"></param>
        /// <exception cref="NotSupportedException"></exception>
        public void SetActiveSession(int sessionId)
        {
            throw new NotSupportedException();
        }

        private async Task<DateTime?> GetStartTime()
        {
            try
            {
                // The request identifies the calibration by its database Id, this station by its
                // configured Id, and the sender by the local station name.
                var time = await client.GetStartTimeAsync(new StartInfo() { CalId = cal.DatabaseId, SenderName = Config.StationName, StationId = stationConfig.Id });

                return time.Time?.ToDateTime();
            }
            catch
            {
                // Any failure, including a transport error, is swallowed and reported as an
                // unknown time (null).
                return default;
            }
        }

        private async Task<DateTime?> GetEndTime()
        {
            try
            {
                var time = await client.GetEndTimeAsync(new StartInfo() { CalId = cal.DatabaseId, SenderName = Config.StationName, StationId = stationConfig.Id });

                return time.Time?.ToDateTime();
            }
            catch
            {
                return default;
            }
        }


        /// <summary>
        /// Loads new observations from the remote station and adds the resulting epochs to the calibration
        /// </summary>
        public async Task<int> LoadData(IProgress<string> progress, CancellationToken cancellation,
            LoadDataOptions loadDataOption = LoadDataOptions.RealtimeLoading)
        {
            // Fixes left over from a pass that ended in an exception are dropped here; their
            // resume time was already rolled back, so they are fetched again.
            newUsblObservations.Clear();

            // A closing load starts over: caches and resume times are reset so the whole session
            // is fetched again from its start time.
            if (loadDataOption == LoadDataOptions.ClosingLoading)
            {
                positionObservations.Clear();
                elevationObservations.Clear();
                pitchRollObservations.Clear();
                headingObservations.Clear();

                currentObsCount = 0;
                currentObsElapsedTimeSpan = TimeSpan.FromTicks(0);

                lastUsblLoadedTime = DateTime.MinValue;
                lastPositionLoadedTime = DateTime.MinValue;
                lastElevationLoadedTime = DateTime.MinValue;
                lastHeadingLoadedTime = DateTime.MinValue;
                lastAttitudeLoadedTime = DateTime.MinValue;
            }

            var previousUsblLoadedTime = lastUsblLoadedTime;

            try
            {
                // Session bounds are re-read on every pass, so a session that grows on the remote
                // side moves the end time of each request.
                await RefreshActiveSessionAsync();

                // Only beacons with a non-blank address are requested; the addresses are sent as
                // the beacon codes of the USBL request.
                var beaconCodes = cal.BeaconReferences
                    .Where(s => !string.IsNullOrWhiteSpace(s.Config.Address))
                    .Select(s => s.Config.Address)
                    .ToList();

                // Real-time and closing loads request StartOnly limits and every other option
                // requests StartEnd; the value is only converted and passed through to each
                // request.
                var bookDataConfiguration = loadDataOption is
                    LoadDataOptions.RealtimeLoading or LoadDataOptions.ClosingLoading
                    ? TimeStampLimits.StartOnly
                    : TimeStampLimits.StartEnd;

                // Nothing is fetched unless both session times are known.
                if (StartTime is { } startTime && EndTime is { } endTime)
                {
                    // Example: a session start of 10:00 and a last fix loaded at 10:05 gives a
                    // request from 10:05; after a closing reset, MinValue loses and the request
                    // starts at 10:00.
                    var targetStartTime = new[] { startTime, lastUsblLoadedTime }.Max();

                    // Supporting streams are fetched only when at least one new fix arrived, so a
                    // quiet pass costs one USBL request. Each stream uses its own resume time.
                    if (await LoadUsblData(targetStartTime, endTime, bookDataConfiguration, beaconCodes,
                            loadDataOption) > 0)
                    {
                        targetStartTime = new[] { startTime, lastPositionLoadedTime }.Max();

                        await LoadGeoData(targetStartTime, endTime, bookDataConfiguration, loadDataOption);

                        targetStartTime = new[] { startTime, lastHeadingLoadedTime }.Max();

                        await LoadHeadingData(targetStartTime, endTime, bookDataConfiguration, loadDataOption);

                        targetStartTime = new[] { startTime, lastElevationLoadedTime }.Max();

                        await LoadElevationData(targetStartTime, endTime, bookDataConfiguration, loadDataOption);

                        targetStartTime = new[] { startTime, lastAttitudeLoadedTime }.Max();

                        await LoadPitchRollData(targetStartTime, endTime, bookDataConfiguration, loadDataOption);
                    }
                }
                
                if (newUsblObservations is { Count: > 0 })
                {
                    // The newest fix time becomes the resume point in every mode, not only in real
                    // time. SpecifyKind marks it as UTC, which Timestamp.FromDateTime requires
                    // when the value is used for the next request.
                    lastUsblLoadedTime = DateTime.SpecifyKind(newUsblObservations.Max(s => s.UtcTime), DateTimeKind.Utc);

                    // Fixes that cannot be matched with all four kinds of supporting data are
                    // dropped, so fewer epochs than fixes can result.
                    var newEpochs = (await EpochFromData(newUsblObservations, positionObservations,
                        elevationObservations, headingObservations, pitchRollObservations, cal, stationConfig,
                        reprojector)).ToList();

                    foreach (var epoch in newEpochs)
                    {
                        // Epochs are updated one at a time with the caller's cancellation token
                        // and progress sink before any is handed over; if one update throws, none
                        // of this pass's epochs are added.
                        await epoch.Update(cancellation, progress);
                    }

                    cal.AddObservations(newEpochs);
                    newUsblObservations.Clear();

                    // The return value counts epochs created, not fixes fetched.
                    return newEpochs.Count();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the pass, including a failed remote call, ends here and the
                // method reports 0. The supporting caches and their resume times keep whatever
                // this pass added before the failure.
                Trace.WriteLine("Average data loading failure - " + ex.Message);
                // The USBL resume time goes back to its value at entry, so the same fixes are
                // fetched again by the next call.
                lastUsblLoadedTime = previousUsblLoadedTime;
            }

            // Also reached when the session times are unknown or no fix arrived.
            return 0;
        }

        //--------------------------------------- data loading -----------------------------------------

        /// <summary>
        /// Gets Usbl data from the remote station
        /// </summary>
        private async Task<int> LoadUsblData(DateTime startTime, DateTime endTime, TimeStampLimits bookEndData,
            List<string> beacons, LoadDataOptions option)
        {
            // Times are sent as protobuf Timestamps built from the given DateTimes, together with
            // the calibration and station Ids.
            var request = new StationDataRequest()
            {
                StartTime = Timestamp.FromDateTime(startTime),
                EndTime = Timestamp.FromDateTime(endTime),
                TimeStampLimits = bookEndData.ToDto(),
                CalId = cal.DatabaseId,
                StationId = stationConfig.Id
            };

            // Beacon codes are sent only with the USBL request; an empty list is sent as is.
            request.BeaconCodes.AddRange(beacons);

            var newUsblObs =  (await client.GetUsblDataObservationsAsync(request))
                .Observations
                .ToList()
                .Select(s=> s.FromDto())
                .ToList();

            // Set the usbl realtime check time
            if (option == LoadDataOptions.RealtimeLoading && newUsblObs.Any())
            {
                // In real-time mode the resume point is the time of the last fix in the reply, in
                // reply order; LoadData later replaces it with the newest fix time.
                lastUsblLoadedTime = DateTime.SpecifyKind(newUsblObs.Last().UtcTime, DateTimeKind.Utc);
            }

            currentObsCount += newUsblObs.Count;
            newUsblObservations.AddRange(newUsblObs);
            return newUsblObs.Count;
        }

        /// <summary>
        /// Same request shape as the USBL loader, without beacon codes; the other three supporting
        /// loaders follow the same pattern.
        /// </summary>
        private async Task<int> LoadGeoData(DateTime startTime, DateTime endTime, TimeStampLimits bookEndData, LoadDataOptions option)
        {
            var request = new StationDataRequest()
            {
                StartTime = Timestamp.FromDateTime(startTime),
                EndTime = Timestamp.FromDateTime(endTime),
                TimeStampLimits = bookEndData.ToDto(),
                CalId = cal.DatabaseId,
                StationId = stationConfig.Id
            };

            var newGeoObs = (await client.GetGeographic2DObservationsAsync(request))
                .Observations
                .ToList()
                .Select(s => s.FromDto())
                .ToList();

            // Set the position realtime check time
            if (option == LoadDataOptions.RealtimeLoading && newGeoObs.Any())
            {
                // Only real-time loads move the position resume point; other modes leave it, so
                // the next pass asks from the same start again.
                lastPositionLoadedTime = DateTime.SpecifyKind(newGeoObs.Last().UtcTime, DateTimeKind.Utc);
            }

            // The first position of each batch decides the CRS used for reprojection.
            if (newGeoObs.Any())
            {
                SetReprojector(newGeoObs.First());
            }

            currentPositionObsCount += newGeoObs.Count;
            // Appended to the cache without checking for entries already cached.
            positionObservations.AddRange(newGeoObs);

            return newGeoObs.Count;
        }

        private async Task<int> LoadElevationData(DateTime startTime, DateTime endTime, TimeStampLimits bookEndData, LoadDataOptions option)
        {
            var request = new StationDataRequest()
            {
                StartTime = Timestamp.FromDateTime(startTime),
                EndTime = Timestamp.FromDateTime(endTime),
                TimeStampLimits = bookEndData.ToDto(),
                CalId = cal.DatabaseId,
                StationId = stationConfig.Id
            };

            var newElevObs = (await client.GetElevationObservationsAsync(request))
                .Observations
                .ToList()
                .Select(s => s.FromDto())
                .ToList();

            // Set the elevation realtime check time
            if (option == LoadDataOptions.RealtimeLoading && newElevObs.Any())
            {
                // As with positions, only real-time loads move the elevation resume point.
                lastElevationLoadedTime = DateTime.SpecifyKind(newElevObs.Last().UtcTime, DateTimeKind.Utc);
            }

            currentElevationObsCount += newElevObs.Count;
            elevationObservations.AddRange(newElevObs);

            return newElevObs.Count;
        }

        private async Task<int> LoadHeadingData(DateTime startTime, DateTime endTime, TimeStampLimits bookEndData, LoadDataOptions option)
        {
            var request = new StationDataRequest()
            {
                StartTime = Timestamp.FromDateTime(startTime),
                EndTime = Timestamp.FromDateTime(endTime),
                TimeStampLimits = bookEndData.ToDto(),
                CalId = cal.DatabaseId,
                StationId = stationConfig.Id
            };

            var newHeadingObs = (await client.GetHeadingobservationsAsync(request))
                .Observations
                .ToList()
                .Select(s => s.FromDto())
                .ToList();

            // Set the heading realtime check time
            if (option == LoadDataOptions.RealtimeLoading && newHeadingObs.Any())
            {
                // As with positions, only real-time loads move the heading resume point.
                lastHeadingLoadedTime = DateTime.SpecifyKind(newHeadingObs.Last().UtcTime, DateTimeKind.Utc);
            }

            currentHeadingObsCount += newHeadingObs.Count;
            headingObservations.AddRange(newHeadingObs);

            return newHeadingObs.Count;
        }

        private async Task<int> LoadPitchRollData(DateTime startTime, DateTime endTime, TimeStampLimits bookEndData, LoadDataOptions option)
        {
            var request = new StationDataRequest()
            {
                StartTime = Timestamp.FromDateTime(startTime),
                EndTime = Timestamp.FromDateTime(endTime),
                TimeStampLimits = bookEndData.ToDto(),
                CalId = cal.DatabaseId,
                StationId = stationConfig.Id
            };

            var newAttitudeObs = (await client.GetPitchRollObservationsAsync(request))
                .Observations
                .ToList()
                .Select(s => s.FromDto())
                .ToList();

            // Set the pitchroll realtime check time
            if (option == LoadDataOptions.RealtimeLoading && newAttitudeObs.Any())
            {
                // As with positions, only real-time loads move the attitude resume point.
                lastAttitudeLoadedTime = DateTime.SpecifyKind(newAttitudeObs.Last().UtcTime, DateTimeKind.Utc);
            }

            currentPitchRollObsCount += newAttitudeObs.Count;
            pitchRollObservations.AddRange(newAttitudeObs);

            return newAttitudeObs.Count;
        }

        /// <summary>
        /// A reprojector is rebuilt only when none exists or the incoming CRS code differs from its
        /// source code.
        /// </summary>
        private void SetReprojector(Geographic2DObservation obs)
        {
            if (reprojector is null || reprojector.SourceCrsId != obs.CrsCode)
            {
                // A CRS matches on either its own code or its geographic 2D code, and the first
                // match in the list wins.
                var foundCrs = Geodesy.Instance.AllAvailableHorizontalCrs
                    .FirstOrDefault(s => s.CrsCode == obs.CrsCode || s.Geog2DCrsCode == obs.CrsCode);

                // For a projected CRS, the reprojector's source becomes its underlying geographic
                // CRS rather than the projection.
                if (foundCrs is IProjectedCrs projectedCrs)
                {
                    foundCrs = projectedCrs.SourceGeographic2DCrs;
                }

                // If no CRS matches, the previous reprojector, or null, stays in place.
                if (foundCrs is not null)
                {
                    // The target is the geographic CRS underlying the working CRS.
                    reprojector = ReprojectorFactory.CreateFromCrs(foundCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);
                }
            }
        }

        private static async Task<IEnumerable<UsblEpoch>> EpochFromData(List<UsblObservationEx> newUsblObservations,
            List<Geographic2DObservation> allGeo2DObs, List<ElevationObservation> allElevObs,
            List<HeadingObservation> allHeadingObs, List<PitchRollObservation> allPitchRollObs,
            ICalDataReceiver cal, StationDataConfig station, IReprojector reprojector)
        {
            var newEpochs = new List<UsblEpoch>();

            foreach (var d in newUsblObservations)
            {
                // Fix times are UTC and are converted to system time before being used to
                // interpolate the cached observations.
                var time = TimeController.SystemFromUtc(d.UtcTime);

                // Note the interpolations use the cached observations only
                var geo2dObs = Geographic2DFormatter.Interpolate(time, allGeo2DObs);
                var elevationObs = ElevationFormatter.Interpolate(time, allElevObs);
                var headingObs = HeadingFormatter.Interpolate(time, allHeadingObs);
                var pitchRollObs = PitchRollFormatter.Interpolate(time, allPitchRollObs);

                // Only add to list if there's valid data interpolated
                if(geo2dObs.IsObsValid() && headingObs.IsObsValid() && pitchRollObs.IsObsValid() && elevationObs.IsObsValid())
                {
                    // make a new epoch
                    var newEpoch = new UsblEpoch(cal, cal.SelectedBeacon, d, geo2dObs, elevationObs, headingObs, pitchRollObs, station, reprojector);
                    // Each epoch takes the calibration's beacon that is selected at the time this
                    // runs.
                    newEpochs.Add(newEpoch);
                }
                else
                {
                    // A skipped fix is only traced; the resume point still moves past it, so a
                    // later pass does not fetch it again.
                    Trace.WriteLine($"Usbl obs at time {d.UtcTime} not loaded due to no interpolated data");
                }
            }

            return newEpochs;
        }
    }
}
