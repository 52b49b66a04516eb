/*
 * Simulates a vessel and its ROVs moving along a guidance route, and streams synthetic sensor
 * messages over UDP to the local machine. On each DoSimulation tick the current station moves
 * forward by speed times the elapsed simulated time. That station becomes a grid point, shifted by
 * an offline offset that varies as a cosine, then a geographic touchdown point with a true
 * heading. From that point, ship and ROV body frames are built using configured along-line,
 * off-line and elevation offsets. Those frames feed GGA and HDT sentences, a proprietary SSB
 * acoustic sentence, and a framed profiler scan made by ray-casting beams against a pipe cylinder
 * and ground lines. Configured external processes start on load, stop on unload and restart on
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.MathEx;
using ElleVo.MathEx.Geometry;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Simulation.Models
{
  /// <summary>
  /// Keeps the tracking state between ticks: current station, route segments, tracker and last
  /// segment match. A flag stops two DoSimulation calls from ever running at the same time.
  /// </summary>
  internal class SimulatedNmeaPipelay : SimulationStrategyBase
  {
    #region Private Fields

    public const string DefaultName = "Simulated Pipelay (NMEA)";
    /// <summary>
    /// One client is reused for every send; the destination is always the loopback address, on the
    /// UDP port of each output.
    /// </summary>
    private readonly UdpClient udpClient = new UdpClient();
    /// <summary>
    /// Shared by all noise. Each draw is NextGaussian(0, 1) scaled by the standard deviation of the
    /// output it perturbs.
    /// </summary>
    private readonly GaussianRandom gaussianRandom = RandomFactory.CreateGaussianRandom();
    /// <summary>
    /// Elapsed seconds at the previous tick; the station step is speed times the difference between
    /// this and the current elapsed value.
    /// </summary>
    private double prevElapsedSeconds;
    /// <summary>
    /// Starts at zero, so RestartProcesses does nothing until TimeController.SystemNow reaches 10
    /// s.
    /// </summary>
    private TimeSpan lastTimeRestartProcesses = TimeSpan.Zero;
    /// <summary>
    /// Filled by StartProcesses. Each entry removes itself from its Exited handler, and
    /// StopProcesses clears the rest.
    /// </summary>
    private readonly List<Process> processes = new List<Process>();

    /// <summary>
    /// The DTM service is resolved on first use. Value is null when no service is registered, so
    /// every caller checks for null before querying.
    /// </summary>
    private readonly Lazy<IDtmQueryElevationStrategy> dtmQueryElevationStrategy = new Lazy<IDtmQueryElevationStrategy>(GetDtmStrategy);

    /// <summary>
    /// Built lazily in the same way, from the same DTM service, returning null when none is
    /// registered.
    /// </summary>
    private readonly Lazy<IDtmQueryElevationProfileStrategy> dtmQueryProfileStrategy = new Lazy<IDtmQueryElevationProfileStrategy>(GetDtmProfileStrategy);

    /// <summary>
    /// Guards the swap of simulationSegments together with isStationingReversed, so the two are set
    /// as a pair.
    /// </summary>
    private readonly object padlock;
    private Length currentStation;
    private IList<ISegment> simulationSegments;
    private RouteTracker routeTracker;
    private SegmentTrackingData segmentTrackingData;
    /// <summary>
    /// True when the first segment's station decreases from start to end. It flips the sign of each
    /// station step and the order of the segment bounds checked in DoSimulation.
    /// </summary>
    private bool isStationingReversed;
    /// <summary>
    /// 0 means idle and 1 means a tick is running; it is only changed through Interlocked calls.
    /// </summary>
    private int simulationInProgress;
    #endregion


    #region Nested Types
    /// <summary>
    /// Ship body frame and heading, produced by PublishVehicleData and consumed by the position
    /// outputs and by every ROV publish.
    /// </summary>
    private class ShipReference
    {
      #region Public Properties

      public BodyCartesian Crp
      {
        get; set;
      }

      public Angle Heading
      {
        get; set;
      }

      public bool IsValid
      {
        // Consumers return without sending anything when this is false, so a missing frame or
        // invalid heading silences every output that depends on the ship.
        get { return Crp != null && Heading.IsValid; }
      }

      #endregion Public Properties
    }
    #endregion // Nested Types

    #region Public Constructors

    public SimulatedNmeaPipelay()
      : this(Guid.NewGuid())
    {
    }

    /// <summary>
    /// Publishes once per second and starts with an Empty station; the route is resolved later, in
    /// OnLoaded or lazily in DoSimulation.
    /// </summary>
    public SimulatedNmeaPipelay(Guid id)
      : base()
    {
      TypeName = nameof(SimulatedNmeaPipelay);
      Interval = TimeSpan.FromSeconds(1);
      padlock = new object();
      Id = id;
      Name = DefaultName;

      DataSource = DataSourceFactory.Create(this);
      Config = new SimulatedNmeaPipelayConfig();
      CurrentStation = Length.Empty;
    }

    /// <summary>
    /// Reads the id from the Id attribute through an explicit Guid cast, then restores base fields
    /// and Config from the child element named Config.
    /// </summary>
    public SimulatedNmeaPipelay(XElement element)
      : this((Guid)element.Attribute(nameof(Id)))
    {
      FromXElement(element);
      Config.FromXElement(element.Element(nameof(Config)));
    }

    /// <summary>
    /// Returns null if the base serialization or the config serialization throws; the exception is
    /// swallowed.
    /// </summary>
    public override XElement ToXElement(XName name)
    {
      XElement element = null;
      try
      {
        element = base.ToXElement(name);
        element.Add(Config.ToXElement(nameof(Config)));
      }
      catch (Exception)
      {
      }

      return element;
    }

    /// <summary>
    /// Saves the station only for non-looping runs, because OnLoaded resets a looping run to
    /// StartStation anyway.
    /// </summary>
    public override XElement StateToXElement(XName name)
    {
      XElement element = new XElement(name);
      if (!Config.LoopBetweenStations)
      {
        element.Add(CurrentStation.ToXElement(nameof(CurrentStation)));
      }

      return element;
    }

    public override void StateFromXElement(XElement element)
    {
      if (element == null)
      {
        return;
      }

      if (!Config.LoopBetweenStations)
      {
        // If the element is missing the nullable cast gives null, and the current station is kept.
        CurrentStation = (Length?)element.Element(nameof(CurrentStation)) ?? CurrentStation;
      }
    }

    #endregion Public Constructors


    #region Public Properties

    public SimulatedNmeaPipelayConfig Config { get; private set; }
    public IGuidanceRoute Route { get; set; }

    /// <summary>
    /// Raises a change notification only when the value actually differs.
    /// </summary>
    public Length CurrentStation
    {
      get { return currentStation; }
      set
      {
        if (currentStation == value)
          return;

        currentStation = value;
        NotifyOfPropertyChange(nameof(CurrentStation));
      }
    }

    #endregion Public Properties

    #region Public Methods
    public override void Load()
    {
    }

    /// <summary>
    /// If the route lookup throws, the exception is logged and StartProcesses is skipped for this
    /// load.
    /// </summary>
    public override void OnLoaded()
    {
      try
      {
        if (Config.RouteId != null)
        {
          Route = IoC.Get<IGuidanceObjectService>().FindGuidanceObject<IGuidanceRoute>(Config.RouteId.Value);
        }
        if (Config.LoopBetweenStations)
        {
          CurrentStation = Config.StartStation;
        }

        StartProcesses();
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Failed to find route data source: " + ex.Message);
      }
    }

    public override void Unload()
    {
      StopProcesses();
    }

    public override void OnUnloaded()
    {
    }

    /// <summary>
    /// Swapping the config does not reload the route here; DoSimulation reloads it on the next tick
    /// when the route id no longer matches.
    /// </summary>
    public void UpdateConfig(SimulatedNmeaPipelayConfig config, bool resetSimulation)
    {
      Config = config;
      if (resetSimulation)
      {
        ResetSimulation();
      }
    }

    /// <summary>
    /// The station always goes back to StartStation, but restarting the processes is throttled by
    /// RestartProcesses.
    /// </summary>
    public void ResetSimulation()
    {
      CurrentStation = Config.StartStation;
      RestartProcesses();
    }

    private static IDtmQueryElevationStrategy GetDtmStrategy()
    {
      var dtmService = IoC.Get<IDtmService>();
      if (dtmService == null)
        return null;

      return new DtmQueryElevationBestSource(dtmService);
    }

    private static IDtmQueryElevationProfileStrategy GetDtmProfileStrategy()
    {
      var dtmService = IoC.Get<IDtmService>();
      if (dtmService == null)
        return null;

      return new DtmQueryElevationProfileBestSource(dtmService);
    }

    /// <summary>
    /// Example: with SystemNow at 25 s and the last restart at 20 s, the gap is 5 s, below 10 s, so
    /// the processes are left running.
    /// </summary>
    private void RestartProcesses()
    {
      // prevent multiple restarts in the same simulation time period (TimeSpan in TimeController not DateTime)
      if (TimeController.SystemNow - lastTimeRestartProcesses < TimeSpan.FromSeconds(10))
        return;

      StopProcesses();
      StartProcesses();
      lastTimeRestartProcesses = TimeController.SystemNow;
    }

    private void StartProcesses()
    {
      // No configured start infos means no processes; only entries with IsEnabled are launched.
      var processStartInfos = Config.ProcessStartInfos;
      if (processStartInfos == null)
        return;

      foreach (var p in processStartInfos)
      {
        if (p.IsEnabled)
        {
          try
          {
            var process = new Process
            {
              StartInfo = p.ProcessStartInfo,
              EnableRaisingEvents = true
            };
            // EnableRaisingEvents is required for Exited to fire. The handler disposes the process
            // and drops it from the tracked list.
            process.Exited += (sender, args) =>
            {
              process.Dispose();
              this.processes.Remove(process);
            };
            process.Start();
            this.processes.Add(process);
          }
          catch (Exception ex)
          {
            // A start failure is logged and the loop moves on to the next entry.
            Trace.WriteLine(ex);
          }
        }
      }
    }

    /// <summary>
    /// Each process is shut down in its own try block, so one failure does not leave the others
    /// running; the list is cleared afterwards.
    /// </summary>
    private void StopProcesses()
    {
      try
      {
        foreach (var p in processes)
        {
          try
          {
            // CloseMainWindow only asks the process to close; a process without a main window is
            // killed instead. Close then releases the handle without waiting for the process to exit.
            if (!p.CloseMainWindow() && !p.HasExited)
            {
              p.Kill();
            }
            p.Close();
          }
          catch (Exception ex)
          {
            Trace.WriteLine(ex);
          }
        }
        processes.Clear();
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }
    }

    /// <summary>
    /// Example, forward travel: start 100 m, end 500 m, current 501 m gives true. Reversed travel:
    /// start 500 m, end 100 m, current 99 m gives true. Forward travel with start at or beyond end
    /// never resets.
    /// </summary>
    private static bool ShouldResetToStart(Length currentStation, SegmentTrackingData segmentTrackingData, RouteTracker routeTracker, SimulatedNmeaPipelayConfig config)
    {
      // If we're not a looping simulation, or we don't have all the required data then we don't want to reset the simulation
      if (!config.LoopBetweenStations || !currentStation.IsValid || segmentTrackingData == null)
        return false;

      // If our start and end stations don't match the direction of travel
      if (routeTracker.IsForward && config.StartStation >= config.EndStation)
        return false;

      if (!routeTracker.IsForward && config.StartStation <= config.EndStation)
        return false;

      // If we don't have an end station, then we simply go to the ends of the route
      if (config.EndStation == null)
      {
        // Without an end station the route's last station acts as the limit, compared in the
        // direction of travel.
        if (routeTracker.IsForward)
          return currentStation > (routeTracker.StationAtEndOfRoute);
        else
          return currentStation < (routeTracker.StationAtEndOfRoute);
      }

      // If our ship has gone passed the end station, then we reset to the start
      if (routeTracker.IsForward)
        return currentStation > (config.EndStation.Value);
      else
        return currentStation < (config.EndStation.Value);
    }

    /// <summary>
    /// Each tick advances the station, keeps the segment match current, then publishes ship and ROV
    /// messages from the resulting touchdown point.
    /// </summary>
    public override void DoSimulation(TimeSpan elapsed)
    {
      // CompareExchange sets the flag to 1 only when it is 0, so an overlapping call returns at
      // once; the finally block clears it.
      if (Interlocked.CompareExchange(ref simulationInProgress, 1, 0) != 0)
        // simulation is already in progress
        return;

      try
      {
        // the route might not have been loaded at the time OnLoaded is called
        // if this is the case, we lazy load it here
        if (Route == null || Route.Id != Config.RouteId)
        {
          if (Config.RouteId != null)
          {
            Route = IoC.Get<IGuidanceObjectService>().FindGuidanceObject<IGuidanceRoute>(Config.RouteId.Value);
          }
        }

        // With no route or no segments nothing is published, and prevElapsedSeconds is not updated
        // on this path.
        if (Route?.Segments == null) return;

        // Offline offset equals cos(2π·t/period)·peak + offline. Example: period 60 s, peak 2 m,
        // offline 5 m gives 7 m at t = 0, 5 m at t = 15 s and 3 m at t = 30 s.
        var sinusoidalOffset = Length.FromProjected2D(
            Math.Cos(2 * Math.PI / Config.OfflinePeriod.TotalSeconds * elapsed.TotalSeconds) * Config.OfflinePeak.Projected2DValue
            + Config.Offline.Projected2DValue);

        // A reference comparison, so the tracker is rebuilt whenever the route exposes a different
        // segment list object.
        if (simulationSegments == null || !ReferenceEquals(simulationSegments, Route?.Segments))
        {
          lock (padlock)
          {
            simulationSegments = Route?.Segments;
            if (simulationSegments != null && simulationSegments.Any())
            {
              // The stationing direction is taken only from the first segment.
              isStationingReversed = simulationSegments[0].StationAtEnd < simulationSegments[0].StationAtStart;
            }
          }
          routeTracker = new RouteTracker(simulationSegments);
          Projected2D pointOnRoute = RouteHelpers.StationToPointOnRoute(simulationSegments, CurrentStation, sinusoidalOffset);
          segmentTrackingData = routeTracker.ProjectToRoute(pointOnRoute);

          // Resetting the previous elapsed time makes the step on this same tick zero, so the
          // station does not jump after a rebuild.
          prevElapsedSeconds = elapsed.TotalSeconds;
        }

        if (simulationSegments != null && routeTracker != null)
        {
          Projected2D pointOnRoute;
          // An Invalid station means starting at StartStation, with no step on this tick.
          if (CurrentStation == Length.Invalid)
          {
            CurrentStation = Config.StartStation;
            pointOnRoute = RouteHelpers.StationToPointOnRoute(simulationSegments, CurrentStation, sinusoidalOffset);
            segmentTrackingData = routeTracker.ProjectToRoute(pointOnRoute);
          }
          else
          {
            // Example: speed 2 m/s, previous elapsed 10 s, current elapsed 11.5 s gives 3 m, or −3
            // m on reversed stationing.
            var deltaStation = Config.Speed.MetresPerSecond * (elapsed.TotalSeconds - prevElapsedSeconds);
            if (isStationingReversed)
            {
              deltaStation = -deltaStation;
            }

            CurrentStation += Length.FromMetres(deltaStation);
            // After a reset the station may fall outside the cached segment, and the bounds check
            // below then sends it through a full-route lookup.
            if (ShouldResetToStart(CurrentStation, segmentTrackingData, routeTracker, Config))
            {
              ResetSimulation();
            }

            // Outside the cached segment's inclusive station range, the point is located on the
            // whole route. Inside it, only the cached segment is used, which avoids a route-wide
            // search.
            if (!isStationingReversed && !CurrentStation.IsBetweenII(segmentTrackingData.Segment.StationAtStart, segmentTrackingData.Segment.StationAtEnd) ||
                isStationingReversed && !CurrentStation.IsBetweenII(segmentTrackingData.Segment.StationAtEnd, segmentTrackingData.Segment.StationAtStart))
            {
              pointOnRoute = RouteHelpers.StationToPointOnRoute(simulationSegments, CurrentStation, sinusoidalOffset);
              segmentTrackingData = routeTracker.ProjectToRoute(pointOnRoute);
            }
            else
            {
              // The distance from the segment start gives an on-line point shifted sideways by the
              // offline offset. Projecting that point back refreshes the tracking data, including
              // the forward bearing.
              var offlineLength = segmentTrackingData.Segment.GetDistanceFromStart(CurrentStation);

              pointOnRoute = segmentTrackingData.Segment.CreatePointOnLine(offlineLength, sinusoidalOffset);
              segmentTrackingData = segmentTrackingData.Segment.ProjectToSegment(pointOnRoute);
            }
          }

          // The route bearing is a grid bearing; converting it at the touchdown point gives the
          // true azimuth used for every offset and heading.
          Geographic2D touchdownGeo2D = pointOnRoute.ToGeographic2D();
          Angle fwdAzimuth = Geodesy.Instance.Working.GridToTrueHeading(segmentTrackingData.ForwardBearing, touchdownGeo2D);

          // All messages from this tick share one timestamp.
          TimeSpan systemNow = TimeController.SystemNow;
          var shipReference = PublishVehicleData(systemNow, touchdownGeo2D, fwdAzimuth, Config.Ship);

          // When the ship cannot be placed, shipReference is null and each ROV call returns
          // without output.
          foreach (var rov in Config.Rovs)
          {
            PublishRovData(systemNow, shipReference, touchdownGeo2D, fwdAzimuth, rov);
          }
        }

        // Updated on every tick that reaches here, including ticks that only initialised the
        // station.
        prevElapsedSeconds = elapsed.TotalSeconds;
      }
      finally
      {
        Interlocked.Exchange(ref simulationInProgress, 0);
      }
    }

    /// <summary>
    /// Moves from the touchdown point along the azimuth by AlongLine, then by OffLine at azimuth +
    /// 90°. Elevation is the vehicle value plus the DTM height when relative and available, e.g. −3
    /// m on a −50 m seabed gives −53 m.
    /// </summary>
    private ShipReference PublishVehicleData(TimeSpan systemTime, Geographic2D touchdownGeo2D, Angle fwdAzimuth, Vehicle vehicle)
    {
      if (vehicle == null)
        return null;

      if (!touchdownGeo2D.IsValid || !fwdAzimuth.IsValid)
        return null;

      Geographic2D positionGeo2D = touchdownGeo2D;
      if (vehicle.AlongLine.IsValid && vehicle.AlongLine != Length.Empty)
      {
        positionGeo2D = Geodesy.Instance.Working.Direct(touchdownGeo2D, vehicle.AlongLine, fwdAzimuth);
      }

      if (vehicle.OffLine.IsValid && vehicle.OffLine != Length.Empty)
      {
        positionGeo2D = Geodesy.Instance.Working.Direct(positionGeo2D, vehicle.OffLine, fwdAzimuth + Angle.FromDegrees(90));
      }

      Length positionElevation = vehicle.Elevation;
      if (vehicle.ElevationRelativeToDtm && dtmQueryElevationStrategy.Value != null)
      {
        var dtmElevation = dtmQueryElevationStrategy.Value.QueryElevation(positionGeo2D);
        if (dtmElevation.IsValid)
        {
          positionElevation += dtmElevation;
        }
      }

      var headingYaw = fwdAzimuth + vehicle.HeadingOffset;
      // The body frame takes its yaw from the heading, with pitch and roll left Empty.
      var crp = new BodyCartesian(new LocalCartesian(new Geographic3D(positionGeo2D, positionElevation), Geodesy.Instance.Working.Ellipsoid), RotationSequence.YPR)
        .WithBodyState(positionGeo2D, positionElevation, BodyCartesianExtensions.YawFromHeadingRotation(headingYaw), Angle.Empty, Angle.Empty);
      var shipReference = new ShipReference()
      {
        Crp = crp,
        Heading = headingYaw
      };

      foreach (var positionOutput in vehicle.PositionOutputs)
      {
        PublishPosition(systemTime, positionOutput, shipReference);
      }

      foreach (var headingOutput in vehicle.HeadingOutputs)
      {
        PublishHeading(systemTime, headingOutput, headingYaw);
      }

      return shipReference;
    }

    /// <summary>
    /// Same placement rules as the ship. Output goes out only when the ship frame is valid, because
    /// the SSB sentence is expressed relative to that frame.
    /// </summary>
    private void PublishRovData(TimeSpan systemTime, ShipReference shipReference, Geographic2D touchdownGeo2D, Angle fwdAzimuth, Rov rov)
    {
      if (rov == null)
        return;

      if (shipReference == null || !shipReference.IsValid)
        return;

      if (!touchdownGeo2D.IsValid || !fwdAzimuth.IsValid)
        return;

      Angle rovHeading = fwdAzimuth + rov.HeadingOffset;
      PublishHeading(systemTime, rov.HeadingOutput, rovHeading);

      Geographic2D positionGeo2D = touchdownGeo2D;
      if (rov.AlongLine.IsValid && rov.AlongLine != Length.Empty)
      {
        positionGeo2D = Geodesy.Instance.Working.Direct(touchdownGeo2D, rov.AlongLine, fwdAzimuth);
      }

      if (rov.OffLine.IsValid && rov.OffLine != Length.Empty)
      {
        positionGeo2D = Geodesy.Instance.Working.Direct(positionGeo2D, rov.OffLine, fwdAzimuth + Angle.FromDegrees(90));
      }

      Length rovElevation = rov.Elevation;
      if (rov.ElevationRelativeToDtm && dtmQueryElevationStrategy.Value != null)
      {
        var dtmElevation = dtmQueryElevationStrategy.Value.QueryElevation(positionGeo2D);
        if (dtmElevation.IsValid)
        {
          rovElevation += dtmElevation;
        }
      }

      var crp = new BodyCartesian(new LocalCartesian(new Geographic3D(positionGeo2D, rovElevation), Geodesy.Instance.Working.Ellipsoid), RotationSequence.YPR)
        .WithBodyState(positionGeo2D, rovElevation, BodyCartesianExtensions.YawFromHeadingRotation(rovHeading), Angle.Empty, Angle.Empty);

      // Post-increment counters: SSB is sent when the count before increment is 1, 5, 9 and so on
      // (every fourth call), and profilers on 1, 4, 7 (every third). The slave profiler follows
      // the master's counter.
      if ((rov.SsbOutput.UpdateAttemptCount++) % 4 == 1)
      {
        PublishSsb(systemTime, rov.SsbOutput, shipReference, crp);
      }

      if ((rov.MasterProfiler.UpdateAttemptCount++) % 3 == 1)
      {
        PublishSkv4(systemTime, rov.MasterProfiler, crp, touchdownGeo2D, fwdAzimuth);
        PublishSkv4(systemTime, rov.SlaveProfiler, crp, touchdownGeo2D, fwdAzimuth);
      }
    }

    /// <summary>
    /// Takes the ROV point at the output offset, adds Gaussian noise to easting, northing and
    /// elevation, then expresses it in the ship body frame.
    /// </summary>
    private void PublishSsb(TimeSpan systemTime, SsbOutput ssbOutput, ShipReference shipReference, BodyCartesian rovReference)
    {
      if (ssbOutput == null || !ssbOutput.IsEnabled)
        return;

      if (shipReference == null || !shipReference.IsValid)
        return;

      if (rovReference == null)
        return;

      var rovGeo3D = rovReference.ToGeographic3D(ssbOutput.Offset);

      var elevationNoise = ssbOutput.ElevationStdDev * gaussianRandom.NextGaussian(0, 1);
      var gridPosition = rovGeo3D.ToProjected2D();
      var easting = gridPosition.Easting + ssbOutput.PositionStdDev * gaussianRandom.NextGaussian(0, 1);
      var northing = gridPosition.Northing + ssbOutput.PositionStdDev * gaussianRandom.NextGaussian(0, 1);
      var gridPositionNoise = new Projected2D(easting, northing);

      // The sentence carries X and Y as they are and Z negated, in metres to three decimals,
      // followed by the position standard deviation.
      var acousticPositionBody = shipReference.Crp.ToBody(new Geographic3D(gridPositionNoise.ToGeographic2D(), rovGeo3D.Elevation + elevationNoise));

      // Generate nmea sentence
      string sentence = string.Format(System.Globalization.CultureInfo.InvariantCulture, "$PSIMSSB,{0:HHmmss.ff},{1},A,,C,H,M,{2:F3},{3:F3},{4:F3},{5:F3},N,,,",
          TimeController.UtcFromSystem(systemTime), ssbOutput.BeaconCode,
          acousticPositionBody.X.Metres, acousticPositionBody.Y.Metres, -acousticPositionBody.Z.Metres, ssbOutput.PositionStdDev.Metres);
      // The checksum is computed over the body before the line ending is appended.
      sentence += NmeaSentence.GetChecksum(sentence);
      sentence += "\r\n";

      var sentenceBytes = Encoding.ASCII.GetBytes(sentence);
      // One datagram per sentence.
      udpClient.Send(sentenceBytes, sentenceBytes.Length, new IPEndPoint(IPAddress.Loopback, ssbOutput.UdpPort));
    }

    /// <summary>
    /// Builds one profiler scan: a pipe cylinder lies along the route around the touchdown point,
    /// ground lines come from DTM points, and each beam keeps its nearest hit.
    /// </summary>
    private void PublishSkv4(TimeSpan systemTime, SkV4ProfilerOutput outputConfig, BodyCartesian rovCrp, Geographic2D touchdownGeo2D, Angle pipeFwdAzimuth)
    {
      if (outputConfig == null || !outputConfig.IsEnabled || touchdownGeo2D == null || !touchdownGeo2D.IsValid)
        return;

      var profileStartingTime = TimeController.SystemNow;

      // The sensor frame is the ROV frame with a fixed 0°, 90°, −90° rotation and the output's
      // lever arm.
      var sensorEquipmentCrp = new SensorCartesian(rovCrp, RotationSequence.YPR)
        .WithSensorToBodyRotation(Angle.Empty, Angle.FromDegrees(90), Angle.FromDegrees(-90))
        .WithSensorLeverArm(outputConfig.Offset);

      // The pipe's height offset oscillates over two minutes. At t = 0 the cosine term is 1, so
      // the offset is the full diameter; at t = 60 s it reaches the starting range, the Inverse of
      // half the radius.
      var pipeRadius = outputConfig.PipeDiameter.Divide(2);
      var sectionStartingRange = pipeRadius.Divide(2).Inverse();
      var sectionEndingRange = pipeRadius.Multiply(2);
      var cyclePeriod = TimeSpan.FromMinutes(2);
      var temporalProgress = (Math.Cos(2 * Math.PI / cyclePeriod.TotalSeconds * systemTime.TotalSeconds) + 1) / 2;

      var slotCloseToPipe = Length.FromMetres((sectionEndingRange.Metres - sectionStartingRange.Metres) * temporalProgress + sectionStartingRange.Metres);
      // Two points 10 m either side of touchdown along the azimuth fix the pipe axis ends.
      var leftPoint = touchdownGeo2D.MoveBy(Length.FromMetres(10), pipeFwdAzimuth);
      var rightPoint = touchdownGeo2D.MoveBy(Length.FromMetres(-10), pipeFwdAzimuth);

      Length pipeElevationLeft = Length.Invalid;
      Length pipeElevationRight = Length.Invalid;
      // Ground reference points lie 20 m forward and aft along the sensor Y axis, plus the sensor
      // origin.
      Geographic3D pipeElevationPointForward = sensorEquipmentCrp.ToGeographic3D(new Engineering3D(Length.Empty, Length.FromMetres(20), Length.Empty));
      Geographic3D pipeElevationPointCenter = sensorEquipmentCrp.SensorOrigin;
      Geographic3D pipeElevationPointAft = sensorEquipmentCrp.ToGeographic3D(new Engineering3D(Length.Empty, Length.FromMetres(-20), Length.Empty));
      Length pipeElevationForward = Length.Invalid;
      Length pipeElevationCenter = Length.Invalid;
      Length pipeElevationAft = Length.Invalid;
      // The pipe axis ends sit at DTM height plus the slot offset; the reference points use bare
      // DTM height.
      if (dtmQueryElevationStrategy.Value != null)
      {
        pipeElevationLeft = dtmQueryElevationStrategy.Value.QueryElevation(leftPoint) + slotCloseToPipe;
        pipeElevationRight = dtmQueryElevationStrategy.Value.QueryElevation(rightPoint) + slotCloseToPipe;
        pipeElevationForward = dtmQueryElevationStrategy.Value.QueryElevation(pipeElevationPointForward);
        pipeElevationCenter = dtmQueryElevationStrategy.Value.QueryElevation(pipeElevationPointCenter);
        pipeElevationAft = dtmQueryElevationStrategy.Value.QueryElevation(pipeElevationPointAft);
      }
      // Any height the DTM cannot supply falls back to 2 m below the ROV origin.
      var defaultBottomElevation = rovCrp.BodyOrigin.Elevation - Length.FromMetres(2);
      if (!pipeElevationLeft.IsValid) pipeElevationLeft = defaultBottomElevation + slotCloseToPipe;
      if (!pipeElevationRight.IsValid) pipeElevationRight = defaultBottomElevation + slotCloseToPipe;
      if (!pipeElevationForward.IsValid) pipeElevationForward = defaultBottomElevation;
      if (!pipeElevationCenter.IsValid) pipeElevationCenter = defaultBottomElevation;
      if (!pipeElevationAft.IsValid) pipeElevationAft = defaultBottomElevation;
      var pipeCenterGeo3DLeft = new Geographic3D(leftPoint, pipeElevationLeft);
      var pipeCenterGeo3DRight = new Geographic3D(rightPoint, pipeElevationRight);
      var pipeCenterLeft = sensorEquipmentCrp.ToSensor(pipeCenterGeo3DLeft);
      var pipeCenterRight = sensorEquipmentCrp.ToSensor(pipeCenterGeo3DRight);
      pipeElevationPointForward = new Geographic3D(pipeElevationPointForward, pipeElevationForward);
      pipeElevationPointCenter = new Geographic3D(pipeElevationPointCenter, pipeElevationCenter);
      pipeElevationPointAft = new Geographic3D(pipeElevationPointAft, pipeElevationAft);
      var pipeReferenceForward = sensorEquipmentCrp.ToSensor(pipeElevationPointForward);
      var pipeReferenceCenter = sensorEquipmentCrp.ToSensor(pipeElevationPointCenter);
      var pipeReferenceAft = sensorEquipmentCrp.ToSensor(pipeElevationPointAft);

      // Example: sector 120°, rotation 10° gives a reported start of 110°. The beams themselves
      // run from 120° to 240°, because rotation is added back for the geometry. At 0.5° resolution
      // that is 241 beams.
      var startAngle = Angle.FromDegrees(180) - outputConfig.SectorWidth / 2 - outputConfig.Rotation;
      var stepSize = outputConfig.Resolution;
      var numPoints = (int)Math.Round(outputConfig.SectorWidth.DecimalDegrees / stepSize.DecimalDegrees + 1);
      // Beams are 30 m long in the sensor X-Y plane.
      var points = CreateBeamPoints(startAngle + outputConfig.Rotation, outputConfig.Resolution, numPoints, Length.FromMetres(30));

      var origin = new System.Windows.Media.Media3D.Point3D(0, 0, 0);

      var profilerPipeCenter = new System.Windows.Media.Media3D.Point3D(pipeCenterLeft.X.Metres, pipeCenterLeft.Y.Metres, pipeCenterLeft.Z.Metres);
      var profilerPipeCenterAft = new System.Windows.Media.Media3D.Point3D(pipeCenterRight.X.Metres, pipeCenterRight.Y.Metres, pipeCenterRight.Z.Metres);
      var pipeRadiusMetres = outputConfig.PipeDiameter.Metres / 2;

      // These hold the forward, center and aft references in that order. The two vectors run from
      // the center point toward forward and toward aft, forming the two ground lines.
      var pipeCenterLeftProjected = new Point(pipeReferenceForward.X.Metres, pipeReferenceForward.Y.Metres);
      var pipeCenterRightProjected = new Point(pipeReferenceCenter.X.Metres, pipeReferenceCenter.Y.Metres);
      var pipeCenterCenterProjected = new Point(pipeReferenceAft.X.Metres, pipeReferenceAft.Y.Metres);
      var rayPipeLeft = pipeCenterLeftProjected - pipeCenterRightProjected;
      var rayPipeRight = pipeCenterCenterProjected - pipeCenterRightProjected;

      var sigmaMm = outputConfig.RangeStdDev.Metres;
      var samples = new double[points.Count];
      var raysHittingPipeCount = 0;
      int? pipeStartScanIndex = null;
      // Beams with Y ≥ 0 test the forward ground line and the others the aft one. A pipe hit
      // replaces the range only if nearer, and pipeStartScanIndex records the first beam where
      // that happens.
      for (int i = 0; i < points.Count; i++)
      {
        var minRange = double.MaxValue;
        // Check intersection with flat ground
        if (points[i].Y >= 0)
        {
          Point? intersectionPt = Algorithms.RayRayIntersection(
              new Point(0, 0),
              new Vector(points[i].X, points[i].Y),
              pipeCenterRightProjected,
              rayPipeLeft
          );
          if (intersectionPt != null)
          {
            var rayOriginPt = new Point(0, 0);
            var len = (rayOriginPt - intersectionPt.Value).Length;
            if (len < minRange)
            {
              minRange = len;
            }
          }
        }
        else
        {
          // Check intersection with flat ground
          Point? intersectionPt = Algorithms.RayRayIntersection(
              new Point(0, 0),
              new Vector(points[i].X, points[i].Y),
              pipeCenterRightProjected,
              rayPipeRight
          );
          if (intersectionPt != null)
          {
            var rayOriginPt = new Point(0, 0);
            var len = (rayOriginPt - intersectionPt.Value).Length;
            if (len < minRange)
            {
              minRange = len;
            }
          }
        }

        // Check intersection with pipe
        if (Algorithms.RayCylinderIntersection(origin, points[i] - origin, profilerPipeCenter, profilerPipeCenterAft, pipeRadiusMetres, out var hit1, out var hit2))
        {
          // Find the closest intersection point from the origin (0,0)
          double hit1Dist = (origin - hit1).Length;
          double hit2Dist = (origin - hit2).Length;
          double minDist = Math.Min(hit1Dist, hit2Dist);

          if (minDist < minRange)
          {
            minRange = minDist;
            if (!pipeStartScanIndex.HasValue)
            {
              pipeStartScanIndex = i;
            }
          }

          raysHittingPipeCount++;
        }

        if (minRange == double.MaxValue)
        {
          // Assume ground is very far away
          minRange = 0;
        }

        // Add noise in the direction of the origin
        samples[i] = minRange <= 0 ? minRange : minRange + sigmaMm * gaussianRandom.NextGaussian(0, 1);
      }

      // Scan duration is the wall time spent computing this profile.
      var publishTimestamp = TimeController.SystemNow - profileStartingTime;

      // Example header: 1300 ASCII bytes give a length of 1310, written as "051E"; check number 37
      // is written as "25".
      string asciiContent = ToSkv4Ascii(systemTime, publishTimestamp, outputConfig, startAngle, stepSize, samples);
      var sampleBytes = Encoding.ASCII.GetBytes(asciiContent);

      var meanWaterEarlyCheckNumber = (byte)37;
      var meanWaterEarlyFlag = (byte)0;
      var displacementThresholdPercent = (byte)0;

      var protocolHeader = new StringBuilder("%D");
      protocolHeader.Append($"{sampleBytes.Length + 10:X4}");
      protocolHeader.Append($"{outputConfig.SlotNumber:X2}");
      protocolHeader.Append($"{meanWaterEarlyCheckNumber:X2}");
      protocolHeader.Append($"{meanWaterEarlyFlag:0}");
      protocolHeader.Append($"{displacementThresholdPercent:0}");

      var headerBytes = Encoding.ASCII.GetBytes(protocolHeader.ToString());
      // The header and the body go out as two separate datagrams to the same port.
      udpClient.Send(headerBytes, headerBytes.Length, new IPEndPoint(IPAddress.Loopback, outputConfig.UdpPort));

      udpClient.Send(sampleBytes, sampleBytes.Length, new IPEndPoint(IPAddress.Loopback, outputConfig.UdpPort));
    }

    /// <summary>
    /// Fixed-width fields: signed offsets in mm in X, Z, Y order, then tilt in 0.1 gon. Example
    /// start angle: 110° is 122.2 gon, times 16 gives "01956". Validation 0x01 | 0x10 = 17 gives
    /// "017", and a 2.345 m beam gives "02345".
    /// </summary>
    private string ToSkv4Ascii(TimeSpan systemTime, TimeSpan scanDuration, SkV4ProfilerOutput outputConfig, Angle startAngle, Angle stepSize, double[] samples)
    {
      StringBuilder asciiSkPipes = new StringBuilder();
      asciiSkPipes.Append((outputConfig.Offset.X.Millimetres).ToString("+00000;-00000")); // scanning_offset_X (in mm)
      asciiSkPipes.Append((outputConfig.Offset.Z.Millimetres).ToString("+00000;-00000")); // scanning_offset_Z (in mm)
      asciiSkPipes.Append((outputConfig.Offset.Y.Millimetres).ToString("+00000;-00000")); // scanning_offset_Y (in mm)
      asciiSkPipes.Append((outputConfig.Rotation.Gradians * 10).ToString("+00000;-00000")); // scanning_tilt_value (in 0.1 gon)
      asciiSkPipes.Append((-10).ToString("+00000;-00000")); // gain (unused, not displayed by legacy Fw)
      asciiSkPipes.Append(samples.Length.ToString("00000")); // n_beams
      asciiSkPipes.Append((startAngle.Gradians * 16).ToString("00000")); // sector_from (in 0.1280 gon)
      asciiSkPipes.Append((stepSize.Gradians * 16).ToString("+000;-000")); // sector_increment (in 0.1280 gon)
      asciiSkPipes.Append(15006.ToString("00000")); // speed_of_sound: set it faster than needed so in case of thick debris clouds we still get good results from data frames, the data will sort of be aligned with the pipe positions from the FPGA. This is not recommended or needed on wells, but is required for pipelay and burial
      var timestampUtc = TimeController.UtcFromSystem(systemTime);
      asciiSkPipes.Append($"{timestampUtc:HHmmssff}"); // scanning_time_UTC (in x100 seconds)
      asciiSkPipes.Append(scanDuration.TotalMilliseconds.ToString("00000")); // scanning_time (in ms)
      byte validation = 0;
      validation |= 0x01;
      validation |= 0x10;
      asciiSkPipes.Append($"{validation:000}"); // validation
      foreach (double i in samples)
      {
        asciiSkPipes.Append((i * 1000).ToString("00000")); // n-th beam (in mm)
      }

      asciiSkPipes.Append("\r\n");

      return asciiSkPipes.ToString();
    }

    /// <summary>
    /// Angles are measured from +X toward +Y, so 180° at 30 m gives (−30, 0, 0).
    /// </summary>
    private static IList<System.Windows.Media.Media3D.Point3D> CreateBeamPoints(Angle startScanAngle, Angle stepSize, int numPoints, Length beamRange)
    {
      var startScanDelta = startScanAngle.Radians;
      var deltaAngle = stepSize.Radians;
      var points = new List<System.Windows.Media.Media3D.Point3D>(numPoints);

      var beamLength = beamRange.Metres;
      for (int i = 0; i < numPoints; i++)
      {
        double angle = startScanDelta + deltaAngle * i;
        double x = beamLength * Math.Cos(angle);
        double y = beamLength * Math.Sin(angle);
        points.Add(new System.Windows.Media.Media3D.Point3D(x, y, 0));
      }
      return points;
    }

    /// <summary>
    /// Applies the lever arm in the ship frame and adds grid noise to the horizontal position only.
    /// The datum is converted from the working datum to WGS84 for GGA; any failure is swallowed so
    /// the other outputs still send.
    /// </summary>
    private void PublishPosition(TimeSpan systemTime, PositionOutput positionOutput, ShipReference shipReference)
    {
      if (positionOutput == null || !positionOutput.IsEnabled)
        return;

      if (shipReference == null || !shipReference.IsValid)
        return;

      try
      {
        var shipCrp = shipReference.Crp;
        var posGeo3D = shipCrp.ToGeographic3D(positionOutput.Offset);

        var gridPosition = posGeo3D.ToProjected2D();
        var easting = gridPosition.Easting + positionOutput.PositionStdDev * gaussianRandom.NextGaussian(0, 1);
        var northing = gridPosition.Northing + positionOutput.PositionStdDev * gaussianRandom.NextGaussian(0, 1);
        var gridPositionNoise = new Projected2D(easting, northing);
        var wgs84Position = Geodesy.Instance.WGS84.FromWorking(gridPositionNoise.ToGeographic2D());

        var gga = new NmeaGga(systemTime, Geodesy.Instance.Working)
        {
          Geographic2D = wgs84Position,
          Altitude = posGeo3D.Elevation
        };

        var asciiContent = gga.CodeSentence();
        var sampleBytes = Encoding.ASCII.GetBytes(asciiContent);

        udpClient.Send(sampleBytes, sampleBytes.Length, new IPEndPoint(IPAddress.Loopback, positionOutput.UdpPort));
      }
      catch (Exception)
      {
        // suppress exception
      }
    }

    /// <summary>
    /// The sent heading is the input heading plus the output's own offset plus Gaussian noise;
    /// failures are swallowed like position outputs.
    /// </summary>
    private void PublishHeading(TimeSpan systemTime, HeadingOutput headingOutput, Angle heading)
    {
      if (headingOutput == null || !headingOutput.IsEnabled)
        return;

      if (!heading.IsValid)
        return;

      try
      {
        var addedNoise = headingOutput.HeadingStdDev * gaussianRandom.NextGaussian(0, 1);
        var hdt = new NmeaHdt(systemTime)
        {
          Heading = heading + headingOutput.HeadingOffset + addedNoise
        };

        var asciiContent = hdt.CodeSentence();
        var sampleBytes = Encoding.ASCII.GetBytes(asciiContent);

        udpClient.Send(sampleBytes, sampleBytes.Length, new IPEndPoint(IPAddress.Loopback, headingOutput.UdpPort));
      }
      catch (Exception)
      {
        // suppress exception
      }
    }
    #endregion Public Methods
  }
}
