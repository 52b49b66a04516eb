/*
 * Runs as a background service that reads one input data source, found by Config.DataSourceId.
 * Each incoming observation is checked for staleness, passed to the derived ProcessNewObservation
 * for correction, buffered in RecentData, published as raw and corrected values, and raised
 * through NewObservation. A second loop re-checks the latest observation every half MaxAge, so a
 * feed that goes silent turns stale. IsValid, IsActive, IsStale and Config.IsUsed are mirrored to
 * a status data source, which raises StatusChanged when any of them changes. The owning provider
 * sets PriorityIndex and IsActive and returns accepted values through SetBaseObservation.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Collections;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Services;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;


namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// Provides a raw feed of Observation objects from one physical source.
    /// </summary>
    /// <typeparam name="T">Observation object that has available Lerp interpolation</typeparam>
    /// <typeparam name="TU">Sensor configuration of the source</typeparam>
    public abstract class ObservationSource<T, TU> : BackgroundService, IObservationSource<T, TU>
        where T : Observation, ILerp<T> where TU : SensorConfig
    {
        private readonly DataSource<T> _correctedDataSource;
        private readonly DataSource<T> _rawDataSource;
        private readonly ObservationStatusDataSource _statusDataSource;
        private bool _isValid;
        private bool _isStale;
        private bool _isActive;
        /// <summary>
        /// Created in ExecuteAsync. Until then Name reports "None" and InputDataSource is null.
        /// </summary>
        private EventHandlerChannel<T> _observationChannel;
        private TimeSpan _lastObsTime = TimeSpan.Zero;
        private long _minUpdateInterval = TimeSpan.FromMilliseconds(500).Ticks;
        /// <summary>
        /// Counts every non-null input, including inputs that correction later drops.
        /// </summary>
        private readonly ThroughputCounter _throughputCounter = new ThroughputCounter();

        protected RigidBodyCalculation RigidBodyCalculation { get; }
        protected Microsoft.Extensions.Logging.ILogger Logger => RigidBodyCalculation.Logger;

        /// <summary>
        /// Returning null drops the input. No buffering, publishing or event follows.
        /// </summary>
        public abstract CorrectedObservation<T> ProcessNewObservation(T item);
        public abstract void SetBaseObservation(T value);

        public TU Config { get; protected set; }
        public Guid Id { get; }

        public string Name => _observationChannel?.DataSource.FullName ?? "None";

        public string Description => Name;

        public DataSource InputDataSource => _observationChannel?.DataSource;
        
        public TimeSpan MaxAge => Config.MaxAge;

        public bool IsUsed => Config.IsUsed;

        /// <summary>
        /// Assigned by the provider from the position of the config, with 0 as most preferred.
        /// </summary>
        public int PriorityIndex { get; set; }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                // Only a real change publishes status, which may raise StatusChanged and make the
                // provider choose again, and logs it. The same holds for IsActive and IsStale.
                if (_isValid == value) return;
                _isValid = value;
                _statusDataSource.PublishStatusChanges(TimeController.SystemNow);
                Logger.LogInformation("Observation source {Name} is {State}", Name, _isValid ? "valid" : "invalid");
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value) return;
                _isActive = value;
                _statusDataSource.PublishStatusChanges(TimeController.SystemNow);
                Logger.LogInformation("Observation source {Name} is {State}", Name, _isActive ? "active" : "not-active");
            }
        }

        public bool IsStale
        {
            get => _isStale;
            set
            {
                if (_isStale == value) return;
                _isStale = value;
                _statusDataSource.PublishStatusChanges(TimeController.SystemNow);
                Logger.LogInformation("Observation source {Name} is {State}", Name,
                    _isStale ? "stale" : "no longer stale");
            }
        }

        public DataSource DataSource { get; }

        public DataSource ComparisonDataSource { get; }

        public FixedSizeCircularQueue<CorrectedObservation<T>> RecentData { get; }

        public CorrectedObservation<T> CurrentObservation
        {
            get
            {
                if (RecentData.Count <= 0) return null;
                return RecentData.PeekLast();
            }
        }

        public T BaseObservation { get; protected set; }

        protected ObservationSource(RigidBodyCalculation rigidBodyCalculation, TU config)
        {
            RigidBodyCalculation = rigidBodyCalculation;
            Config = config;
            // The observation type name is part of the id, so two source types on the same
            // DataSourceId get different ids.
            Id = GuidUtility.Create(rigidBodyCalculation.Id, $"{Config.DataSourceId}-{typeof(T).Name}");
            
            DataSource = DataSourceFactory.Create(this);
            _correctedDataSource = DataSource.AddChild<T>("Corrected", "Corrected", "Observation with translation and/or C-O applied.");
            _rawDataSource = DataSource.AddChild<T>("Raw", "Raw", "Incoming observation with no corrections applied");
            ComparisonDataSource = DataSource.AddChild("Comparison", "Comparison");
            _statusDataSource = new ObservationStatusDataSource(this);
            DataSource.AddChild(_statusDataSource);

            // The capacity is fixed here from the first config. UpdateConfig does not resize
            // RecentData.
            RecentData = new FixedSizeCircularQueue<CorrectedObservation<T>>(config.BufferSize);
        }

        public void UpdateConfig(TU config)
        {
            // An equal config does nothing. ApplyConfig runs before Config is replaced, so
            // overrides can compare the old Config with the new argument.
            if (Config.Equals(config)) return;
            ApplyConfig(config);
            Config = config;
        }

        protected virtual void ApplyConfig(TU config)
        {
        }

        protected void ProcessObservation(T item)
        {
            if (item == null) 
                return;
            
            _throughputCounter.Increment();
            // Staleness is judged on the raw input's SystemTime, before correction.
            UpdateIsStale(item);
            var observation = ProcessNewObservation(item);
            if (observation == null) 
                return;
            // The item is buffered before NewObservation fires, so CurrentObservation already
            // returns it while handlers run.
            RecentData.AddLast(observation);
            _correctedDataSource.Publish(observation.Corrected);
            _rawDataSource.Publish(observation.Observed);
            NotifyNewObservation(observation);
            _lastObsTime = observation.SystemTime;
            // Status changes are stamped with the observation's time, not the clock.
            _statusDataSource.PublishStatusChanges(observation.SystemTime);
        }

        protected virtual void UpdateIsStale(T observation)
        {
            if (observation == null) return;
            // The comparison is strict. With MaxAge at 2 s, an observation 3 s old is stale, and
            // one exactly 2 s old is not.
            IsStale = TimeController.SystemNow - observation.SystemTime > MaxAge;
        }

        public event EventHandler<EventArgs> StatusChanged;
        public void NotifyStatusChanged()
        {   
            // A local copy is taken so an unsubscribe between the check and the call cannot leave
            // the invoke with a null handler.
            var handler = StatusChanged;
            if (handler == null) return;
            try
            {
                handler(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // don't kill app over notification failure
            }
        }

        #region Observation Processing

        public event EventHandler<Common.Events.EventArgs<CorrectedObservation<T>>> NewObservation;

        /// <summary>
        /// When new data comes in, it is passed on using this call.
        /// This event is publicly available and calls any handlers attached to the event.
        /// </summary>
        private void NotifyNewObservation(CorrectedObservation<T> item)
        {
            try
            {
                NewObservation?.Invoke(this, new Common.Events.EventArgs<CorrectedObservation<T>>(item));
            }
            catch (Exception ex)
            {
                // don't kill app over notification failure
            }
        }

        #endregion

        #region Execution

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // If the data source is not found and the source is not simulated, the service returns
            // and never delivers observations. A simulated source starts its simulation, and the
            // channel below is still attached to the returned data source.
            var dataSource = RealTimeObservationService.FindDataSource<T>(Config.DataSourceId);
            if (dataSource == DataSource<T>.None)
            {
                if (this is not ISimulatedObservationSource simulatedObservationSource)
                {
                    return;
                }

                _ = Task.Run(() => simulatedObservationSource.ExecuteSimulationAsync(stoppingToken), stoppingToken);
            }

            _observationChannel = new EventHandlerChannel<T>(dataSource, 100);
            _ = Task.Run(async () =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    // The check period is half of MaxAge in whole milliseconds. For example,
                    // MaxAge 1000 ms gives a 500 ms period.
                    await Task.Delay((int)Config.MaxAge.TotalMilliseconds / 2, stoppingToken);
                    try
                    {
                        // Only the newest buffered observation is checked, so nothing happens
                        // before the first observation arrives.
                        var obs = CurrentObservation;
                        if (obs != null)
                        {
                            UpdateIsStale(obs.Observed);
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        // consume and keep going
                    }
                }
                
            }, stoppingToken);
            
            
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // A false result means the channel will deliver no more items, so reading
                    // ends.
                    if (!await _observationChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false)) break;

                    // consume all pending events
                    while (_observationChannel.Reader.TryRead(out var observation))
                    {
                        // All pending items are drained in one pass before waiting again.
                        ProcessObservation(observation);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop. Any other exception is logged and reading
                    // continues.
                    break;
                }
                catch (Exception exception)
                {
                    Logger.LogError(exception, "Observation source error", Name);
                }
            }

            // Runs once the read loop has exited by any path.
            _observationChannel.Dispose(); // stop the observation channel
        }

        #endregion
    }
}
