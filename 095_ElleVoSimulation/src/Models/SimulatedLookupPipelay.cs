/*
 * Simulates a pipelay vessel moving along a guidance route and publishes positions and pipelay
 * measurements taken from a station-indexed lookup table. The constructors build a tree of child
 * data sources and restore settings from XML. Load reads the lookup file, and OnLoaded resolves
 * the saved route id. Each DoSimulation tick advances the current station by speed times the time
 * step, projects it onto the route with a sinusoidal offline offset, and interpolates a Lookup at
 * that station. It then publishes vessel, beacon, tensioner and monitor positions plus payout,
 * tension, declination, heading and depth. Process lets a picked coordinate move the current
 * station.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using Newtonsoft.Json;

using ElleVo.Common.Interfaces;



namespace ElleVo.Simulation.Models
{
    internal class SimulatedLookupPipelay : SimulationStrategyBase, IAcceptCoordinates
    {
        public const string DefaultName = "Simulated Lookup Pipelay"; 
        public const string DefaultTypeName = "PipelayLookup";
        /// <summary>
        /// Lower bound for OfflinePeriod, which is the divisor of the offline-offset cosine in
        /// DoSimulation.
        /// </summary>
        private readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(5);
        private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);
        private static readonly Speed MaxSpeed = Speed.FromKilometersPerHour(100);
        private static readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(2);

        private readonly GaussianRandom gaussianRandom = RandomFactory.CreateGaussianRandom();
        /// <summary>
        /// Invalid means the next DoSimulation tick restarts from startStation, not from the last
        /// station reached.
        /// </summary>
        private Length currentStation = Length.Invalid;

        /// <summary>
        /// Cumulative elapsed seconds seen on the previous tick; the difference from the current
        /// elapsed value gives the distance moved.
        /// </summary>
        private double prevElapsedSeconds;
        /// <summary>
        /// Guards the swap of simulationSegments when the route's segment list changes.
        /// </summary>
        private readonly object padlock;
        private Guid? routeId;

        private Length sigma1 = Length.FromMetres(0.1);
        private Geographic2D previousGeographic2D = Geographic2D.Invalid;
        private Speed previousVelocityX = Speed.Invalid;
        private Speed previousVelocityY = Speed.Invalid;
        private AngularVelocity previousHeadingVelocity = AngularVelocity.Invalid;
        private Angle previousFwdAzimuth = Angle.Invalid;
        private Length layback;
        private Length offlineDistance;
        private Length peakOfflineDistance;
        private readonly DataSource<Geographic2DObservation> vesselCrpDataSource;
        private readonly DataSource<ElevationObservation> vesselCrpElevationDataSource;
        private readonly DataSource<Geographic2DObservation> lowerTensionerDataSource;
        private readonly DataSource<ElevationObservation> lowerTensionerElevationDataSource;
        private readonly DataSource<Geographic2DObservation> structureBeaconDataSource;
        private readonly DataSource<ElevationObservation> structureBeaconElevationDataSource;
        private readonly DataSource<Geographic2DObservation> touchdownMonitorDataSource;
        private readonly DataSource<ElevationObservation> touchdownMonitorElevationDataSource;
        private readonly DataSource<AngleObservation> declinationDataSource;
        private readonly DataSource<DistanceObservation> pipePayoutDataSource;
        private readonly DataSource<DistanceObservation> arWirePayoutDataSource;
        private readonly DataSource<ForceObservation> pipeTensiondDataSource;
        private readonly DataSource<ForceObservation> arWireTensionDataSource;
        private readonly DataSource<HeadingObservation> vslHeadingDataSource;
        private readonly DataSource<ElevationObservation> seabedDepthDataSource;

        private StageType stageType;
        private string filePath;
        private Speed speed;
        private TimeSpan offlinePeriod;
        private Length stdDev;
        private Length startStation;

        private IList<ISegment> simulationSegments;
        private RouteTracker routeTracker;
        private SegmentTrackingData segmentTrackingData;
        private bool isStationingReversed;
        /// <summary>
        /// 0 or 1 flag set with Interlocked so overlapping DoSimulation calls skip instead of
        /// running together.
        /// </summary>
        private int simulationInProgress;
        // ReSharper disable once NotAccessedField.Local
        private int sigmaOutputCount;

        private Random random;

        public SimulatedLookupPipelay()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Every child source is created under this id or under DataSource, so the published
        /// observation names stay fixed for the same id.
        /// </summary>
        public SimulatedLookupPipelay(Guid id)
        {
            TypeName = DefaultTypeName;
            random = new Random();
            Interval = TimeSpan.FromSeconds(1);
            padlock = new object();
            Id = id;
            Name = DefaultName;
            FilePath = Path.Combine("PipelaySim", "Dalmation.csv");
            Speed = Speed.FromMetersPerSecond(0);
            DataSource =
                DataSourceFactory.Create(this);

            //set data sources for tracked link and vsl ctr imu
            var vcrpChild = DataSourceFactory.Create(UniqueName.CreateForNamespace(id, "VesselCRP"));
            vesselCrpDataSource = DataSource<Geographic2DObservation>.Create(UniqueName.CreateForNamespace(vcrpChild.Id, typeof(Geographic2DObservation).Name));
            vcrpChild.AddChild(vesselCrpDataSource);
            vesselCrpElevationDataSource = vcrpChild.AddChild<ElevationObservation>("Elevation");
            DataSource.AddChild(vcrpChild);

            var lowerTensionerChild = DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "LowerTensioner"));
            lowerTensionerDataSource = DataSource<Geographic2DObservation>.Create(UniqueName.CreateForNamespace(lowerTensionerChild.Id, typeof(Geographic2DObservation).Name));
            lowerTensionerChild.AddChild(lowerTensionerDataSource);
            lowerTensionerElevationDataSource = lowerTensionerChild.AddChild<ElevationObservation>("Elevation");
            DataSource.AddChild(lowerTensionerChild);

            var structureBeaconChild = DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "StrutcureBeacon"));
            structureBeaconDataSource = DataSource<Geographic2DObservation>.Create(UniqueName.CreateForNamespace(structureBeaconChild.Id, typeof(Geographic2DObservation).Name));
            structureBeaconChild.AddChild(structureBeaconDataSource);
            structureBeaconElevationDataSource = structureBeaconChild.AddChild<ElevationObservation>("Elevation");
            DataSource.AddChild(structureBeaconChild);

            var touchDownMonitorChild = DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "TouchdownMonitor"));
            touchdownMonitorDataSource = DataSource<Geographic2DObservation>.Create(UniqueName.CreateForNamespace(touchDownMonitorChild.Id, typeof(Geographic2DObservation).Name));
            touchDownMonitorChild.AddChild(touchdownMonitorDataSource);
            touchdownMonitorElevationDataSource = touchDownMonitorChild.AddChild<ElevationObservation>("Elevation");
            DataSource.AddChild(touchDownMonitorChild);

            // Scalar measurements hang directly off the root DataSource, not off a positioned
            // child.
            declinationDataSource = DataSource.AddChild<AngleObservation>("Declination");
            pipePayoutDataSource = DataSource.AddChild<DistanceObservation>("PipePayout");
            arWirePayoutDataSource = DataSource.AddChild<DistanceObservation>("WirePayout");
            pipeTensiondDataSource = DataSource.AddChild<ForceObservation>("PipeTension");
            arWireTensionDataSource = DataSource.AddChild<ForceObservation>("ArWireTension");
            vslHeadingDataSource = DataSource.AddChild<HeadingObservation>("Vsl Heading");
            seabedDepthDataSource = DataSource.AddChild<ElevationObservation>("Seabed Depth");

            offlineDistance = Length.Empty;
            peakOfflineDistance = Length.Empty;
            offlinePeriod = DefaultPeriod;
            startStation = Length.Empty;
            layback = Length.Empty;
            SpeedNoise = Speed.Zero;
            HeadingRateNoise = AngularVelocity.Zero;
            PositionNoise = Length.Empty;

            StageType = StageType.Initiation;
        }

        /// <summary>
        /// Runs the Guid constructor first for defaults and data sources, then overrides only the
        /// settings found in the element. Missing optional elements keep those defaults.
        /// </summary>
        public SimulatedLookupPipelay(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            FromXElement(element);

            Speed = new Speed(element.Element("Speed"), DefaultSpeed);
            SpeedNoise = element.Element(nameof(SpeedNoise)) == null ? Speed.Zero : new Speed(element.Element(nameof(SpeedNoise)));
            PositionNoise = element.Element(nameof(PositionNoise)) == null ? Length.Empty : new Length(element.Element(nameof(PositionNoise)));
            HeadingRateNoise = element.Element(nameof(HeadingRateNoise)) == null ? AngularVelocity.Zero : new AngularVelocity(element.Element(nameof(HeadingRateNoise)));

            var route = element.Element("Route");
            if (route != null)
            {
                // When both Id and Reverse are present, the stored id is replaced by the id of the
                // direction-specific unique name, with TrackOverage defaulting to false. OnLoaded
                // later looks up the route by this id.
                routeId = (Guid?)route.Attribute("Id");
                var reverse = (bool?)route.Attribute("Reverse");
                var trackOverage = (bool?)route.Attribute("TrackOverage") ?? false;
                if (routeId != null && reverse != null)
                {
                    var routeUniqueName = GuidanceRouteObject.CreateUniqueName(routeId.Value, reverse.Value, trackOverage);
                    routeId = routeUniqueName.Id;
                }
            }

            offlineDistance = (Length?)element.Element("Offline") ?? offlineDistance;
            peakOfflineDistance = (Length?)element.Element("PeakOffline") ?? peakOfflineDistance;
            // Assigns the field directly, so the MinPeriod clamp in the OfflinePeriod setter does
            // not apply to values loaded here.
            offlinePeriod = (TimeSpan?)element.Element(nameof(OfflinePeriod)) ?? offlinePeriod;
            FilePath = (string)element.Element(nameof(FilePath)) ?? FilePath;
            startStation = (Length?)element.Element("Station") ?? startStation;
            layback = (Length?)element.Element("LaybackDistance") ?? layback;
            StageType = element.GetElementValue(nameof(StageType), StageType);
        }

        /// <summary>
        /// Writes configuration in the layout the XElement constructor reads back. If any step
        /// throws, the exception is swallowed and whatever element exists at that point is
        /// returned, which may be partly filled or null.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            XElement element = null;
            try
            {
                element = base.ToXElement(name);
                element.Add(
                    new XElement(nameof(FilePath), FilePath),
                    Speed.ToXElement("Speed"),
                    SpeedNoise.ToXElement(nameof(SpeedNoise)),
                    HeadingRateNoise.ToXElement(nameof(HeadingRateNoise)),
                    layback.ToXElement("LaybackDistance"));

                if (Route != null)
                {
                    // Only Id and Name are written here, with no Reverse attribute, so on reload
                    // routeId stays this Id as written.
                    element.Add(new XElement("Route",
                        new XAttribute("Id", Route.Id),
                        new XAttribute("Name", Route.Path)));
                }

                element.Add(offlineDistance.ToXElement("Offline"));
                element.Add(peakOfflineDistance.ToXElement("PeakOffline"));
                element.Add(new XElement(nameof(OfflinePeriod), offlinePeriod));
                element.Add(StartStation.ToXElement("Station"));
                element.Add(PositionNoise.ToXElement(nameof(PositionNoise)));
                element.Add(new XElement(nameof(StageType), this.StageType));
            }
            catch (Exception)
            {

            }

            return element;
        }

        /// <summary>
        /// Runtime state only: the station reached and the current speed. Configuration travels
        /// through ToXElement instead.
        /// </summary>
        public override XElement StateToXElement(XName name)
        {
            return new XElement(name,
                currentStation.ToXElement("CurrentDownline"),
                Speed.ToXElement("Speed"));
        }

        public override void StateFromXElement(XElement element)
        {
            // Missing elements keep the current values, so a partial state element is accepted.
            currentStation = (Length?)element.Element("CurrentDownline") ?? currentStation;
            Speed = (Speed?)element.Element("Speed") ?? Speed;
        }

        public StageType StageType
        {
            get => stageType;
            set
            {
                if (value == stageType)
                    return;
                stageType = value;

                NotifyOfPropertyChange(nameof(StageType));
            }
        }

        public string FilePath
        {
            get => filePath;
            set
            {
                if (value == filePath)
                    return;
                filePath = value;

                NotifyOfPropertyChange(nameof(FilePath));
            }
        }

        /// <summary>
        /// Clamped to the range from the negated SimulatedGeographic2DCircle.MaxSpeed up to that
        /// value, so negative speeds are kept. No change notification is raised.
        /// </summary>
        public Speed Speed
        {
            get => speed;
            set
            {
                speed = value;
                speed = speed.Clamp(SimulatedGeographic2DCircle.MaxSpeed.Inverse(), SimulatedGeographic2DCircle.MaxSpeed);
            }
        }

        public IGuidanceRoute Route { get; set; }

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

        public TimeSpan OfflinePeriod
        {
            get => offlinePeriod;
            set
            {
                offlinePeriod = value;

                // Values below MinPeriod are raised to it; for example 2 s becomes 5 s.
                if (offlinePeriod < MinPeriod)
                    offlinePeriod = MinPeriod;
            }
        }

        public Length StdDev
        {
            get => stdDev;
            set
            {
                if (stdDev != value)
                {
                    // The change check compares against the unclamped value. For example, setting
                    // 15 m stores 10 m, and setting 15 m again still notifies because 10 m differs
                    // from 15 m.
                    stdDev = value.Clamp(Length.Empty, Length.FromMetres(10));
                    NotifyConfigChanged();
                }
            }
        }

        public Length StartStation
        {
            get => startStation;
            set
            {
                // Changing the start station invalidates currentStation, so the next tick jumps to
                // the new start instead of continuing from the old position.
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

        /// <summary>
        /// Only LoadLookups assigns this list, and DoSimulation interpolates from it.
        /// </summary>
        public List<Lookup> Lookups { get; set; }

        /// <summary>
        /// Raised once per successful tick with the interpolated lookup, before any observations
        /// are published.
        /// </summary>
        public event EventHandler<EventArgs<Lookup>> PublishedLookupUpdated;

        public override void Load()
        {
            LoadLookups(FilePath);
        }

        /// <summary>
        /// Each line is parsed on its own, and lines that fail to parse, such as a header row, are
        /// skipped. If the file is missing, a message box is shown and Lookups stays empty rather
        /// than null.
        /// </summary>
        public void LoadLookups(string relativePath)
        {
            //load the file 
            Lookups = new List<Lookup>();
            // The path is resolved relative to Config.LocalDataProjectFolder, so FilePath values
            // like the default "PipelaySim/Dalmation.csv" are project-relative.
            string localPath = Path.Combine(Config.LocalDataProjectFolder, relativePath);
            if (File.Exists(localPath))
            {
                var text = File.ReadAllLines(localPath);
                foreach (var t in text)
                {
                    try
                    {
                        var lookup = Lookup.Parse(t);
                        Lookups.Add(lookup);
                    }
                    catch (Exception)
                    {
                        //continue
                    }
                }
                
            }
            else
            {
                MessageBox.Show($"Pipelay lookup file {localPath} does not exist");
            }
        }
        /// <summary>
        /// Resolves the route from the id read in the XElement constructor. A lookup failure is
        /// only traced, leaving Route null so DoSimulation returns early.
        /// </summary>
        public override void OnLoaded()
        {
            try
            {
                if (routeId != null)
                    Route = IoC.Get<IGuidanceObjectService>().FindGuidanceObject<IGuidanceRoute>(routeId.Value);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to find route data source: " + e.Message);
            }
        }

        public override void Unload()
        {
        }

        public override void OnUnloaded()
        {
        }

        /// <summary>
        /// The next DoSimulation tick will restart at StartStation.
        /// </summary>
        public void ResetToStart()
        {
            currentStation = Length.Invalid;
        }

        /// <summary>
        /// Expects a cumulative elapsed time. The offline offset uses it as an absolute phase, and
        /// movement uses its difference from the previous call.
        /// </summary>
        public override void DoSimulation(TimeSpan elapsed)
        {
            // If another call is still running, this call does nothing and leaves
            // prevElapsedSeconds untouched.
            if (Interlocked.CompareExchange(ref simulationInProgress, 1, 0) == 0)
            {
                try
                {
                    var route = Route;

                    if (route?.Segments == null)
                        return;

                    // Lateral offset = cos(2π·t/OfflinePeriod)·PeakOfflineDistance +
                    // OfflineDistance. For example, with a period of 20 s, peak 5 m and offline 2
                    // m: t=0 gives 7 m, t=5 gives 2 m, and t=10 gives -3 m.
                    var offlineOffsetDistance = Length.FromProjected2D(Math.Cos((2.0 * Math.PI / OfflinePeriod.TotalSeconds) * elapsed.TotalSeconds) * PeakOfflineDistance.Projected2DValue + OfflineDistance.Projected2DValue);

                    // Runs on the first tick and whenever the route hands out a different segment
                    // list instance. It rebuilds the tracker, re-derives the stationing direction
                    // and clears the previous motion values.
                    if (simulationSegments == null || !ReferenceEquals(simulationSegments, route?.Segments))
                    {
                        lock (padlock)
                        {
                            simulationSegments = route?.Segments;
                            if (simulationSegments != null && simulationSegments.Any())
                                isStationingReversed = simulationSegments[0].StationAtEnd < simulationSegments[0].StationAtStart;
                        }
                        routeTracker = new RouteTracker(simulationSegments);
                        var target = RouteHelpers.StationToPointOnRoute(simulationSegments, currentStation, offlineOffsetDistance);
                        segmentTrackingData = routeTracker.ProjectToRoute(target);

                        // Resets the time base so the first tick after a route change moves zero
                        // distance.
                        prevElapsedSeconds = elapsed.TotalSeconds;

                        previousGeographic2D = Geographic2D.Invalid;
                        previousVelocityX = Speed.Invalid;
                        previousVelocityY = Speed.Invalid;
                        previousFwdAzimuth = Angle.Empty;
                        previousHeadingVelocity = AngularVelocity.Invalid;
                    }

                    if (simulationSegments == null || routeTracker == null)
                        return;


                    Projected2D point;

                    /// update current station
                    if (currentStation == Length.Invalid)
                    {
                        // Starting or restarting: place the vessel at the start station without
                        // moving it this tick.
                        currentStation = startStation;
                        point = RouteHelpers.StationToPointOnRoute(simulationSegments, currentStation, offlineOffsetDistance);

                        segmentTrackingData = routeTracker.ProjectToRoute(point);
                    }
                    else
                    {
                        // Distance = speed × time step. For example, 2 m/s with elapsed 10 s and
                        // previous 9 s gives 2 m, which becomes -2 m on reversed stationing so the
                        // station still advances along the route.
                        var distance = speed.MetresPerSecond * (elapsed.TotalSeconds - prevElapsedSeconds);
                        if (isStationingReversed)
                            distance = -distance;
                        currentStation += Length.FromMetres(distance);

                        // If the new station has left the current segment's range, with the bounds
                        // ordered to match the stationing direction, the whole route is searched
                        // again. Otherwise the point is built on the current segment alone, which
                        // avoids a full route projection.
                        if ((!isStationingReversed &&
                             !currentStation.IsBetweenII(segmentTrackingData.Segment.StationAtStart, segmentTrackingData.Segment.StationAtEnd)) ||
                            (isStationingReversed &&
                             !currentStation.IsBetweenII(segmentTrackingData.Segment.StationAtEnd, segmentTrackingData.Segment.StationAtStart)))
                        {
                            point = RouteHelpers.StationToPointOnRoute(simulationSegments, currentStation, offlineOffsetDistance);

                            segmentTrackingData = routeTracker.ProjectToRoute(point);
                        }
                        else
                        {
                            point = segmentTrackingData.Segment.CreatePointOnLine(segmentTrackingData.Segment.GetDistanceFromStart(currentStation), offlineOffsetDistance);
                            segmentTrackingData = segmentTrackingData.Segment.ProjectToSegment(point);
                        }
                    }

                    var geo2 = point.ToGeographic2D();
                    // The segment's grid bearing is converted to a true heading at the vessel
                    // position, and this heading is used both as the published vessel heading and
                    // to orient the local frame.
                    var fwdAzimuth = Geodesy.Instance.Working.GridToTrueHeading(segmentTrackingData.ForwardBearing, geo2);
                    var timestamp = TimeController.SystemNow;
                    var lookup = LookupHelpers.Interpolate(Lookups, currentStation, StageType);
                    // If no lookup is found for this station, nothing is published this tick,
                    // though the time base is still updated in finally.
                    if(lookup == null)
                        return;

                    //fire an event for new lookup
                    PublishedLookupUpdated?.Invoke(this, (EventArgs<Lookup>)lookup);

                    // set vessel heading and seabed depth
                    vslHeadingDataSource.Publish(new HeadingObservation(timestamp, fwdAzimuth));
                    // SeabedDepth is negated so depth is published as an elevation.
                    seabedDepthDataSource.Publish(new ElevationObservation(timestamp, lookup.SeabedDepth.Inverse()));


                    //item 2, 3, 6, 9, 10
                    //transform back to geographic with lookup xyz
                    var transform = new MathEx.LocalCartesian(geo2.ToGeographic3D(lookup.VesselCrpOffset.Z), fwdAzimuth - Angle.FromDegrees(90), Geodesy.Instance.Working.Ellipsoid);
                    vesselCrpDataSource.Publish(new Geographic2DObservation(timestamp, geo2));
                    vesselCrpElevationDataSource.Publish(new ElevationObservation(timestamp, lookup.VesselCrpOffset.Z));

                    //item 4, 5
                    var structureBeaconOffset = lookup.StructcureBeaconOffset - lookup.VesselCrpOffset;
                    if (structureBeaconOffset.IsValid)
                    {
                        var structureBeacon = transform.Reverse(structureBeaconOffset);
                        structureBeaconDataSource.Publish(new Geographic2DObservation(timestamp, structureBeacon));
                        structureBeaconElevationDataSource.Publish(new ElevationObservation(timestamp, structureBeacon.Elevation));
                    }

                    //item 7, 8
                    var lowerTensionerOffset = new Engineering3D(0, 0, 20);
                    var lowerTensioner = transform.Reverse(lowerTensionerOffset);
                    lowerTensionerDataSource.Publish(new Geographic2DObservation(timestamp, lowerTensioner));
                    lowerTensionerElevationDataSource.Publish(new ElevationObservation(timestamp, lowerTensioner.Elevation));


                    //item 11, 12
                    var touchdownMonitorOffset = lookup.TouchdownMonitorOffset - lookup.VesselCrpOffset;
                    if (touchdownMonitorOffset.IsValid)
                    {
                        var touchdownMonitor = transform.Reverse(touchdownMonitorOffset);
                        touchdownMonitorDataSource.Publish(new Geographic2DObservation(timestamp, touchdownMonitor));
                        touchdownMonitorElevationDataSource.Publish(new ElevationObservation(timestamp, touchdownMonitor.Elevation));
                    }

                    //item 14
                    if (lookup.PipeEndADeclination.IsValid)
                        declinationDataSource.Publish(new AngleObservation(timestamp, lookup.PipeEndADeclination));

                    //item 15
                    if (lookup.TotalPipePayout.IsValid)
                        pipePayoutDataSource.Publish(new DistanceObservation(timestamp, lookup.TotalPipePayout));
                    else
                        pipePayoutDataSource.Publish(new DistanceObservation(timestamp, Length.Zero));

                    //item 16
                    if (lookup.PipeEndATension.IsValid)
                        pipeTensiondDataSource.Publish(new ForceObservation(timestamp, lookup.PipeEndATension));
                    else
                        pipeTensiondDataSource.Publish(new ForceObservation(timestamp, Force.Zero));

                    //17
                    if (lookup.WireEndBArcLength.IsValid)
                        arWirePayoutDataSource.Publish(new DistanceObservation(timestamp, lookup.WireEndBArcLength));
                    else
                        arWirePayoutDataSource.Publish(new DistanceObservation(timestamp, Length.ZeroDistance));

                    //18
                    if (lookup.WireTension.IsValid)
                        arWireTensionDataSource.Publish(new ForceObservation(timestamp, lookup.WireTension));
                    else
                        arWireTensionDataSource.Publish(new ForceObservation(timestamp, Force.Zero));
                }
                finally
                {
                    // Runs on every exit path, including early returns, so the next step is
                    // measured from this call and the guard is released.
                    prevElapsedSeconds = elapsed.TotalSeconds;
                    Interlocked.Exchange(ref simulationInProgress, 0);
                }

            }
        }

        #region Implementation of IAcceptCoordinates

        public string DisplayName => Name;
        public IReadOnlyList<IAcceptCoordinates> Children { get; }
        /// <summary>
        /// Accepts any valid single coordinate.
        /// </summary>
        public bool CanProcess(Projected2D coordinate)
        {
            return coordinate.IsValid;
        }
        public void Process(Projected2D coordinate)
        {
            // Reads the tracker into a local once, since DoSimulation can replace it. Before the
            // first tick builds a tracker, picks are ignored.
            var tracker = routeTracker;
            if (tracker == null)
                return;

            var dist = tracker.ProjectToRoute(coordinate);
            // Jumps the simulated vessel to the station nearest the picked point; the next tick
            // continues moving from there.
            currentStation = dist.Station;

            NotifyConfigChanged();
        }
        public bool CanProcess(IList<Projected2D> coordinates)
        {
            // Lists of coordinates are declined, so only single-coordinate picks move the vessel.
            return false;
        }
        public void Process(IList<Projected2D> coordinates)
        {


        }
        #endregion


    }
}
