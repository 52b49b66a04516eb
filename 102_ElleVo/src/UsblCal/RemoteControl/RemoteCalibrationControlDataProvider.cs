/*
 * Keeps a local calibration view in step with a remote USBL calibration service over gRPC. The
 * constructor starts two background loops. One reads a server stream and reloads data for the
 * current station on each write notification. The other polls status every five seconds, mirrors
 * the remote logging state, and restarts the stream once it ends. Start and stop send commands to
 * the service and then poll, so the cached state follows the server. Dispose cancels the shared
 * token that both loops watch.
 */
using ElleVo.UsblCal.Models;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.PositionAverage.Models;

namespace ElleVo.UsblCal.RemoteControl
{
    internal class RemoteCalibrationControlDataProvider : ICalibrationControlDataProvider, IDisposable
    {
        private readonly RemoteUsblCal.RemoteUsblCalClient client;
        private readonly UsblCalControlConfig controlConfig;
        private readonly IUsblCalDataObserver DataObserver;
        private readonly int calDatabaseId;
        private readonly ILoadData loader;
        /// <summary>
        /// One token source is shared by the stream and the poll, so cancelling it in Dispose stops
        /// both.
        /// </summary>
        private CancellationTokenSource? cts;

        private readonly Task statusPeriodicTask;
        /// <summary>
        /// Not readonly because the poll loop replaces it with a new stream task when the old one
        /// completes.
        /// </summary>
        private Task monitorTask;
        private bool canStartLogging;

        public RemoteCalibrationControlDataProvider(RemoteUsblCal.RemoteUsblCalClient client, UsblCalControlConfig controlConfig, int databaseId, ILoadData loader, IDataObserverFactory dataObserverFactory)
        {
            this.calDatabaseId = databaseId;
            this.client = client;
            this.controlConfig = controlConfig;
            this.loader = loader;
            this.DataObserver = dataObserverFactory.Create(databaseId, controlConfig);
            cts = new CancellationTokenSource();
            // Assigned before the poll starts, because the poll reads monitorTask after its first
            // delay.
            monitorTask = MonitorAsync();
            statusPeriodicTask = PollForStatusAsync(TimeSpan.FromSeconds(5), cts.Token);
        }

        public void Dispose()
        {
            DataObserver.Dispose();
            cts?.Cancel();
        }

        public async Task PollForStatus()
        {
            
        }

        public async Task PollForStatusAsync(TimeSpan interval, CancellationToken cancellationToken)
        {
            // start with interval
            while (true)
            {
                try
                {
                    // Wait for the interval...
                    await Task.Delay(interval, cancellationToken);
                    // Do stuff!
                    await GetStatusAsync();
                    // The cancellation check keeps a disposed provider from opening a new stream.
                    if (monitorTask.IsCompleted && !cancellationToken.IsCancellationRequested)
                    {
                        if (monitorTask.IsFaulted)
                            Trace.WriteLine("Data notification stream ended: " + monitorTask.Exception?.GetBaseException().Message);
                        monitorTask = MonitorAsync();
                    }

                }
                catch (TaskCanceledException)
                {
                    // Any TaskCanceledException raised inside the try ends polling for good, not
                    // only one raised by the delay.
                    break;
                }
                catch (Exception)
                {
                    // back off by doubling the interval while it is below 30 seconds
                    if (interval < TimeSpan.FromSeconds(30))
                        interval = TimeSpan.FromSeconds(interval.TotalSeconds * 2);

                    // No throw here...
                }
            }
        }

        private async Task GetStatusAsync()
        {
            var remote = await client.GetStatusAsync(new StateRequest() { CalId = calDatabaseId });
            // On the first poll, the cache holds false and the default logging state, so any other
            // remote value forces a full load.
            bool shouldQuery = this.canStartLogging != remote.CanStartLogging || LoggingState != remote.LoggingState;
            // if the remote server says it can log, it still may be logging from last time.
            // make sure that we are logged from the last time...
            if (shouldQuery)
            {
                // If the load fails, the cache is left unchanged, so the mismatch persists and the
                // next poll tries the load again.
                if (!await TryLoadFullCalAsync())
                    return;
            }

            LoggingState = remote.LoggingState;
            this.canStartLogging = remote.CanStartLogging;
        }

        public async Task LoadFullCalAsync()
        {
            await TryLoadFullCalAsync();
        }

        private async Task<bool> TryLoadFullCalAsync()
        {
            try
            {
                // we just pass an empty progress long chain down, silent-ish load
                IProgress<string> progress = new Progress<string>();
                // Passes a null station, unlike LoadDataAsync, which passes the current logging
                // station.
                await loader.LoadData(progress, default, null, LoadDataOptions.RealtimeLoading);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error loading full cal: {ex.Message}");
                return false;
            }
        }

        public async Task MonitorAsync()
        {
            var stateRequest = new StateRequest
            {
                CalId = calDatabaseId
            };

            // The using disposes the call when the stream ends or throws. A cancelled token makes
            // MoveNext throw, which ends this task.
            using var response = client.OnDataWrittenToDatabase(stateRequest, cancellationToken: cts.Token);
            while (await response.ResponseStream.MoveNext(cts.Token))
            {
                var current = response.ResponseStream.Current;
                try
                {
                    // Each notification triggers a reload. Errors are logged, and the loop keeps
                    // reading.
                    await LoadDataAsync();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error loading usbl cal data on notifcation from server" + ex.Message);
                }
            }
        }

        private async Task LoadDataAsync()
        {
            var progress = new Progress<string>();

            // With no station selected, notifications cause no load.
            if (CurrentLoggingStation != null)
            {
                await loader.LoadData(progress, default, CurrentLoggingStation, LoadDataOptions.RealtimeLoading);
            }
        }

        public async Task StartLoggingSession(StationData station)
        {
            if (station == null)
                throw new ArgumentException("null station");

            // Local state is set before the remote call. If StartCollectionAsync throws, the
            // station and the Logging state remain set until a later poll reconciles them.
            this.CurrentLoggingStation = station;

            LoggingState = LoggingStates.Logging;

            await client.StartCollectionAsync(new StartInfo
            {
                CalId = calDatabaseId,
                SenderName = Common.Config.StationName,
                StationId = station.Id
            });

            // LoggingState was just set locally, so if the server reports a different state, this
            // poll runs a full load before copying it.
            await GetStatusAsync();
        }

        public bool CanStartLogging(StationData station)
        {
            // Returns the last polled flag whatever station is passed.
            return canStartLogging;
        }

        public async Task StopLoggingSession(StopLoggingMethod reason)
        {
            // Refreshing first makes CanStopLogging reflect the server's current state.
            await GetStatusAsync();
            if (CanStopLogging())
            {
                await client.StopCollectionAsync(new StopInfo
                {
                    CalId = calDatabaseId,
                    SenderName = Common.Config.StationName,
                });
                if (CurrentLoggingStation != null)
                    await CurrentLoggingStation.ClearActiveSessionAsync();
                // The state is derived from the stop reason. The poll that follows can overwrite
                // it with the server's state.
                LoggingState = PositionFixControl.StateFromReason(reason);
            }

            await GetStatusAsync();
        }



        public bool CanStopLogging()
        {
            return LoggingState == LoggingStates.Logging;
        }

        public LoggingStates LoggingState { get; private set; }
        public StationData? CurrentLoggingStation { get; private set; }
        public string LoggingMessage
        {
            get
            {
                // Checks run in order, and Logging wins. With AutoStop on and AutoStopCount 100,
                // 101 epochs give the count-reached message, while 100 epochs give NOT LOGGING.
                if (LoggingState == LoggingStates.Logging)
                    return "LOGGING";
                else if (CurrentLoggingStation == null)
                    return "NO STEP SELECTED";
                else if (controlConfig.AutoStop == true && CurrentLoggingStation.NumberOfEpochs > controlConfig.AutoStopCount)
                    return "STOPPED, OBS COUNT REACHED";
                else
                    return "NOT LOGGING";
            }
        }
    }
}
