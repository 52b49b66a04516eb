/*
 * Turns a stream of 2D positions into timed events, one each time the source passes a fixed
 * multiple of distance along a route. The latest velocity and acceleration samples are kept in
 * fields and read by a background loop that drains the position channel. For each position the
 * loop projects it onto the route of the linked point-to-route guidance and predicts how long it
 * will take to reach the next interval multiple. It then re-arms a one-shot timer, whose callback
 * publishes the event from the stored State. OnLoaded or UpdateConfig must run ApplyConfig before
 * any processing starts, and Unload releases the timer, observers and channel.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Trigger.ViewModels;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Geodetics.Extensions;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;

namespace ElleVo.Calculations.Trigger
{
    class RouteDistanceTriggerCalc : ICalculation
    {
        /// <summary>
        /// Written into the "Type" attribute by ToXElement.
        /// </summary>
        internal static readonly string CalculationType = "RouteDistanceTrigger";
        internal static readonly string CalculationTypeDisplayName = "Route Distance Trigger";
        internal static readonly string CalculationDescription = "Generates an event when the position source has travelled a specified distance along a route";

        /// <summary>
        /// Both observers only copy each new sample into _linearVelocityObservation or
        /// _linearAccelerationObservation; DoUpdate reads whichever sample is latest when a
        /// position arrives.
        /// </summary>
        readonly ObservationObserverEx<LinearVelocityObservation> _linearVelocityObserver;
        readonly ObservationObserverEx<LinearAccelerationObservation> _linearAccelerationObserver;
        readonly ILogger _logger;

        /// <summary>
        /// One-shot timer that fires PublishTrigger. Each accepted update moves its due time, so
        /// while updates keep arriving it fires at the most recent prediction.
        /// </summary>
        readonly Timer _publishTimer;
        readonly DataSource<EventObservation> _eventDataSource;
        readonly DataSource<DistanceObservation> _distanceDataSource;
        readonly DataSource<TimeSpanObservation> _timespanDataSource;
        /// <summary>
        /// Replaced each time ApplyConfig runs with the calculation enabled; the previous channel
        /// is disposed first.
        /// </summary>
        DataSourceChannel<Geographic2DObservation>? _geographicDataSourceChannel;
        /// <summary>
        /// Built from the guidance route by UpdateRoute and read from the background task; it stays
        /// null until a route is found.
        /// </summary>
        RouteTracker? _routeTracker;
        PointToRouteGuidance? _pointToRouteGuidance;
        CancellationTokenSource? _cts;
        LinearVelocityObservation? _linearVelocityObservation;
        LinearAccelerationObservation? _linearAccelerationObservation;

        /// <summary>
        /// State starts Invalid, so PublishTrigger publishes nothing until DoUpdate stores a valid
        /// state.
        /// </summary>
        public RouteDistanceTriggerCalc(Guid id, UserGuidanceService guidanceService, ILogger logger)
        {
            Id = id;
            GuidanceService = guidanceService;
            _logger = logger;
            Config = new RouteDistanceTriggerConfig();
            State = CalculationState.Invalid;
            DataSource = DataSourceFactory.Create(this);
            _eventDataSource = DataSource.AddChild<EventObservation>("Trigger", "Event");
            _distanceDataSource = DataSource.AddChild<DistanceObservation>("DistanceToNextEvent", "Distance To Next Event");
            _timespanDataSource = DataSource.AddChild<TimeSpanObservation>("TimeToNextEvent", "Time To Next Event");
            TextItem = null;
            ViewModelFactory = new RouteDistanceTriggerCalcViewModelFactory(this);

            _linearVelocityObserver = new ObservationObserverEx<LinearVelocityObservation>(OnLinearVelocityObservation);
            _linearAccelerationObserver = new ObservationObserverEx<LinearAccelerationObservation>(OnLinearAccelerationObservation);
            // An infinite due time and period leave the timer disabled until DoUpdate calls
            // Change.
            _publishTimer = new Timer(PublishTrigger, null,
                Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Only sets the name on the current Config; it neither applies the config nor raises
        /// ConfigChanged.
        /// </summary>
        public RouteDistanceTriggerCalc WithName(string name)
        {
            Config.Name = name;
            return this;
        }

        /// <summary>
        /// Stores the whole Config as JSON text in a ConfigJson child, so adding config properties
        /// needs no change to the XML layout. Id is written as an attribute, but FromXElement reads
        /// only ConfigJson.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var jsonStr = JsonConvert.SerializeObject(Config);
            var xe = new XElement(name);
            xe.Add(
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id));
            xe.Add(new XElement("ConfigJson", jsonStr));
            return xe;
        }

        public void FromXElement(XElement element)
        {
            ApplyConfig(element);
        }

        /// <summary>
        /// Applies and stores the deserialized config without raising ConfigChanged, unlike
        /// UpdateConfig.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            var config = JsonConvert.DeserializeObject<RouteDistanceTriggerConfig>((string)element.Element("ConfigJson")!);
            ApplyConfig(config);
            // Config is assigned after ApplyConfig; the IsEnabled test inside ApplyConfig reads the
            // config being applied.
            Config = config;
        }

        public DataSource<EventObservation> EventDataSource => _eventDataSource;
        public DataSource<DistanceObservation> DistanceDataSource => _distanceDataSource;
        public DataSource<TimeSpanObservation> TimeSpanDataSource => _timespanDataSource;

        internal UserGuidanceService GuidanceService { get; }
        public RouteDistanceTriggerConfig Config { get; private set; }
        public CalculationState State { get; private set; }
        public Color Color { get; set; }
        public DataSource DataSource { get; }
        public TextItem? TextItem { get; }
        public ICalculationViewModelFactory ViewModelFactory { get; }
        public Guid Id { get; }
        public string Name => Config.Name;
        public string Description => string.Empty;

        public event EventHandler? ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs>? StateChanged;
        /// <summary>
        /// Handler exceptions are swallowed, so a failing subscriber cannot interrupt DoUpdate
        /// before it re-arms the timer and publishes distance and time.
        /// </summary>
        void NotifyCalculationStateChanged(CalculationState state)
        {
            try
            {
                StateChanged?.Invoke(this, state);
            }
            catch
            {
                // ignored
            }
        }

        public void Load()
        {
        }

        /// <summary>
        /// Re-applies the stored config, which resolves data sources and the guidance calculation
        /// and starts the position loop if enabled.
        /// </summary>
        public void OnLoaded()
        {
            ApplyConfig(Config);
        }

        /// <summary>
        /// After this the timer is disposed, so it can no longer fire PublishTrigger.
        /// </summary>
        public void Unload()
        {
            _publishTimer?.Dispose();
            _linearVelocityObserver.Dispose();
            _linearAccelerationObserver.Dispose();
            _geographicDataSourceChannel?.Dispose();
        }

        public void OnUnloaded()
        {
        }

        /// <summary>
        /// The running loop reads Config on every update, so interval, run-in and run-out values
        /// from the new config take effect once the assignment below completes.
        /// </summary>
        public void UpdateConfig(RouteDistanceTriggerConfig routeDistanceTriggerConfig)
        {
            ApplyConfig(routeDistanceTriggerConfig);
            Config = routeDistanceTriggerConfig;
            NotifyConfigChanged();
        }

        /// <summary>
        /// Each call rebinds the velocity and acceleration observers. The guidance lookup runs
        /// again only when its id changes or no guidance was found before. Any running position
        /// loop is cancelled, and a new one is started only when the config is enabled.
        /// </summary>
        void ApplyConfig(RouteDistanceTriggerConfig config)
        {
            _linearVelocityObserver.DataSource = RealTimeObservationService.FindDataSource<LinearVelocityObservation>(config.LinearVelocityDataSourceId);
            _linearAccelerationObserver.DataSource = RealTimeObservationService.FindDataSource<LinearAccelerationObservation>(config.LinearAccelerationDataSourceId);

            // Unsubscribing before replacing the guidance stops the old route's config changes
            // from rebuilding the tracker.
            if (_pointToRouteGuidance == null || _pointToRouteGuidance.Id != config.GuidanceCalculationId)
            {
                if (_pointToRouteGuidance != null)
                {
                    _pointToRouteGuidance.ConfigChanged -= OnRouteGuidanceChanged;
                }

                _pointToRouteGuidance = GuidanceService.FindGuidanceCalculationOfType<PointToRouteGuidance>(config.GuidanceCalculationId);
                if (_pointToRouteGuidance != null)
                {
                    _pointToRouteGuidance.ConfigChanged += OnRouteGuidanceChanged;
                }
            }

            // The old loop sees this cancellation at its next WaitToReadAsync and exits, so at
            // most one loop stays active after a re-apply.
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }

            // Runs even when disabled, so a route change is picked up before processing is
            // re-enabled.
            UpdateRoute();

            if (config.IsEnabled)
            {
                _cts = new CancellationTokenSource();
                _geographicDataSourceChannel?.Dispose();
                _geographicDataSourceChannel = DataSourceChannel<Geographic2DObservation>.CreateBounded(
                    RealTimeObservationService.FindDataSource<Geographic2DObservation>(config.Geographic2DDataSourceId),
                    1, // Minimal backlog
                    true,
                    true);

                // This is a long-running task, accept that the task might be lost when we are disabled
                Process(_geographicDataSourceChannel.Reader, _cts.Token);
            }
        }

        /// <summary>
        /// When there is no guidance, or its ToItem is not a route, the existing tracker, if any,
        /// is kept rather than cleared.
        /// </summary>
        private void UpdateRoute()
        {
            if (_pointToRouteGuidance?.ToItem is not IGuidanceRoute route)
            {
                return;
            }
            _routeTracker = new RouteTracker(route.Segments);
        }

        /// <summary>
        /// Raised by the guidance calculation's ConfigChanged so the tracker follows route edits.
        /// </summary>
        void OnRouteGuidanceChanged(object? sender, EventArgs e)
        {
            UpdateRoute();
        }

        /// <summary>
        /// Fire-and-forget: the task is not stored, and it ends on cancellation, when the channel
        /// reports completion, or after logging the first unexpected exception. Each pass drains
        /// every available position with TryRead before awaiting more.
        /// </summary>
        void Process(ChannelReader<Geographic2DObservation> input, CancellationToken token)
        {
            Task.Run(async () =>
                {
                    _logger.LogDebug("Processing positions");
                    try
                    {
                        while (true)
                        {
                            while (input.TryRead(out var obs))
                            {
                                // Retried on every position, so a route that appears after
                                // enabling is picked up without a re-apply.
                                if (_routeTracker == null)
                                {
                                    UpdateRoute();
                                }

                                // Positions are dropped while no route exists.
                                if (_routeTracker == null)
                                {
                                    continue;
                                }
                                DoUpdate(obs, _linearVelocityObservation, _linearAccelerationObservation);
                            }

                            if (!await input.WaitToReadAsync(token).ConfigureAwait(false))
                            {
                                break;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Route distance trigger error");
                    }

                    _logger.LogDebug("Processing complete");
                },
                token);
        }

        /// <summary>
        /// Written by PublishTrigger on the timer thread and copied into each new CalculationState
        /// by DoUpdate.
        /// </summary>
        private Length _lastPublishedKp = Length.Invalid;
        private DateTime _lastPublishedTimeUtc = DateTime.MinValue;
        /// <summary>
        /// Uses a 5 second lookahead. State is replaced and the timer re-armed only for a valid
        /// state with a positive delay. TimeSpan.MinValue from missing inputs, and a zero or
        /// negative delay, leave the previous schedule running. Any exception, including a missing
        /// guidance calculation, is discarded.
        /// </summary>
        void DoUpdate(Geographic2DObservation geographic2DObs, LinearVelocityObservation? linearVelObs, LinearAccelerationObservation? linearAccObs)
        {
            try
            {
                CalculationState calculationState = new CalculationState
                {
                    LineName = _pointToRouteGuidance!.ToPath ?? "--",
                    LastPublishedKp = _lastPublishedKp,
                    LastPublishTimeUtc = _lastPublishedTimeUtc,
                };

                TimeSpan timeSpan = CalculateTriggerTime(calculationState, geographic2DObs, linearVelObs, linearAccObs, Config.Interval, Config.RunInCount, Config.RunOutCount, Config.RouteDistanceType, _routeTracker!, TimeSpan.FromSeconds(5));

                if (calculationState.IsValid() && timeSpan > TimeSpan.Zero)
                {
                    State = calculationState;
                    // Handlers get a separate instance built from the state, while State keeps the
                    // one PublishTrigger will read.
                    NotifyCalculationStateChanged(new CalculationState(calculationState));
                    _publishTimer.Change(timeSpan, Timeout.InfiniteTimeSpan);
                    _timespanDataSource.Publish(new TimeSpanObservation(TimeController.SystemNow, timeSpan));
                    _distanceDataSource.Publish(new DistanceObservation(TimeController.SystemNow, calculationState.AlongLineDistanceToNextKp));
                }
            }
            catch { }
        }

        /// <summary>
        /// Grid returns the projected station with the forward bearing; True returns the station
        /// and forward azimuth from the true tracking data. Any other value throws, which the
        /// callers' catch blocks absorb.
        /// </summary>
        internal static (Length Station, Angle Bearing) GetStation(IRouteTracker routeTracker, Projected2D position, RouteDistanceType routeDistanceType)
        {
            switch (routeDistanceType)
            {
                case RouteDistanceType.Grid:
                {
                    var trackingData = routeTracker.ProjectToRoute(position);
                    return (trackingData.Station, trackingData.ForwardBearing);
                }
                case RouteDistanceType.True:
                {
                    var trueTrackingData = routeTracker.ProjectToRoute(position).TrueTrackingData;
                    return (trueTrackingData.Station, trueTrackingData.ForwardAzimuth);
                }
                default:
                    throw new NotImplementedException("Distance Grid True selection not implemented");
            }
        }

        /// <summary>
        /// Maps a station and offline offset back to a position, using a geodesic path in True mode
        /// and a projected-to-geographic conversion in Grid mode.
        /// </summary>
        static Geographic2D GetPointOnRoute(IRouteTracker routeTracker, Length station, Length offline, RouteDistanceType routeDistanceType)
        {
            switch (routeDistanceType)
            {
                case RouteDistanceType.Grid:
                    return routeTracker.StationToPointOnRoute(station, offline).ToGeographic2D();
                case RouteDistanceType.True:
                    return routeTracker.StationToPointOnRouteTrue(station, offline, LinePath.Geodesic);
                default:
                    throw new NotImplementedException("Distance Grid True selection not implemented");
            }
        }

        /// <summary>
        /// Uses a local frame at the current position with zero height and zero rotation. The
        /// velocity components are taken as X and Y offsets: d = v·t + ½·a·t², where acceleration
        /// counts only if both components are valid. Example: vx 2 m/s, ax 0.4 m/s², t 5 s gives dx
        /// = 10 + 5 = 15 m.
        /// </summary>
        internal static Geographic3D GetFuturePosition(Geographic2D currentPosition, Speed xVelocity, Speed yVelocity,
            LinearAcceleration? xAcceleration, LinearAcceleration? yAcceleration, TimeSpan futureTime)
        {
            LocalCartesian surfaceBody = new(new Geographic3D(currentPosition, Length.Empty),
                Angle.Empty, Geodesy.Instance.Working.Ellipsoid);
            double dx = xVelocity.MetresPerSecond * futureTime.TotalSeconds;
            double dy = yVelocity.MetresPerSecond * futureTime.TotalSeconds;

            if (xAcceleration is { IsValid: true } && yAcceleration is { IsValid: true })
            {
                dx += 0.5 * xAcceleration.Value.MetresPerSecond2 * futureTime.TotalSeconds *
                      futureTime.TotalSeconds;
                dy += 0.5 * yAcceleration.Value.MetresPerSecond2 * futureTime.TotalSeconds *
                      futureTime.TotalSeconds;
            }

            return surfaceBody.Reverse(new Engineering3D(Length.FromMetres(dx), Length.FromMetres(dy),
                Length.Empty));
        }

        /// <summary>
        /// Rotates the velocity by the line bearing and takes the Y component as the speed along
        /// the line.
        /// </summary>
        internal static Speed GetSpeedAlongLine(LinearVelocity3D linearVelocity3D, Angle bearing)
        {
            var surfaceBodyLinearVelocity = linearVelocity3D.Rotate3D(bearing, Angle.Empty, Angle.Empty);
            var speedAlongLine = surfaceBodyLinearVelocity.Y;
            return speedAlongLine;
        }

        /// <summary>
        /// Calculate the amount of time from now that we will be closest to the next event point
        /// </summary>
        /// <param name="interval">Event interval</param>
        internal static TimeSpan CalculateTriggerTime(CalculationState calculationState,
            Geographic2DObservation? currentGeographic2DObservation,
            LinearVelocityObservation? currentLinearVelocityObservation,
            LinearAccelerationObservation? currentLinearAccelerationObservation,
            Length interval, int runInIntervals, int runOutIntervals, RouteDistanceType routeDistanceType,
            IRouteTracker routeTracker, TimeSpan lookaheadTime)
        {
            // Position, velocity and acceleration each count only if valid and under 2 s old.
            // Position and velocity are both required, while acceleration is optional.
            var observationStaleDuration = TimeSpan.FromSeconds(2);

            if (currentGeographic2DObservation is { Geographic2D: { IsValid: true } } && currentGeographic2DObservation.Age < observationStaleDuration)
            {
                calculationState.CalculationStateFlags |= CalculationStateFlags.Geographic2DValid;
                calculationState.Geographic2DObservation = currentGeographic2DObservation;
            }

            if (currentLinearVelocityObservation != null && currentLinearVelocityObservation.XVelocity.IsValid)
            {
                if (currentLinearVelocityObservation.YVelocity.IsValid && currentLinearVelocityObservation.Age < observationStaleDuration)
                {
                    calculationState.CalculationStateFlags |= CalculationStateFlags.LinearVelocityValid;
                    calculationState.LinearVelocityObservation = currentLinearVelocityObservation;
                }
            }

            if (currentLinearAccelerationObservation != null && currentLinearAccelerationObservation.XAcceleration.IsValid)
            {
                if (currentLinearAccelerationObservation.YAcceleration.IsValid && currentLinearAccelerationObservation.Age < observationStaleDuration)
                {
                    calculationState.CalculationStateFlags |= CalculationStateFlags.LinearAccelerationValid;
                    calculationState.LinearAccelerationObservation = currentLinearAccelerationObservation;
                }
            }

            if (!calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.Geographic2DValid | CalculationStateFlags.LinearVelocityValid))
            {
                return TimeSpan.MinValue;
            }
            // On a reverse route the interval is negated, so stations and distances decrease in
            // the direction of travel.
            var interval2 = routeTracker.IsForward ? interval : interval.Inverse();

            var stationBearing = GetStation(routeTracker, currentGeographic2DObservation.Projected2D, routeDistanceType);
            calculationState.CurrentKp = stationBearing.Station;
            calculationState.LineBearing = stationBearing.Bearing;
            
            
            // Next time on route
            var plus = interval2;
            var clampedIntervalNo = ClampKp(plus, runInIntervals, runOutIntervals, routeTracker.RouteLength, calculationState.CurrentKp);
            calculationState.PreviousIntervalKp = clampedIntervalNo;

            // Where would the measurement be if we traveled along the measured path for the lookahead time
            var xVelocity = calculationState.LinearVelocityObservation.XVelocity;
            var yVelocity = calculationState.LinearVelocityObservation.YVelocity;
            var xAcceleration = calculationState.LinearAccelerationObservation?.XAcceleration;
            var yAcceleration = calculationState.LinearAccelerationObservation?.YAcceleration;

            calculationState.SpeedAlongLine = GetSpeedAlongLine(calculationState.LinearVelocityObservation.LinearVelocity3D, calculationState.LineBearing);

            var nextLocation = GetFuturePosition(calculationState.Geographic2DObservation.Geographic2D,
                xVelocity, yVelocity, xAcceleration, yAcceleration, lookaheadTime);

            // How far along the track will we travel in the lookahead time
            var alongLineDistanceTravelledInLookAheadTime =
                GetStation(routeTracker, nextLocation.ToProjected2D(), routeDistanceType).Station - calculationState.CurrentKp;
            var nextKp = calculationState.PreviousIntervalKp + plus;
            var alongLineRemainingDistanceToNextKp = nextKp - calculationState.CurrentKp;
            calculationState.AlongLineDistanceToNextKp = alongLineRemainingDistanceToNextKp;

            // Linear interpolation over the lookahead: 5 s × 12 m remaining ÷ 20 m travelled gives
            // 3 s. In reverse both distances are negative, so the result is still positive. No
            // movement yields 0, which DoUpdate rejects.
            double proportion = alongLineDistanceTravelledInLookAheadTime.Metres == 0? 0: lookaheadTime.TotalSeconds * alongLineRemainingDistanceToNextKp.Metres / alongLineDistanceTravelledInLookAheadTime.Metres;
            // Catches a division that overflows to infinity.
            if (double.IsInfinity(proportion))
            {
                // not moving relative to the event position, don't trigger Event
                return TimeSpan.MaxValue;
            }
            var calculatedPublishTimeSpan = TimeSpan.FromSeconds(proportion);

            // Location stored for the event is the dead-reckoned position at the predicted time,
            // not the on-route point.
            var nextCalculatedLocation = GetFuturePosition(calculationState.Geographic2DObservation.Geographic2D,
                xVelocity, yVelocity, xAcceleration, yAcceleration, calculatedPublishTimeSpan);
            var nextOnLineLocation = GetPointOnRoute(routeTracker, nextKp, Length.Empty, routeDistanceType);

            // Do these in one go after calculation complete.
            calculationState.NextOnLineLocation = nextOnLineLocation;
            calculationState.NextCalculatedLocation = nextCalculatedLocation;
            calculationState.NextKpToPublish = nextKp;
            calculationState.EstimatedTimeOfNextPublish = TimeController.UtcNow + calculatedPublishTimeSpan;

            return calculatedPublishTimeSpan;
        }

        /// <summary>
        /// Returns interval multiple immediately prior to the current actual position 
        /// </summary>
        public static Length ClampKp(Length interval, int runInIntervals, int runOutIntervals, Length routeLength, Length currentActualKp)
        {
            var absoluteInterval = interval.Absolute();
            var isReverse = interval < Length.Empty;
            Length minIntervalNo = ((absoluteInterval * runInIntervals).Inverse());
            Length maxIntervalNo = routeLength + (absoluteInterval * runOutIntervals);

            if (currentActualKp < minIntervalNo)
            {
                return minIntervalNo;
            }

            if (currentActualKp > maxIntervalNo)
            {
                return maxIntervalNo;
            }

            // C# remainder takes the sign of the dividend, hence the extra adjustment for negative
            // stations. A zero interval makes the remainder NaN, which passes into the result.
            var modulo = currentActualKp.Metres % absoluteInterval.Metres;
            // In reverse the offset lifts the floor by one interval, because "behind" means a
            // larger station.
            var offset = isReverse ? absoluteInterval.Metres : 0;

            if (modulo < 0.0)
            {
                return Length.FromMetres(currentActualKp.Metres - modulo - absoluteInterval.Metres + offset);
            }

            return Length.FromMetres(currentActualKp.Metres - modulo + offset);
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads whatever State the last update stored. It
        /// publishes only when both the predicted location and the next station are valid. It then
        /// records the current station and time, which the next CalculationState carries.
        /// </summary>
        void PublishTrigger(object? state)
        {
            try
            {
                var now = TimeController.SystemNow;
                var currentState = State;
                if (currentState.IsValid())
                {
                    // Event number is the next station divided by the interval, expressed in the
                    // interval's units and cast to int.
                    var evtNo = (int)currentState.NextKpToPublish.Divide(Config.Interval).ToUnitType(Config.Interval.Units).Value;
                    if (currentState.NextCalculatedLocation != null && currentState.NextCalculatedLocation.IsValid && currentState.NextKpToPublish.IsValid)
                    {
                        _eventDataSource.Publish(new EventObservation(now, currentState.NextCalculatedLocation, currentState.NextKpToPublish, evtNo));
                        _lastPublishedKp = currentState.CurrentKp;
                        _lastPublishedTimeUtc = TimeController.UtcFromSystem(now);
                    }
                    else
                    {
                        Trace.WriteLine("Invalid next calculated location - could not publish trigger calc");
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error publishing Trigger from Route Distance Trigger Calculation " + Config.Name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Stored without locking; the position loop reads this reference when the next position
        /// arrives.
        /// </summary>
        void OnLinearVelocityObservation(object? sender, LinearVelocityObservation obs)
        {
            _linearVelocityObservation = obs;
        }

        /// <summary>
        /// Optional input: CalculateTriggerTime drops acceleration from the prediction when this is
        /// null, stale or invalid.
        /// </summary>
        void OnLinearAccelerationObservation(object? sender, LinearAccelerationObservation obs)
        {
            _linearAccelerationObservation = obs;
        }
    }
}
