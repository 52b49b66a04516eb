/*
 * Simulates a position source that travels along a guidance route at a set speed and publishes
 * what it produces to a tree of data sources. Each DoSimulation call moves a station (a distance
 * along the route) by speed times the time since the previous call. It turns that station into a
 * point with a periodic cross-track offset and publishes position, heading, station and speed.
 * Differences against the previous call's position, velocity and heading give velocity,
 * acceleration and turn-rate outputs, some with Gaussian noise added. Settings round-trip through
 * XElement, with the route stored as an id and resolved in OnLoaded; Process moves the station to
 * where an external coordinate projects onto the route.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using Caliburn.Micro;

using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework.Services;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using ElleVo.ResourceLibrary;
using ElleVo.Simulation.Properties;

using Newtonsoft.Json.Linq;

using Angle = ElleVo.Common.Units.Angle;
using Observations = ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Route-following simulation strategy that can also accept coordinates through
    /// IAcceptCoordinates. All movement state lives in instance fields that persist across
    /// DoSimulation calls, so the order and timing of those calls shape every derived output.
    /// </summary>
    internal class SimulatedGeographic2DRouteFollow : SimulationStrategyBase, IAcceptCoordinates, IDisposable
    {
        #region " Constructor "

        /// <summary>
        /// Gives each new instance a fresh identity; the other settings come from the Guid
        /// constructor.
        /// </summary>
        public SimulatedGeographic2DRouteFollow() : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Builds the data source tree under this object's DataSource: position, heading, station,
        /// speed, velocities, accelerations, two noisy position feeds and a nested layback branch.
        /// Noise, offsets, station and layback start empty or zero, so a new instance follows the
        /// route centreline with no noise until it is configured.
        /// </summary>
        public SimulatedGeographic2DRouteFollow(Guid id)
        {
            TypeName = DefaultTypeName;
            random = new Random();
            Interval = TimeSpan.FromSeconds(1);
            padlock = new object();
            Id = id;
            Name = DefaultName;
            Speed = Speed.FromMetersPerSecond(0);
            DataSource = DataSourceFactory.Create(this);

            // Position and heading sources get names scoped to this instance's Id, so each
            // simulator publishes under its own namespace.
            geographic2DDataSource = Observations.DataSource<Geographic2DObservation>.Create(UniqueName.CreateForNamespace(Id, typeof(Geographic2DObservation).Name));
            headingDataSource = Observations.DataSource<HeadingObservation>.Create(UniqueName.CreateForNamespace(Id, typeof(HeadingObservation).Name));
            speedDataSource = DataSource.AddChild<Observations.SpeedObservation>("Speed", "Speed");

            DataSource.AddChild(geographic2DDataSource);
            DataSource.AddChild(headingDataSource);

            velocityHorizontalDataSource = DataSource.AddChild<Observations.VelocityHorizontalObservation>("Velocity Horizontal");
            linearVelocityDataSource = DataSource.AddChild<Observations.LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            cleanVelocityDataSource = DataSource.AddChild<Observations.LinearVelocityObservation>("CleanLinearVelocity", "CleanLinear Velocity");
            linearAccelerationDataSource = DataSource.AddChild<Observations.LinearAccelerationObservation>("LinearAcceleration", "Linear Acceleration");
            angularVelocityDataSource = DataSource.AddChild<Observations.AngularVelocityObservation>("AngularVelocity", "Angular Velocity");
            cleanAngularVelocityDataSource = DataSource.AddChild<Observations.AngularVelocityObservation>("CleanAngularVelocity", "Clean Angular Velocity");
            angularAccelerationDataSource = DataSource.AddChild<Observations.AngularAccelerationObservation>("AngularAcceleration", "Angular Acceleration");

            geographic2DNoisy1DataSource = DataSource.AddChild<Observations.Geographic2DObservation>("Noisy1");
            geographic2DNoisy2DataSource = DataSource.AddChild<Observations.Geographic2DObservation>("Noisy2");

            stationDataSource = Observations.DataSource<DistanceObservation>.Create(UniqueName.CreateForNamespace(Id, "Station"));
            DataSource.AddChild(stationDataSource);
            // Layback has its own parent node, and its position source is named inside that node's
            // namespace rather than this object's.
            var laybackDataSource = Observations.DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "Layback"));
            DataSource.AddChild(laybackDataSource);
            laybackGeographic2DDataSource =
                Observations.DataSource<Geographic2DObservation>.Create(UniqueName.CreateForNamespace(laybackDataSource.Id, DefaultTypeName));
            laybackDataSource.AddChild(laybackGeographic2DDataSource);

            offlineDistance = Length.Empty;
            peakOfflineDistance = Length.Empty;
            offlinePeriod = DefaultPeriod;
            startStation = Length.Empty;
            layback = Length.Empty;
            SpeedNoise = Speed.Zero;
            HeadingRateNoise = AngularVelocity.Zero;
            PositionNoise = Length.Empty;
            LaybackHeadingOffset = Angle.Empty;
        }

        /// <summary>
        /// Restores the settings written by ToXElement. The chained constructor first sets the
        /// defaults, and each optional element below overrides a default only when it is present.
        /// The Id attribute is cast to Guid, so the element must carry it.
        /// </summary>
        public SimulatedGeographic2DRouteFollow(XElement element)
            : this((Guid) element.Attribute("Id"))
        {
            FromXElement(element);

            // A missing Speed element falls back to DefaultSpeed (2 m/s), and the result passes
            // through the clamping Speed setter.
            Speed = new Speed(element.Element("Speed"), DefaultSpeed);
            SpeedNoise = element.Element("SpeedNoise") == null ? Speed.Zero : new Speed(element.Element("SpeedNoise"));
            PositionNoise = element.Element("PositionNoise") == null ? Length.Empty : new Length(element.Element("PositionNoise"));
            HeadingRateNoise = element.Element("HeadingRateNoise") == null
                ? AngularVelocity.Zero
                : new AngularVelocity(element.Element("HeadingRateNoise"));

            var routeElement = element.Element("Route");
            if (routeElement != null)
            {
                // The stored Id may be a plain route id. When a Reverse attribute is also present,
                // the id is rebuilt from the unique name formed from route id, direction and
                // overage flag, so a reversed route resolves to a different object. With no
                // Reverse attribute, the raw id is kept as it is.
                routeId = (Guid?) routeElement.Attribute("Id");
                var reverse = (bool?) routeElement.Attribute("Reverse");
                var trackOverage = (bool?) routeElement.Attribute("TrackOverage") ?? false;
                if (routeId.HasValue && reverse.HasValue)
                {
                    var name = GuidanceRouteObject.CreateUniqueName(routeId.Value, reverse.Value, trackOverage);
                    routeId = name.Id;
                }
            }

            offlineDistance = element.Element("Offline")?.AsLength() ?? offlineDistance;
            peakOfflineDistance = element.Element("PeakOffline")?.AsLength() ?? peakOfflineDistance;
            // OfflinePeriod is written to the field directly, so the MinPeriod floor in the
            // property setter does not apply to loaded values.
            offlinePeriod = (TimeSpan?) element.Element("OfflinePeriod") ?? offlinePeriod;

            startStation = element.Element("Station")?.AsLength() ?? startStation;
            layback = element.Element("LaybackDistance")?.AsLength() ?? layback;
            LaybackHeadingOffset = element.Element("LaybackHeadingOffset")?.AsAngle() ?? LaybackHeadingOffset;
        }

        #endregion

        #region " public methods "

        /// <summary>
        /// Serialises the settings that the XElement constructor reads back. The route is written
        /// as its Id plus Path. Any exception is swallowed, so the caller receives whatever was
        /// built before the failure, or null if the base call threw.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            XElement element = null;
            {
                try
                {
                    element = base.ToXElement(name);

                    element.Add(Speed.ToXElement("Speed"));
                    element.Add(SpeedNoise.ToXElement("SpeedNoise"));
                    element.Add(HeadingRateNoise.ToXElement("HeadingRateNoise"));
                    element.Add(layback.ToXElement("LaybackDistance"));
                    element.Add(LaybackHeadingOffset.ToXElement("LaybackHeadingOffset"));
                    if (Route != null)
                    {
                        element.Add(new XElement("Route", new XAttribute("Id", Route.Id), new XAttribute("Name", Route.Path)));
                    }

                    element.Add(offlineDistance.ToXElement("Offline"));
                    element.Add(peakOfflineDistance.ToXElement("PeakOffline"));
                    element.Add(new XElement("OfflinePeriod", offlinePeriod));

                    element.Add(StartStation.ToXElement("Station"));
                    element.Add(PositionNoise.ToXElement("PositionNoise"));
                }
                catch (Exception)
                {
                }
            }

            return element;
        }

        /// <summary>
        /// Runtime state only: the current station and speed. These are the values needed to resume
        /// a run where it stopped.
        /// </summary>
        public override XElement StateToXElement(XName name)
        {
            return new XElement(name, currentStation.ToXElement("CurrentDownline"), Speed.ToXElement("Speed"));
        }

        /// <summary>
        /// Missing elements leave the current values unchanged.
        /// </summary>
        public override void StateFromXElement(XElement element)
        {
            currentStation = element.Element("CurrentDownline")?.AsLength() ?? currentStation;
            Speed = element.Element("Speed")?.AsSpeed() ?? Speed;
        }

        #endregion

        #region " public properties "

        public Speed Speed
        {
            get => speed;

            // Every assignment is clamped to the range from minus to plus the circle simulator's
            // MaxSpeed, so negative speeds are allowed and move the station backwards.
            set
            {
                speed = value;
                speed = MathHelpers.Clamp(speed, SimulatedGeographic2DCircle.MaxSpeed.Inverse(), SimulatedGeographic2DCircle.MaxSpeed);
            }
        }

        public IGuidanceRoute Route { get; set; }

        /// <summary>
        /// Invalid values and values equal to the current one are ignored. Other values are clamped
        /// to the range 0 to 10000 m. A zero layback turns off the layback output in DoSimulation.
        /// </summary>
        public Length Layback
        {
            get => layback;
            set
            {
                if (value.IsValid && value != layback)
                {
                    layback = MathHelpers.Clamp(value, Length.Empty, Length.FromMetres(10000));
                }
            }
        }

        public Angle LaybackHeadingOffset { get; set; }

        public Length OfflineDistance
        {
            get => offlineDistance;
            set
            {
                if (value != offlineDistance)
                {
                    offlineDistance = value;
                }
            }
        }

        public Length PeakOfflineDistance
        {
            get => peakOfflineDistance;
            set
            {
                if (value != peakOfflineDistance)
                {
                    peakOfflineDistance = value;
                }
            }
        }

        /// <summary>
        /// Values below MinPeriod (5 s) are raised to 5 s. This keeps the cosine period in
        /// DoSimulation away from zero, where dividing by it would fail.
        /// </summary>
        public TimeSpan OfflinePeriod
        {
            get => offlinePeriod;
            set
            {
                offlinePeriod = value;
                if (offlinePeriod < MinPeriod)
                {
                    offlinePeriod = MinPeriod;
                }
            }
        }

        public Length StdDev
        {
            get => stdDev;
            // Clamped to the range 0 to 10 m, and listeners are told of the change only when the
            // value actually differs.
            set
            {
                if (stdDev != value)
                {
                    stdDev = MathHelpers.Clamp(value, Length.Empty, Length.FromMetres(10));
                    NotifyConfigChanged();
                }
            }
        }

        public Length StartStation
        {
            get => startStation;
            // Changing the start station sets the current station to Invalid, so the next
            // DoSimulation places the vehicle back at the new start.
            set
            {
                if (startStation != value)
                {
                    startStation = value;
                    currentStation = Length.Invalid;
                }
            }
        }

        public Length CurrentStation
        {
            get => currentStation;
            set => currentStation = value;
        }

        public Speed SpeedNoise { get; set; }

        public AngularVelocity HeadingRateNoise { get; set; }

        public Length PositionNoise { get; set; }

        #endregion

        #region " Methods "

        public override void Load()
        {
        }

        /// <summary>
        /// Resolves the stored route id to a route object through the IoC container. A lookup
        /// failure is traced and leaves Route unchanged, so DoSimulation returns early until a
        /// route is set.
        /// </summary>
        public override void OnLoaded()
        {
            try
            {
                if (routeId.HasValue)
                {
                    Route = IoC.Get<IGuidanceObjectService>().FindGuidanceObject<IGuidanceRoute>(routeId.Value);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to find route data source: " + e.Message);
            }
        }

        public override void Unload()
        {
        }

        public override void OnUnloaded()
        {
        }

        /// <summary>
        /// Marking the station Invalid makes the next DoSimulation restart from StartStation.
        /// </summary>
        public void ResetToStart()
        {
            currentStation = Length.Invalid;
        }

        /// <summary>
        /// Advances the simulation to the given elapsed time. elapsed is treated as a running
        /// total: the step length is elapsed minus the value seen on the previous call. The
        /// Interlocked flag makes an overlapping call return at once instead of waiting, so a slow
        /// step causes later ticks to be skipped, not queued.
        /// </summary>
        public override void DoSimulation(TimeSpan elapsed)
        {
            if (Interlocked.CompareExchange(ref simulationInProgress, 1, 0) == 0)
            {
                try
                {
                    if (Route?.Segments == null)
                    {
                        return;
                    }

                    // Cross-track offset = OfflineDistance + PeakOfflineDistance ×
                    // cos(2π·t/OfflinePeriod). Example with a 20 s period: at t = 0 the offset is
                    // Offline + Peak; at t = 5 s the cosine is 0, giving just Offline; at t = 10 s
                    // the cosine is −1, giving Offline − Peak.
                    var offlineDistanceThisInterval = Length.FromProjected2D(
                        Math.Cos(2 * Math.PI / OfflinePeriod.TotalSeconds * elapsed.TotalSeconds) * PeakOfflineDistance.Projected2DValue +
                        OfflineDistance.Projected2DValue);

                    // Reference comparison detects a Route whose segment list was replaced. When
                    // that happens the tracker is rebuilt and all history is cleared, so the first
                    // step on the new geometry advances by zero and publishes no derived rates.
                    if (simulationSegments == null || !ReferenceEquals(simulationSegments, Route?.Segments))
                    {
                        lock (padlock)
                        {
                            simulationSegments = Route?.Segments;
                            if (simulationSegments != null && simulationSegments.Any())
                            {
                                // Stationing counts as reversed when the first segment's end
                                // station is below its start station. Distances are then negated
                                // so that a positive speed still moves forward along the path.
                                isStationingReversed = simulationSegments[0].StationAtEnd < simulationSegments[0].StationAtStart;
                            }
                        }

                        routeTracker = new RouteTracker(simulationSegments);
                        var currentPoint = RouteHelpers.StationToPointOnRoute(simulationSegments, currentStation, offlineDistanceThisInterval);
                        segmentTrackingData = routeTracker.ProjectToRoute(currentPoint);

                        // Setting prevElapsedSeconds to the current time makes the next time
                        // difference zero.
                        prevElapsedSeconds = elapsed.TotalSeconds;
                        previousGeographic2D = Geographic2D.Invalid;
                        previousVelocityX = Speed.Invalid;
                        previousVelocityY = Speed.Invalid;
                        previousFwdAzimuth = Angle.Invalid;
                        previousHeadingVelocity = AngularVelocity.Invalid;
                    }

                    if (simulationSegments != null && routeTracker != null)
                    {
                        Projected2D currentPoint;

                        // Calculate new coordinates at this station
                        if (currentStation == Length.Invalid)
                        {
                            // With no valid station, or just after a reset, the vehicle is placed
                            // at StartStation and the segment is found by a full route projection.
                            currentStation = startStation;
                            currentPoint = RouteHelpers.StationToPointOnRoute(simulationSegments, currentStation, offlineDistanceThisInterval);
                            segmentTrackingData = routeTracker.ProjectToRoute(currentPoint);
                        }
                        else
                        {
                            var metresPerDegree = Geodesy.Instance.Working.PointScaleFactor(previousGeographic2D);
                            // Step distance = speed × time since the previous call, divided by the
                            // point scale factor at the previous position. Example: at 2 m/s over
                            // 1 s with a scale factor of 1, the station moves 2 m.
                            var distance = speed.MetresPerSecond * (elapsed.TotalSeconds - prevElapsedSeconds) / metresPerDegree;
                            if (isStationingReversed)
                            {
                                distance = -distance;
                            }

                            currentStation += Length.FromMetres(distance);
                            // The full route lookup runs only when the new station leaves the
                            // current segment's station range. Range order depends on direction,
                            // and the IsBetweenII check includes both ends. Otherwise the point is
                            // built on the same segment, which avoids searching the whole route on
                            // every step.
                            if ((!isStationingReversed && !currentStation.IsBetweenII(segmentTrackingData.Segment.StationAtStart,
                                     segmentTrackingData.Segment.StationAtEnd)) ||
                                (isStationingReversed && !currentStation.IsBetweenII(segmentTrackingData.Segment.StationAtEnd,
                                     segmentTrackingData.Segment.StationAtStart)))
                            {
                                currentPoint = RouteHelpers.StationToPointOnRoute(simulationSegments, currentStation, offlineDistanceThisInterval);
                                segmentTrackingData = routeTracker.ProjectToRoute(currentPoint);
                            }
                            else
                            {
                                currentPoint = segmentTrackingData.Segment.CreatePointOnLine(segmentTrackingData.Segment.GetDistanceFromStart(currentStation),
                                    offlineDistanceThisInterval);
                                segmentTrackingData = segmentTrackingData.Segment.ProjectToSegment(currentPoint);
                            }
                        }

                        var currentCoord2D = currentPoint.ToGeographic2D();
                        // The segment's grid bearing is converted to a true heading at the current
                        // position.
                        var fwdAzimuth = Geodesy.Instance.Working.GridToTrueHeading(segmentTrackingData.ForwardBearing, currentCoord2D);
                        // All observations from this step share one timestamp so that consumers
                        // can line them up.
                        var observationTime = TimeController.SystemNow;

                        if (currentCoord2D.IsValid)
                        {
                            geographic2DDataSource.Publish(new Geographic2DObservation(observationTime, currentCoord2D));
                        }

                        if (fwdAzimuth.IsValid)
                        {
                            headingDataSource.Publish(new HeadingObservation(observationTime, fwdAzimuth));
                        }

                        if (currentStation.IsValid)
                        {
                            stationDataSource.Publish(new DistanceObservation(observationTime, currentStation));
                        }

                        if (Speed.IsValid)
                        {
                            speedDataSource.Publish(new SpeedObservation(observationTime, Speed));
                        }

                        // Velocity uses a local Cartesian frame centred on the previous position.
                        // Forwarding the current position into it gives the east and north
                        // displacement, which is divided by the time step. Example: 3 m east over
                        // 1.5 s gives vx = 2 m/s. If the time step is zero, the division produces
                        // infinite or NaN values.
                        if (previousGeographic2D.IsValid && currentCoord2D.IsValid)
                        {
                            var timeSpan = elapsed.TotalSeconds - prevElapsedSeconds;

                            var xyz = new LocalCartesian(
                                    new Geographic3D(previousGeographic2D, Length.Empty),
                                    Angle.Empty,
                                    Geodesy.Instance.Working.Ellipsoid)
                                .Forward(new Geographic3D(currentCoord2D, Length.Empty));

                            var vx = Speed.FromMetersPerSecond(xyz.X.Metres / timeSpan);
                            var vy = Speed.FromMetersPerSecond(xyz.Y.Metres / timeSpan);

                            // The noisy outputs add SpeedNoise × a Gaussian sample to each axis,
                            // drawn separately per axis and per output. The "clean" source
                            // publishes the raw differences.
                            velocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(observationTime, ReferenceFrame.ECEF,
                                vx + SpeedNoise.Multiply(gaussianRandom.NextGaussian()), vy + SpeedNoise.Multiply(gaussianRandom.NextGaussian())));

                            linearVelocityDataSource.Publish(new LinearVelocityObservation(observationTime, ReferenceFrame.ECEF,
                                vx + SpeedNoise.Multiply(gaussianRandom.NextGaussian()), vy + SpeedNoise.Multiply(gaussianRandom.NextGaussian()),
                                Speed.Zero));

                            cleanVelocityDataSource.Publish(new LinearVelocityObservation(observationTime, ReferenceFrame.ECEF, vx, vy, Speed.Zero));

                            // Acceleration needs two earlier velocities, so it first appears on
                            // the third step after a reset.
                            if (previousVelocityX.IsValid && previousVelocityY.IsValid)
                            {
                                var ax = (vx - previousVelocityX).MetresPerSecond / timeSpan;
                                var ay = (vy - previousVelocityY).MetresPerSecond / timeSpan;

                                var ax1 = LinearAcceleration.FromMetresPerSecond2(ax);
                                var ay1 = LinearAcceleration.FromMetresPerSecond2(ay);

                                linearAccelerationDataSource.Publish(new LinearAccelerationObservation(observationTime, ReferenceFrame.ECEF, ax1, ay1, LinearAcceleration.Zero));
                            }

                            previousVelocityX = vx;
                            previousVelocityY = vy;
                        }

                        if (previousFwdAzimuth.IsValid)
                        {
                            var timeSpan = elapsed.TotalSeconds - prevElapsedSeconds;
                            // Turn rate is the change in azimuth divided by the time step.
                            // Example: 10° over 2 s gives 5°/s. The raw difference is used as it
                            // is, so crossing north shows up as however the Angle subtraction
                            // resolves it.
                            var velocity = AngularVelocity.FromDegreesPerSecond((fwdAzimuth - previousFwdAzimuth).DecimalDegrees / timeSpan);

                            angularVelocityDataSource.Publish(new AngularVelocityObservation(observationTime, ReferenceFrame.ECEF, AngularVelocity.Zero,
                                AngularVelocity.Zero, velocity + HeadingRateNoise.Multiply(gaussianRandom.NextGaussian())));

                            cleanAngularVelocityDataSource.Publish(
                                new AngularVelocityObservation(observationTime, ReferenceFrame.ECEF, AngularVelocity.Zero, AngularVelocity.Zero, velocity));

                            if (previousHeadingVelocity.IsValid)
                            {
                                var acceleration = AngularAcceleration.FromDegreesPerSecond2((velocity - previousHeadingVelocity).DegreesPerSecond / timeSpan);

                                angularAccelerationDataSource.Publish(new AngularAccelerationObservation(observationTime, ReferenceFrame.ECEF,
                                    AngularAcceleration.Zero, AngularAcceleration.Zero, acceleration));
                            }

                            previousHeadingVelocity = velocity;
                        }

                        // These values are saved on every step, including invalid ones. An invalid
                        // position therefore suppresses velocity output on the following step.
                        previousGeographic2D = currentCoord2D;
                        previousFwdAzimuth = fwdAzimuth;

                        // The counter is incremented before the checks below. On the first step it
                        // is 1, which triggers only Noisy2.
                        sigmaOutputCount++;

                        // Noisy1 fires on even counts, every second step, with a fixed 0.1 m
                        // Gaussian scatter on easting and northing. The applied offsets are also
                        // passed with the observation.
                        if ((sigmaOutputCount % 2 == 0) && currentPoint.IsValid)
                        {
                            var easting = sigma1 * gaussianRandom.NextGaussian();
                            var northing = sigma1 * gaussianRandom.NextGaussian();
                            var easting1 = currentPoint.Easting + easting;
                            var northing1 = currentPoint.Northing + northing;
                            var pos = new Projected2D(easting1, northing1);
                            geographic2DNoisy1DataSource.Publish(new Geographic2DObservation(observationTime, pos.ToGeographic2D(), northing, easting));
                        }

                        // Noisy2 fires when count mod 5 equals 1 (steps 1, 6, 11 and so on), with
                        // a scatter scaled by PositionNoise. When PositionNoise is empty, the
                        // reported positions match the true point.
                        if ((sigmaOutputCount % 5 == 1) && currentPoint.IsValid)
                        {
                            var easting = PositionNoise * gaussianRandom.NextGaussian();
                            var northing = PositionNoise * gaussianRandom.NextGaussian();
                            var easting1 = currentPoint.Easting + easting;
                            var northing1 = currentPoint.Northing + northing;
                            var pos = new Projected2D(easting1, northing1);
                            geographic2DNoisy2DataSource.Publish(new Geographic2DObservation(observationTime, pos.ToGeographic2D(), northing, easting));
                        }

                        // The layback point lies at the layback distance from the current
                        // position, along the forward azimuth plus LaybackHeadingOffset.
                        if (Layback != Length.Empty && currentCoord2D.IsValid)
                        {
                            var laybackPos = Geodesy.Instance.Working.Direct(currentCoord2D, layback, fwdAzimuth + LaybackHeadingOffset);
                            laybackGeographic2DDataSource.Publish(new Geographic2DObservation(observationTime, laybackPos));
                        }
                    }

                    // Updated on every call that gets past the null-route check, so the next step
                    // length is measured from this call.
                    prevElapsedSeconds = elapsed.TotalSeconds;
                }
                finally
                {
                    // Cleared in finally so that an exception cannot leave later calls locked out.
                    Interlocked.Exchange(ref simulationInProgress, 0);
                }
            }
        }

        public string DisplayName => Name;

        public IReadOnlyList<IAcceptCoordinates> Children
        {
            get;
        }

        /// <summary>
        /// Any valid single coordinate is accepted. Lists are refused by the overload below.
        /// </summary>
        public bool CanProcess(Projected2D coordinate)
        {
            return coordinate.IsValid;
        }

        /// <summary>
        /// Moves the vehicle to the station where the coordinate projects onto the route. This does
        /// nothing until DoSimulation has built the tracker. The local projection result hides the
        /// field of the same name, so the tracked segment stays as it was. The next step falls back
        /// to a full route lookup if the new station lies outside that segment.
        /// </summary>
        public void Process(Projected2D coordinate)
        {
            if (routeTracker == null)
            {
                return;
            }

            var segmentTrackingData = routeTracker.ProjectToRoute(coordinate);
            currentStation = segmentTrackingData.Station;
            NotifyConfigChanged();
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
        }

        #endregion

        #region Constants and Data

        /// <summary>
        /// Maximum speed of 100 km/h.
        /// </summary>
        private static readonly Speed MaxSpeed = Speed.FromKilometersPerHour(100);

        /// <summary>
        /// Speed used when the XML has no Speed element.
        /// </summary>
        private static readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(2);

        /// <summary>
        /// Lower limit enforced by the OfflinePeriod setter.
        /// </summary>
        private readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Source of the Gaussian samples for all noise terms in DoSimulation.
        /// </summary>
        private readonly GaussianRandom gaussianRandom = RandomFactory.CreateGaussianRandom();

        /// <summary>
        /// Default period of the cross-track oscillation.
        /// </summary>
        private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);

        public const string DefaultName = "Simulated Route Tracking";

        public const string DefaultTypeName = "Position";

        /// <summary>
        /// Elapsed seconds from the previous DoSimulation call; each step length is measured from
        /// this value.
        /// </summary>
        private double prevElapsedSeconds;

        /// <summary>
        /// Guards the swap of simulationSegments and the reversed-stationing flag.
        /// </summary>
        private readonly object padlock;

        /// <summary>
        /// Route id read from XML, held until OnLoaded resolves it.
        /// </summary>
        private Guid? routeId;

        private Speed speed;

        private Length layback;

        private TimeSpan offlinePeriod;

        private Length offlineDistance;

        private Length peakOfflineDistance;

        private Length stdDev;

        private Length startStation = Length.Empty;
        /// <summary>
        /// Invalid means "start again at startStation" on the next step.
        /// </summary>
        private Length currentStation = Length.Invalid;

        /// <summary>
        /// Fixed 1-sigma scatter for the Noisy1 feed.
        /// </summary>
        private Length sigma1 = Length.FromMetres(0.1);

        private readonly DataSource<Geographic2DObservation> geographic2DDataSource;

        private readonly DataSource<Geographic2DObservation> geographic2DNoisy1DataSource;

        private readonly DataSource<Geographic2DObservation> geographic2DNoisy2DataSource;

        private readonly DataSource<HeadingObservation> headingDataSource;

        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;

        private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;

        private readonly DataSource<LinearVelocityObservation> cleanVelocityDataSource;

        private readonly DataSource<LinearAccelerationObservation> linearAccelerationDataSource;

        private readonly DataSource<AngularVelocityObservation> angularVelocityDataSource;

        private readonly DataSource<AngularVelocityObservation> cleanAngularVelocityDataSource;

        private readonly DataSource<AngularAccelerationObservation> angularAccelerationDataSource;

        private readonly DataSource<SpeedObservation> speedDataSource;

        private readonly DataSource<DistanceObservation> stationDataSource;

        private readonly DataSource<Geographic2DObservation> laybackGeographic2DDataSource;

        /// <summary>
        /// Segment list the tracker was built from; compared by reference to detect route changes.
        /// </summary>
        private IList<ISegment> simulationSegments;

        private RouteTracker routeTracker;

        /// <summary>
        /// Segment and projection from the latest step; its range decides whether a full route
        /// lookup is needed.
        /// </summary>
        private SegmentTrackingData segmentTrackingData;

        private bool isStationingReversed;

        /// <summary>
        /// 0 when idle, 1 while a step is running; changed only through Interlocked.
        /// </summary>
        private int simulationInProgress;

        /// <summary>
        /// History from the previous step for finite differences. Invalid means there is no sample
        /// yet, and the matching rate output is skipped.
        /// </summary>
        private Geographic2D previousGeographic2D = Geographic2D.Invalid;
        private Speed previousVelocityX = Speed.Invalid;
        private Speed previousVelocityY = Speed.Invalid;
        private AngularVelocity previousHeadingVelocity = AngularVelocity.Invalid;
        private Angle previousFwdAzimuth = Angle.Invalid;

        /// <summary>
        /// Step counter that schedules the two noisy position feeds.
        /// </summary>
        private int sigmaOutputCount;

        private readonly Random random;

        #endregion
    }
}
