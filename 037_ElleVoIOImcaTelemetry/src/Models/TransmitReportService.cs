/*
 * Builds one telemetry report per tick from several live sources and writes it as ASCII text to an
 * output shared through IWritableIo. A periodic loop calls OnPeriodicAsync. That method calls
 * GetTransmitReport, which samples the interpolated body state, the selected route guidance, four
 * scalar observation providers and the cached anchor spreads; the method then formats the result
 * and writes the bytes. ApplyConfig points every source at the ids in Config and sets the loop
 * interval, and it runs from the constructor and again on each UpdateConfig. Dispose stops the
 * loop and then releases every observer and provider.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Calculations;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.IO.ImcaTelemetry.Models;

internal class TransmitReportService : IDisposable
{
    private readonly IWritableIo _writableIo;
    private readonly InterpolatedBodyStateObserver referenceBodyStateObserver;
    private readonly ObservationDataProviderEx<ElevationObservation, Length> bathyDepthProvider;
    private readonly ObservationDataProviderEx<DistanceObservation, Length> bathyAltitudeProvider;
    private readonly ObservationDataProviderEx<DistanceObservation, Length> burialProvider;
    private readonly ObservationDataProviderEx<ForceObservation, Force> tensionProvider;
    private readonly ObservationObserverEx<AnchorSpreadObservation> activeAnchorSpreadObserver;
    private readonly ObservationObserverEx<AnchorSpreadObservation> proposedAnchorSpreadObserver;
    private AnchorSpreadObservation activeAnchorSpreadObservation;
    private AnchorSpreadObservation proposedAnchorSpreadObservation;
    private PointToRouteGuidance routeGuidance = PointToRouteGuidance.None;
    private AsyncProcessingLoop asyncProcessingLoop;

    public static TransmitReportService Create(TransmitReportConfig config, IWritableIo writableIo, IGeographic2DCrs outputGeographic2DCrs)
    {
        return new TransmitReportService(config, writableIo, outputGeographic2DCrs);
    }

    public TransmitReportService(TransmitReportConfig config, IWritableIo writableIo, IGeographic2DCrs outputGeographic2DCrs)
    {
        _writableIo = writableIo;

        Config = config;
        Geographic2DCrs = outputGeographic2DCrs;

        referenceBodyStateObserver = new InterpolatedBodyStateObserver(TimeSpan.FromSeconds(30));

        // Each provider pairs its config with a selector that pulls the scalar out of that
        // observation type, and is also given the Invalid value of the matching unit.
        bathyDepthProvider = new ObservationDataProviderEx<ElevationObservation, Length>(Config.BathyDepthConfig, o => o.Elevation, Length.Invalid);
        bathyAltitudeProvider = new ObservationDataProviderEx<DistanceObservation, Length>(Config.BathyAltitudeConfig, o => o.Distance, Length.Invalid);
        burialProvider = new ObservationDataProviderEx<DistanceObservation, Length>(Config.BurialConfig, o => o.Distance, Length.Invalid);
        tensionProvider = new ObservationDataProviderEx<ForceObservation, Force>(Config.TensionConfig, o => o.Force, Force.Invalid);

        // The handlers only cache the latest anchor spread; GetTransmitReport reads these cached
        // fields rather than waiting for a new observation.
        activeAnchorSpreadObserver = new ObservationObserverEx<AnchorSpreadObservation>(OnActiveAnchorSpreadObservation);
        proposedAnchorSpreadObserver = new ObservationObserverEx<AnchorSpreadObservation>(OnProposedAnchorSpreadObservation);

        // The loop starts here, and ApplyConfig then sets its Interval from Config.OutputInterval.
        asyncProcessingLoop = new AsyncProcessingLoop();
        asyncProcessingLoop.Start(OnPeriodicAsync, CancellationToken.None);

        ApplyConfig();
    }

    public TransmitReportConfig Config { get; private set; }
    public Guid Id => Config.Id;
    public string Descriptor => Config.Descriptor;
    public IGeographic2DCrs Geographic2DCrs { get; private set; }

    void OnActiveAnchorSpreadObservation(object sender, AnchorSpreadObservation obs)
    {
        activeAnchorSpreadObservation = obs;
    }

    void OnProposedAnchorSpreadObservation(object sender, AnchorSpreadObservation obs)
    {
        proposedAnchorSpreadObservation = obs;
    }

    /// <summary>
    /// A null config is ignored and the current one stays in force; otherwise the new output CRS is
    /// stored before ApplyConfig, so the next report converts into it.
    /// </summary>
    public void UpdateConfig(TransmitReportConfig config, IGeographic2DCrs outputGeographic2DCrs)
    {
        if (config is null)
            return;
        this.Config = config;
        this.Geographic2DCrs = outputGeographic2DCrs;
        ApplyConfig();
    }

    protected void ApplyConfig()
    {
        referenceBodyStateObserver.DataSourceId = Config.PositionDataSourceId;
        routeGuidance = RouteGuidanceManager.FindRouteGuidanceCalculation(Config.RouteGuidanceId);
        // When the lookup returns None it is turned into null, so the null-conditional chains in
        // GetTransmitReport yield an empty line name and Invalid Kp and Dcc.
        if (routeGuidance == PointToRouteGuidance.None)
            routeGuidance = null;

        bathyDepthProvider.UpdateConfig(Config.BathyDepthConfig);
        bathyAltitudeProvider.UpdateConfig(Config.BathyAltitudeConfig);
        burialProvider.UpdateConfig(Config.BurialConfig);
        tensionProvider.UpdateConfig(Config.TensionConfig);

        // The cached spread is dropped only when the configured source id differs from the current
        // one, so a spread from a previous source is not reported once the source changes.
        if (activeAnchorSpreadObserver.DataSource?.Id != Config.ActiveAnchorSpreadDataSourceId)
            activeAnchorSpreadObservation = null;
        activeAnchorSpreadObserver.UpdateSource(Config.ActiveAnchorSpreadDataSourceId);
        if (proposedAnchorSpreadObserver.DataSource?.Id != Config.ProposedAnchorSpreadDataSourceId)
            proposedAnchorSpreadObservation = null;
        proposedAnchorSpreadObserver.UpdateSource(Config.ProposedAnchorSpreadDataSourceId);
        asyncProcessingLoop.Interval = Config.OutputInterval;
    }

    public TransmitReport GetTransmitReport(TimeSpan systemTime)
    {
        // Body state is read for the requested time, limited by Config.MaxAge.
        referenceBodyStateObserver.ReadBodyState(systemTime, Config.MaxAge,
            out Geographic2D position, out Length positionStdDev, out Length mllwDepth, out Length height,
            out Angle heading, out Angle pitch, out Angle roll);

        // Position is converted from the working CRS into the output CRS, as are both anchor
        // spreads, which stay null until their observers have delivered an observation. Source and
        // status are always Unspecified in reports built here.
        TransmitReport transmitReport = new()
        {
            Descriptor = Config.Descriptor,
            UtcTimeOfDay = TimeController.UtcFromSystem(systemTime).TimeOfDay,
            Geographic2D = Geographic2DCrs.FromWorking(position),
            Height = height,
            PositionStdDev = positionStdDev,
            PositionSource = PositionSource.Unspecified,
            PositionStatus = PositionStatus.Unspecified,
            LineName = routeGuidance?.ToItem?.Path ?? string.Empty,
            Dcc = routeGuidance?.PointToRouteTracking?.SegmentTrackingData?.OffSegmentDistance.Inverse() ?? Length.Invalid,
            Kp = routeGuidance?.PointToRouteTracking?.SegmentTrackingData?.Station ?? Length.Invalid,
            Heading = heading,
            Pitch = pitch,
            Roll = roll,
            BathyDepth = bathyDepthProvider.GetObsValue().Inverse(),
            BathyAltitude = bathyAltitudeProvider.GetObsValue(),
            Burial = burialProvider.GetObsValue(),
            Tension = tensionProvider.GetObsValue(),
            ActiveAnchorSpread = activeAnchorSpreadObservation?.Anchors.Transform(Geographic2DCrs),
            ProposedAnchorSpread = proposedAnchorSpreadObservation?.Anchors.Transform(Geographic2DCrs),
        };

        return transmitReport;
    }

    #region Asynchronous Processing
    Task OnPeriodicAsync()
    {
        // A disabled report skips the tick entirely, so nothing is sampled or written until
        // Config.IsEnabled is true again.
        if (Config.IsEnabled is false)
            return Task.CompletedTask;

        TimeSpan systemNow = TimeController.SystemNow;
        TransmitReport transmitReport = GetTransmitReport(systemNow);
        string message = transmitReport?.FormatReport();

        // A null message writes nothing; ASCII encoding turns any non-ASCII character in the
        // formatted text into a question mark.
        if (message is not null)
        {
            byte[] messageBytes = Encoding.ASCII.GetBytes(message);
            _writableIo.WriteData(messageBytes, 0, messageBytes.Length);
        }
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        // The loop is stopped before the observers and providers its ticks read are disposed.
        asyncProcessingLoop.Stop();

        referenceBodyStateObserver.Dispose();
        bathyDepthProvider.Dispose();
        bathyAltitudeProvider.Dispose();
        burialProvider.Dispose();
        tensionProvider.Dispose();
        activeAnchorSpreadObserver.Dispose();
        proposedAnchorSpreadObserver.Dispose();
    }

    #endregion
}
