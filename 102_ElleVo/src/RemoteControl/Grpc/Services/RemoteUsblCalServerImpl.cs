/*
 * Serves one station's USBL calibrations over gRPC. Every call first resolves a calibration by its
 * database id, through the active controls or the finalized list of the shared service, and then
 * reads or changes it. Unknown ids and stations throw an RpcException with NotFound, which reaches
 * the caller as that status; CreateUsblCal and the logging calls report refusals in a ResultReply
 * instead. Two streaming calls run until the caller cancels: one pushes logging state after each
 * data load, the other polls sensor readings. Station queries turn a station's sessions into
 * archive data source rows and filter by them and by time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Protobuf.Observations;
using ElleVo.PositionAverage.Models;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.RemoteControl;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace ElleVo.RemoteControl.Grpc.Services
{
    /// <summary>
    /// Serves this station's USBL calibrations (the local <see cref="UsblCalibrationService"/>) to
    /// the RemoteUsblCalService of another station. Calibrations are picked by their database id;
    /// an unknown id answers NotFound.
    /// </summary>
    public class RemoteUsblCalServerImpl : RemoteUsblCal.RemoteUsblCalBase
    {
        /// <summary>
        /// Pace of the MonitorRawData loop: one message, at most, per second per open stream.
        /// </summary>
        private static readonly TimeSpan RawDataInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The lookups below read its lists on every call, so calibrations created or finalized
        /// after this server was built are found.
        /// </summary>
        private readonly UsblCalibrationService service;

        public RemoteUsblCalServerImpl(UsblCalibrationService service)
        {
            this.service = service;
        }

        #region Lookups

        /// <summary>
        /// Searches only the active controls. A finalized calibration therefore answers NotFound
        /// here, even though FindCalibration would find it.
        /// </summary>
        private UsblCalibrationControl FindControl(int databaseId)
        {
            return service.UsblCalibrationControls.FirstOrDefault(s => s.DatabaseId == databaseId)
                   ?? throw new RpcException(new Status(StatusCode.NotFound, $"No active USBL calibration {databaseId}"));
        }

        /// <summary>
        /// An active calibration or a finalized one.
        /// </summary>
        private UsblCalibration FindCalibration(int databaseId)
        {
            // Active controls are searched before the finalized list, so an id held by both
            // resolves to the active calibration. Only when both searches come back null is
            // NotFound thrown.
            return service.UsblCalibrationControls.FirstOrDefault(s => s.DatabaseId == databaseId)?.UsblCalibration
                   ?? service.UsblCalibrations.FirstOrDefault(s => s.DatabaseId == databaseId)
                   ?? throw new RpcException(new Status(StatusCode.NotFound, $"No USBL calibration {databaseId}"));
        }

        private static StationData FindStation(UsblCalibration cal, int stationId)
        {
            // Stations are matched by their own Id within the one calibration, not across
            // calibrations.
            return cal.StationDataList.FirstOrDefault(s => s.Id == stationId)
                   ?? throw new RpcException(new Status(StatusCode.NotFound, $"No station {stationId}"));
        }

        /// <summary>
        /// The stored time is relabelled as UTC without conversion, because Timestamp.FromDateTime
        /// rejects any other kind. A null time gives null, which leaves the reply's Time field
        /// unset.
        /// </summary>
        private static Timestamp ToTimestamp(DateTime? time)
        {
            return time.HasValue ? Timestamp.FromDateTime(DateTime.SpecifyKind(time.Value, DateTimeKind.Utc)) : null;
        }

        #endregion

        #region Calibrations

        /// <summary>
        /// Every control counts as active, so all of them are listed, whatever their logging state.
        /// </summary>
        public override Task<UsblCalList> GetActiveCalibrations(RequestInfo request, ServerCallContext context)
        {
            var reply = new UsblCalList();
            reply.UsblCals.AddRange(service.UsblCalibrationControls.Select(s => s.ToDto()));
            return Task.FromResult(reply);
        }

        /// <summary>
        /// The finalized list is filtered again on IsFinalized, so any entry without the flag is
        /// left out of the reply.
        /// </summary>
        public override Task<UsblCalList> GetFinalizedCalibrations(RequestInfo request, ServerCallContext context)
        {
            var reply = new UsblCalList();
            reply.UsblCals.AddRange(service.UsblCalibrations.Where(s => s.IsFinalized).Select(s => s.ToDto()));
            return Task.FromResult(reply);
        }

        /// <summary>
        /// Built fresh on each call from this station's local data; nothing is cached between
        /// calls.
        /// </summary>
        public override Task<AvailableDataDto> GetAvailableData(RequestInfo request, ServerCallContext context)
        {
            return Task.FromResult(AvailableUsblCalData.CreateLocal().ToDto());
        }

        /// <summary>
        /// Unlike the other calls, every failure here is caught and returned as Succeeded = false
        /// with the exception's message, rather than as an RPC error. The service forces the new
        /// calibration to be not finalized, so it appears under GetActiveCalibrations.
        /// </summary>
        public override async Task<ResultReply> CreateUsblCal(CombinedUsblCalConfig request, ServerCallContext context)
        {
            try
            {
                var (control, processing) = request.FromDto();
                var created = await service.CreateCalibrationControlAsync(control, processing);
                return new ResultReply { Succeeded = true, Message = $"USBL calibration {created.Name} created" };
            }
            catch (Exception ex)
            {
                return new ResultReply { Succeeded = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// Only active calibrations have a control config. The reply combines it with the
        /// calibration's processing config into one message.
        /// </summary>
        public override Task<CombinedUsblCalConfig> GetActiveCalibrationConfig(UsblCalInfo request, ServerCallContext context)
        {
            var control = FindControl(request.Id);
            return Task.FromResult(control.ControlConfig.ToDto(control.UsblCalibration.Config));
        }

        public override Task<UsblCalProcessingConfigDto> GetFinalizedCalibrationConfig(UsblCalInfo request, ServerCallContext context)
        {
            // The id is written back into the reply so that a later SaveChanges with this message
            // finds the same calibration. FindCalibration also finds active calibrations, not only
            // finalized ones.
            var dto = FindCalibration(request.Id).Config.ToDto();
            dto.DatabaseId = request.Id;
            return Task.FromResult(dto);
        }

        public override async Task<ResultReply> SaveChanges(UsblCalProcessingConfigDto request, ServerCallContext context)
        {
            // UpdateConfig runs before SaveAsync so that the saved state holds the new config.
            // Exceptions from either step propagate to the caller instead of producing a failed
            // ResultReply.
            var cal = FindCalibration(request.DatabaseId);
            cal.UpdateConfig(request.FromDto());
            await cal.SaveAsync();
            return new ResultReply { Succeeded = true };
        }

        public override async Task<ResultReply> SaveEpochChanges(UsblDataUpdateRequest request, ServerCallContext context)
        {
            var cal = FindCalibration(request.DatabaseId);
            // The observation messages are converted and collected into a list before the
            // persistence handler is called once with all of them.
            await cal.PersistenceHandler.SaveEpochChangesAsync(request.Observations.Select(s => s.FromDto()).ToList());
            return new ResultReply { Succeeded = true };
        }

        public override async Task<BeaconsReply> CreateBeacons(CreateBeaconsRequest request, ServerCallContext context)
        {
            var cal = FindCalibration(request.DatabaseId);
            // DatabaseId only locates the calibration. The CalibrationId is passed through to the
            // persistence handler, and the reply lists what the handler returns.
            var created = await cal.PersistenceHandler.CreateBeaconsAsync(request.CalibrationId, request.Beacons.Select(s => s.FromDto()));
            var reply = new BeaconsReply();
            reply.Beacons.AddRange(created.Select(s => s.ToDto()));
            return reply;
        }

        public override async Task<StationsReply> CreateStations(CreateStationsRequest request, ServerCallContext context)
        {
            var cal = FindCalibration(request.DatabaseId);
            // Same pattern as CreateBeacons: DatabaseId locates the calibration, CalibrationId
            // goes to the handler, and the reply lists what the handler created.
            var created = await cal.PersistenceHandler.CreateStationsAsync(request.CalibrationId, request.Stations.Select(s => s.FromDto()));
            var reply = new StationsReply();
            reply.Stations.AddRange(created.Select(s => s.ToDto()));
            return reply;
        }

        #endregion

        #region Logging

        public override Task<CalStatusReply> GetStatus(StateRequest request, ServerCallContext context)
        {
            // CanStartLogging is asked without a station, so the answer is not tied to any
            // particular station.
            var control = FindControl(request.CalId);
            return Task.FromResult(new CalStatusReply
            {
                CanStartLogging = control.CanStartLogging(null),
                LoggingState = control.LoggingState
            });
        }

        public override async Task<ResultReply> StartCollection(StartInfo request, ServerCallContext context)
        {
            // The station is resolved before the check, so an unknown station throws NotFound
            // rather than producing a refused ResultReply.
            var control = FindControl(request.CalId);
            var station = FindStation(control.UsblCalibration, request.StationId);
            // When starting is refused, the control's LoggingMessage is passed back to the caller
            // and nothing is started.
            if (!control.CanStartLogging(station))
            {
                return new ResultReply { Succeeded = false, Message = control.LoggingMessage };
            }
            await control.StartLoggingSession(station);
            // LoggingMessage is read after the start completes, so it reports the state that the
            // start left behind.
            return new ResultReply { Succeeded = true, Message = control.LoggingMessage };
        }

        public override async Task<ResultReply> StopCollection(StopInfo request, ServerCallContext context)
        {
            var control = FindControl(request.CalId);
            // Stopping is attempted only when the control allows it; otherwise its LoggingMessage
            // is returned with Succeeded = false.
            if (!control.CanStopLogging())
            {
                return new ResultReply { Succeeded = false, Message = control.LoggingMessage };
            }
            // A remote stop is recorded as an explicit user stop.
            await control.StopLoggingSession(StopLoggingMethod.UserExplicit);
            return new ResultReply { Succeeded = true, Message = control.LoggingMessage };
        }

        public override Task<TimeReply> GetStartTime(StartInfo request, ServerCallContext context)
        {
            // Uses FindCalibration, so both active and finalized calibrations answer. A station
            // that has not started yet gives an empty Time.
            var station = FindStation(FindCalibration(request.CalId), request.StationId);
            return Task.FromResult(new TimeReply { Time = ToTimestamp(station.StartTime) });
        }

        public override Task<TimeReply> GetEndTime(StartInfo request, ServerCallContext context)
        {
            // Same lookup as GetStartTime; a null EndTime, as on a station still logging, leaves
            // Time unset.
            var station = FindStation(FindCalibration(request.CalId), request.StationId);
            return Task.FromResult(new TimeReply { Time = ToTimestamp(station.EndTime) });
        }

        /// <summary>
        /// One message each time the calibration has loaded new data while a station is logging,
        /// built from the station's newest epoch; it runs until the caller cancels.
        /// </summary>
        public override async Task OnDataWrittenToDatabase(StateRequest request, IServerStreamWriter<UsblCalLoggingState> responseStream, ServerCallContext context)
        {
            var control = FindControl(request.CalId);
            var cal = control.UsblCalibration;
            // The event handler may run on another thread. The queue and semaphore hand its states
            // over to this call's loop, so only the loop writes to the stream and the writes
            // happen one at a time.
            var pending = new ConcurrentQueue<UsblCalLoggingState>();
            var signal = new SemaphoreSlim(0);

            void OnLoaded(object sender, EventArgs e)
            {
                var station = control.CurrentLoggingStation;
                // The epochs are copied once, so the last epoch and the count below come from the
                // same snapshot. No current station, or no epochs yet, means nothing is queued.
                var epochs = station?.EpochsThisStation.ToList();
                if (epochs == null || epochs.Count == 0)
                {
                    return;
                }
                pending.Enqueue(control.GetState(epochs.Last(), epochs.Count));
                // One release per queued state. Because the inner loop drains everything, a later
                // wait can wake to an empty queue, and it simply waits again.
                signal.Release();
            }

            // Subscribing before the loop starts means no load that completes after this point is
            // missed.
            cal.DataLoadingComplete += OnLoaded;
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    // On cancellation WaitAsync throws OperationCanceledException, which is caught
                    // below and ends the stream normally.
                    await signal.WaitAsync(context.CancellationToken);
                    while (pending.TryDequeue(out var state))
                    {
                        await responseStream.WriteAsync(state);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Unsubscribing ends the handler's work for this stream; without it the
                // calibration would keep calling the handler after the stream has ended.
                cal.DataLoadingComplete -= OnLoaded;
            }
        }

        /// <summary>
        /// Every second, the latest reading of each sensor that the calibration's data observer
        /// holds; readings not yet received are left out of the message.
        /// </summary>
        public override async Task MonitorRawData(StateRequest request, IServerStreamWriter<RawDataReply> responseStream, ServerCallContext context)
        {
            var control = FindControl(request.CalId);
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    // The observer is read again on every pass. While it is null no message is
                    // sent, but the loop keeps polling.
                    var observer = control.DataObserver;
                    if (observer != null)
                    {
                        // Each reading that is still null stays null, which leaves its field unset
                        // in the message.
                        var reply = new RawDataReply
                        {
                            Geo2D = observer.LastGeographic2d?.ToDto(),
                            Elevation = observer.LastElevation?.ToDto(),
                            Heading = observer.LastHeading?.ToDto(),
                            PitchRoll = observer.LastPitchRoll?.ToDto(),
                            Usbl = observer.LastUsbl?.ToDto()
                        };
                        await responseStream.WriteAsync(reply);
                    }
                    // The delay observes the cancellation token, so a cancel during the wait
                    // throws and ends the stream without waiting out the interval.
                    await Task.Delay(RawDataInterval, context.CancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        #endregion

        #region Station data

        /// <summary>
        /// The archive rows of one observation type that the station's sessions hold for the
        /// configured data source, between the request's times.
        /// </summary>
        private async Task<List<T>> QueryStationAsync<T>(StationDataRequest request, Func<UsblCalibration, Guid> dataSourceId,
            Func<IQueryableDataService, ObservationFilterDefinition, Task<List<T>>> query)
        {
            // The station is looked up in the calibration's config list, not among its station
            // data. An unknown one throws NotFound.
            var cal = FindCalibration(request.CalId);
            var stationConfig = cal.Config.StationDataConfigList.FirstOrDefault(s => s.Id == request.StationId)
                                ?? throw new RpcException(new Status(StatusCode.NotFound, $"No station {request.StationId}"));
            // The selector picks which system's data source Guid applies, so the same routine
            // serves USBL, reference, elevation, heading and pitch-roll data.
            var id = dataSourceId(cal);
            // The request's CalId is used as the database id, matching how FindCalibration locates
            // the calibration.
            using (var dataService = service.DatabaseService.CreateDataService(request.CalId))
            {
                var dataSourceIds = new List<int>();
                // For each session, the archive rows whose DataSourceId equals the Guid are kept.
                // Example: sessions 3 and 4 whose matching rows have ids 11 and 17 give
                // DataSourceIds [11, 17].
                foreach (var sessionId in stationConfig.SessionId)
                {
                    var dataSources = await dataService.GetDataSourcesAsync(sessionId);
                    dataSourceIds.AddRange(dataSources.Where(s => s.DataSourceId == id).Select(s => s.Id));
                }
                var filter = new ObservationFilterDefinition
                {
                    FilterByTime = true,
                    StartTime = request.StartTime.ToDateTime(),
                    EndTime = request.EndTime.ToDateTime(),
                    TimeStampLimits = request.TimeStampLimits.FromDto(),
                    AsTracking = false,
                    DataSourceIds = dataSourceIds
                };
                // The query is awaited inside the using block; returning its task unawaited would
                // dispose the data service while the query could still be running.
                return await query(dataService, filter);
            }
        }

        /// <summary>
        /// Only fixes of the requested beacon codes are answered.
        /// </summary>
        public override async Task<UsblObservationsReply> GetUsblDataObservations(StationDataRequest request, ServerCallContext context)
        {
            // The USBL query goes through the data service's Context rather than
            // GetObservationsAsync, unlike the other observation types.
            var data = await QueryStationAsync(request, s => s.UsblSystemDataSourceId, (ds, f) => ds.Context.GetUsblObservations(f));
            var reply = new UsblObservationsReply();
            // Beacon codes are filtered in memory after the archive query. An empty BeaconCodes
            // list therefore returns no observations.
            reply.Observations.AddRange(data.Where(s => request.BeaconCodes.Contains(s.Obs.Code)).Select(s => s.ToDto()));
            return reply;
        }

        public override async Task<Geographic2DObservationsReply> GetGeographic2DObservations(StationDataRequest request, ServerCallContext context)
        {
            // Archive rows are turned into observations and then into messages, one for one, with
            // no further filtering.
            var data = await QueryStationAsync(request, s => s.ReferenceSystemDataSourceId, (ds, f) => ds.GetObservationsAsync<Geographic2DObs>(f));
            var reply = new Geographic2DObservationsReply();
            reply.Observations.AddRange(data.Select(s => s.ToObs().ToDto()));
            return reply;
        }

        public override async Task<ElevationObservationsReply> GetElevationObservations(StationDataRequest request, ServerCallContext context)
        {
            var data = await QueryStationAsync(request, s => s.ElevationSystemDataSourceId, (ds, f) => ds.GetObservationsAsync<ElevationObs>(f));
            var reply = new ElevationObservationsReply();
            reply.Observations.AddRange(data.Select(s => s.ToObs().ToDto()));
            return reply;
        }

        public override async Task<HeadingObservationsReply> GetHeadingobservations(StationDataRequest request, ServerCallContext context)
        {
            var data = await QueryStationAsync(request, s => s.HeadingSystemDataSourceId, (ds, f) => ds.GetObservationsAsync<HeadingObs>(f));
            var reply = new HeadingObservationsReply();
            reply.Observations.AddRange(data.Select(s => s.ToObs().ToDto()));
            return reply;
        }

        public override async Task<PitchRollObservationsReply> GetPitchRollObservations(StationDataRequest request, ServerCallContext context)
        {
            var data = await QueryStationAsync(request, s => s.PitchRollSystemDataSourceId, (ds, f) => ds.GetObservationsAsync<PitchRollObs>(f));
            var reply = new PitchRollObservationsReply();
            reply.Observations.AddRange(data.Select(s => s.ToObs().ToDto()));
            return reply;
        }

        #endregion
    }
}
