/*
 * Connects a calibration control to a local on-demand database service. Starting a session opens
 * an on-demand data service over the observer's data sources, names the database session after the
 * current station, marks it active on that station, saves the calibration, and subscribes to the
 * station's new-data events. Stopping runs the reverse: unsubscribe, stop the service, clear the
 * active session, save, and then set the state from the stop reason. While a station is current,
 * each database-write notification triggers a realtime load of that station's data. With auto-stop
 * configured, each new-data event compares the station's epoch count with the limit and stops the
 * session once it is reached.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.Geodetics;
using ElleVo.ResourceLibrary;
using ElleVo.PositionAverage.Models;
using ElleVo.RemoteControl.Grpc;
using ElleVo.NavViewCore.Observations;
using UsblReference = ElleVo.NavViewCore.Observations.UsblReference;
using UsblObsWithEx = ElleVo.UsblCal.Models.UsblObsWithEx;
using UsblObsEx = ElleVo.DataArchive.DataModels.UsblObsEx;
using UsblObs = ElleVo.DataArchive.DataModels.UsblObs;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Local data provider for UsblCalControl - default implementation.
    /// </summary>
    class LocalCalibrationControlDataProvider : ICalibrationControlDataProvider, IDisposable
    {
        readonly IOnDemandDatabaseService databaseService;
        readonly int databaseId;
        readonly UsblCalControlConfig controlConfig;

        /// <summary>
        /// Built from the calibration's own DatabaseId, which is separate from the databaseId field
        /// passed to the database service.
        /// </summary>
        readonly IUsblCalDataObserver DataObserver;
        readonly IUsblCalibrationPersistence cal;
        readonly ILoadData loader;

        /// <summary>
        /// Replaced on each StartLoggingSession and handed back to the service in
        /// StopLoggingSession; null until logging first starts.
        /// </summary>
        IOnDemandDataService onDemandDataService;
#pragma warning disable CS0067
        /// <summary>
        /// Raised only through NotifyLoggingStateChanged; the state changes made in
        /// StartLoggingSession and StopLoggingSession do not raise it.
        /// </summary>
        public event EventHandler<EventArgs> LoggingStateChanged;
#pragma warning restore CS0067
        public LocalCalibrationControlDataProvider(UsblCalControlConfig controlConfig, IUsblCalibrationPersistence cal,
            ILoadData loader, IDataObserverFactory dataObserverFactory,
            int databaseId, IOnDemandDatabaseService databaseService)
        {
            this.controlConfig = controlConfig;
            this.cal = cal;
            this.loader = loader;
            this.databaseId = databaseId;
            DataObserver = dataObserverFactory.Create(cal.DatabaseId, controlConfig);
            this.databaseService = databaseService;
            // Stays subscribed until Dispose, so realtime loading follows database writes for the
            // whole lifetime of the provider.
            databaseService.DataWrittenToDatabase += OnDataWrittenToDatabase;
        }

        public async Task StartLoggingSession(StationData station)
        {
            if (station == null)
            {
                throw new ArgumentException("null station");
            }

            CurrentLoggingStation = station;
            // The state is set to Logging before the service call is awaited, so CanStartLogging
            // already returns false while the service is starting.
            LoggingState = LoggingStates.Logging;
            onDemandDataService = 
                await databaseService.StartOnDemandServiceAsync(DataObserver.DataSources, TimeSpan.FromSeconds(0.1), databaseId, false);
            var session = onDemandDataService.Session;
            // Without a session the station gets no active session id, but the calibration is
            // still saved and the new-data handler still attached.
            if (session != null)
            {
                session.Name = CurrentLoggingStation.Name;
                session.Description = CurrentLoggingStation.Description;
                CurrentLoggingStation.SetActiveSession(session.Id);

            }

            // important to do this AFTER setting the active session so the config is persistet properly
            await cal.SaveAsync();
            // Attached last, so auto-stop checks run only once the session is set up and saved.
            station.NewData += OnNewData;
        }

        /// <summary>
        /// A null station falls back to CurrentLoggingStation. With auto-stop on, e.g.
        /// AutoStopCount 50: a station with 49 epochs can start unless already logging, while one
        /// with 50 can start only in the LoggingStopped state.
        /// </summary>
        public bool CanStartLogging(StationData station)
        {
            if (station == null)
            {
                station = CurrentLoggingStation;
            }

            if (controlConfig.AutoStop && station != null)
            {
                if (controlConfig.AutoStop && station.EpochsThisStation.Count() < controlConfig.AutoStopCount)
                {
                    return DataObserver != null && LoggingState != LoggingStates.Logging;
                }

                return LoggingState == LoggingStates.LoggingStopped;
            }

            return DataObserver != null && LoggingState != LoggingStates.Logging;
        }

        /// <summary>
        /// Expects CurrentLoggingStation and the on-demand service set by StartLoggingSession.
        /// </summary>
        public async Task StopLoggingSession(StopLoggingMethod reason)
        {
            CurrentLoggingStation.NewData -= OnNewData;
            await databaseService.StopServiceAsync(true, onDemandDataService);
            await CurrentLoggingStation.ClearActiveSessionAsync();

            // important to do this AFTER clearing the active session so the config is persistet properly
            await cal.SaveAsync();

            LoggingState = PositionFixControl.StateFromReason(reason);
        }

        /// <summary>
        /// Example: AutoStopCount 20, and the event that brings NumberOfEpochs to 20 stops the
        /// session, blocking on the async stop.
        /// </summary>
        void OnNewData(object sender, EventArgs e)
        {
            if (controlConfig.AutoStop && CurrentLoggingStation.NumberOfEpochs >= controlConfig.AutoStopCount)
            {
                StopLoggingSession(StopLoggingMethod.StopAllStationsForReduction).Wait();
            }
        }

        public bool CanStopLogging()
        {
            return LoggingState == LoggingStates.Logging;
        }

        public LoggingStates LoggingState { get; private set; }
        public StationData CurrentLoggingStation { get; set; }

        /// <summary>
        /// Checked in order: logging, then no station, then a count strictly above AutoStopCount,
        /// then the fallback text.
        /// </summary>
        public string LoggingMessage
        {
            get
            {
                if (LoggingState == LoggingStates.Logging)
                {
                    return "LOGGING";
                }

                if (CurrentLoggingStation == null)
                {
                    return "NO STEP SELECTED";
                }

                if (controlConfig.AutoStop && CurrentLoggingStation.NumberOfEpochs > controlConfig.AutoStopCount)
                {
                    return "STOPPED, OBS COUNT REACHED";
                }

                return "NOT LOGGING";
            }
        }
        public void NotifyLoggingStateChanged()
        {
            // Copied to a local so the handler cannot become null between the check and the call.
            var loggingStateChanged = LoggingStateChanged;
            if (loggingStateChanged != null)
            {
                try
                {
                    loggingStateChanged(this, EventArgs.Empty);
                }
                catch
                {
                    // ignored, we don't want this to throw because the calibration is also getting this request
                    // and we tolerate when the calibration fails (happens when we are not using the database being calibrated)
                }
            }
        }

        void OnDataWrittenToDatabase(object sender, EventArgs e)
        {
            var progress = new Progress<string>();
            // Ignored when no station is current; otherwise that station's data is reloaded in
            // realtime mode.
            if (CurrentLoggingStation != null)
            {
                loader.LoadData(progress, default, CurrentLoggingStation, 
                    LoadDataOptions.RealtimeLoading);
            }
        }

        public void Dispose()
        {
            // Detaches from the database service before disposing the observer, so no further
            // write notifications reach this instance.
            databaseService.DataWrittenToDatabase -= OnDataWrittenToDatabase;
            DataObserver?.Dispose();
        }
    }
}
