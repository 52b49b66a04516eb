/*
 * Seabed elevation calculation driven by a one-second timer. Each tick reads the altitude below
 * the transducer and the body's position, elevation, heading, pitch and roll, all limited to
 * samples at most 30 s old. From these it derives the corrected sensor elevation, corrected
 * altitude, seabed elevation and seabed position. Outputs are published only when a fresh altitude
 * observation exists, each one only if valid, and all are stamped with that observation's system
 * time. Every tick also replaces State and raises StateChanged; UpdateConfig pushes the config
 * into the provider and observer and is called by OnLoaded before the timer is created.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.SeabedElevation.Events;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Rotations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.SeabedElevation.Models;

internal class SeabedElevationCalculation : ICalculation, IUniqueName, ILoadable
{
    internal static readonly string CalculationType = "SeabedElevation";

    internal static readonly string CalculationTypeDisplayName = "Seabed elevation";

    internal static readonly string CalculationDescription =
        "Calcuates the seabed elevation using a vessel mounted altitude sensor";

    /// <summary>
    /// Source of body position, elevation and attitude; its DataSourceId is set from
    /// Config.SensorPositionDataSourceId in UpdateConfig.
    /// </summary>
    private readonly BodySnapshotObserverEx bodyStateObserver;

    /// <summary>
    /// Created only in OnLoaded, so it is null until then.
    /// </summary>
    private NonDriftingTimer? updateTimer;

    private DataSource<ElevationObservation> seabedElevationDataSource;

    private DataSource<Geographic2DObservation> seabedGeographic2DDataSource;

    private DataSource<DistanceObservation> correctedSensorAltitudeDataSource;

    private DataSource<ElevationObservation> correctedSensorElevationDataSource;

    /// <summary>
    /// Config must exist before Name is set, since Name writes through to Config.Name, and before
    /// the altitude provider is built from Config.ObservationSetupConfig.
    /// </summary>
    public SeabedElevationCalculation(Guid id)
    {
        Id = id;

        Config = new SeabedElevationConfig();
        Name = "Seabed elevation";
        State = CalculationState.Invalid;

        DataSource = DataSourceFactory.Create(this);
        seabedElevationDataSource =
            DataSource.AddChild<ElevationObservation>("SeabedElevation", "Seabed Elevation", null);
        seabedGeographic2DDataSource =
            DataSource.AddChild<Geographic2DObservation>("SeabedGeographic2D", "Seabed Geographic2D", null);
        correctedSensorAltitudeDataSource =
            DataSource.AddChild<DistanceObservation>("CorrectedSensorAltitude", "Corrected Sensor Altitude", null);
        correctedSensorElevationDataSource =
            DataSource.AddChild<ElevationObservation>("CorrectedSensorElevation", "Corrected Sensor Elevation", null);

        TextItem = null;

        ViewModelFactory = new SeabedElevationCalculationViewModelFactory(this);

        bodyStateObserver = new BodySnapshotObserverEx();

        // Reads the Distance of each DistanceObservation and falls back to Length.Invalid.
        DistanceBelowTransducerProvider = new ObservationDataProviderEx<DistanceObservation, Length>(
            Config.ObservationSetupConfig, observation => observation.Distance, Length.Invalid);
    }

    public XElement ToXElement(XName name)
    {
        var element = Config.ToXElement(name);
        element.Add(new XAttribute("Version", 1.0));
        element.Add(new XAttribute("Type", CalculationType));
        element.Add(new XAttribute("Id", Id));

        return element;
    }

    public void FromXElement(XElement element)
    {
        Config.FromXElement(element);
    }

    /// <summary>
    /// Reads the element into the existing Config, then reapplies that same object so the provider
    /// and observer follow it.
    /// </summary>
    public void ApplyConfig(XElement element)
    {
        Config.FromXElement(element);
        UpdateConfig(Config);
    }

    #region ICalculation methods

    public Guid Id { get; }

    /// <summary>
    /// Has no separate field: reads and writes go straight to Config.Name, so replacing Config also
    /// changes Name.
    /// </summary>
    public string Name { get => Config.Name; set => Config.Name = value; }

    public string? Description { get; set; }

    public Color Color { get; set; }

    public DataSource DataSource { get; }

    public TextItem? TextItem { get; }

    public ICalculationViewModelFactory ViewModelFactory { get; private set; }

    public SeabedElevationConfig Config { get; private set; }

    public CalculationState State { get; private set; }

    public ObservationDataProviderEx<DistanceObservation, Length> DistanceBelowTransducerProvider { get; private set; }

    public event EventHandler? ConfigChanged;

    public void NotifyConfigChanged()
    {
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler<CalculationStateEventArgs>? StateChanged;


    /// <summary>
    /// Stores the state before raising the event, so a handler that reads State sees the new value.
    /// Exceptions from handlers are swallowed, so the timer tick still completes.
    /// </summary>
    private void NotifyCalculationStateChanged(CalculationState state)
    {
        State = state;
        try
        {
            StateChanged?.Invoke(this, state);
        }
        catch
        {
            /* eat it because we don't know who is holding the event */
        }
    }

    #endregion

    #region ILoadable methods

    public void Load()
    {
        /* not used */
    }

    /// <summary>
    /// Applies the current config before the timer exists, so the first tick already uses the
    /// configured provider settings and data source id.
    /// </summary>
    public void OnLoaded()
    {
        UpdateConfig(Config);
        updateTimer = new NonDriftingTimer
        {
            Interval = TimeSpan.FromSeconds(1.0),
            Callback = DoUpdate
        };
    }

    /// <summary>
    /// Disposes the timer before the observer and provider it reads from.
    /// </summary>
    public void Unload()
    {
        updateTimer?.Dispose();
        bodyStateObserver.Dispose();
        DistanceBelowTransducerProvider.Dispose();
    }

    public void OnUnloaded()
    {
        /* not used */
    }

    #endregion

    /// <summary>
    /// Expects a non-null config. Name is assigned before Config is replaced, so the new name is
    /// also written into the outgoing config object; the new config is stored last.
    /// </summary>
    internal void UpdateConfig(SeabedElevationConfig config)
    {
        Name = config.Name;
        DistanceBelowTransducerProvider.UpdateConfig(config.ObservationSetupConfig);
        bodyStateObserver.DataSourceId = config.SensorPositionDataSourceId;

        Config = config;
    }

    private void DoUpdate(object? state)
    {
        // Samples older than this count as missing, so the fallback values below are used instead.
        var maxAge = TimeSpan.FromSeconds(30);

        var altitudeObs = DistanceBelowTransducerProvider.GetObsTimeStampedValue(maxAge);

        var bodyGeo2D = bodyStateObserver.GetGeographic2D(maxAge, Geographic2D.Invalid);
        var bodyElev = bodyStateObserver.GetElevation(maxAge, Length.Invalid);
        Angle bodyHeading = bodyStateObserver.GetHeading(maxAge, Angle.Invalid);
        // Pitch and roll fall back to Angle.Empty, while heading, position and elevation fall back
        // to Invalid.
        Angle bodyPitch = bodyStateObserver.GetPitch(maxAge, Angle.Empty);
        Angle bodyRoll = bodyStateObserver.GetRoll(maxAge, Angle.Empty);

        // When there is no fresh altitude observation this becomes Invalid, and DoCalc then
        // returns only the input flags.
        var measuredAlt = altitudeObs?.Value ?? Length.Invalid;

        var result = DoCalc(bodyGeo2D, bodyElev, bodyHeading, bodyPitch, bodyRoll, measuredAlt,
            Config.CorrectAltitudeForAttitude);

        // Without an altitude observation there is no timestamp to publish with, so nothing is
        // published; the state below is still updated.
        if (altitudeObs != null)
        {
            if (result.SeabedElevation.IsValid)
                seabedElevationDataSource.Publish(
                    new ElevationObservation(altitudeObs.SystemTime, result.SeabedElevation));

            if (result.SeabedGeographic2D.IsValid)
                seabedGeographic2DDataSource.Publish(
                    new Geographic2DObservation(altitudeObs.SystemTime, result.SeabedGeographic2D));

            if (result.CorrectedAltitude.IsValid)
                correctedSensorAltitudeDataSource.Publish(
                    new DistanceObservation(altitudeObs.SystemTime, result.CorrectedAltitude));

            if (result.CorrectedSensorElevation.IsValid)
                correctedSensorElevationDataSource.Publish(
                    new ElevationObservation(altitudeObs.SystemTime, result.CorrectedSensorElevation));
        }

        NotifyCalculationStateChanged(result);
    }

    /// <summary>
    /// First sets a flag for each valid input. If both altitude and body elevation are valid, it
    /// rotates the sensor mounting offsets and the altitude vector by heading, pitch and roll to
    /// get the corrected sensor elevation, corrected altitude and seabed elevation. If the position
    /// is also valid, it shifts the position to the seabed point. Fields not reached keep the
    /// Invalid defaults set by the CalculationState constructor.
    /// </summary>
    private CalculationState DoCalc(Geographic2D bodyGeo2D, Length bodyElev, Angle bodyHeading, Angle bodyPitch,
        Angle bodyRoll, Length measuredAltitude, bool correctAltitudeForAttitude)
    {
        var result = new CalculationState();

        if (measuredAltitude.IsValid)
            result.CalculationStateFlags |= CalculationStateFlags.AltitudeDataValid;

        if (bodyGeo2D.IsValid)
            result.CalculationStateFlags |= CalculationStateFlags.Geographic2DValid;

        if (bodyElev.IsValid)
            result.CalculationStateFlags |= CalculationStateFlags.ElevationValid;

        if (bodyHeading.IsValid)
            result.CalculationStateFlags |= CalculationStateFlags.HeadingValid;

        // Attitude counts as valid only when pitch and roll are both valid.
        if (bodyPitch.IsValid && bodyRoll.IsValid)
            result.CalculationStateFlags |= CalculationStateFlags.AttitudeValid;

        // Elevation cannot be derived without both values; the flags set so far are still
        // returned.
        if (!measuredAltitude.IsValid || !bodyElev.IsValid)
            return result;

        result.MeasuredBodyGeographic2D = bodyGeo2D;
        result.MeasuredBodyElevation = bodyElev;
        result.MeasuredAltitude = measuredAltitude;
        result.MeasuredBodyHeading = bodyHeading;
        result.MeasuredBodyPitch = bodyPitch;
        result.MeasuredBodyRoll = bodyRoll;

        // Applies the configured C-O correction to the measured altitude before it is used.
        var corrAlt = measuredAltitude + Config.AltitudeCMinusO;

        var rotation = new Rotation3D(bodyHeading, bodyPitch, bodyRoll);
        // Mounting offsets of the sensor, expressed after rotation by the body attitude.
        var transFromAntennaPos =
            rotation.TranslateEngineering3D(Config.MountingData.XOffset, Config.MountingData.YOffset,
                Config.MountingData.ZOffset);

        // The corrected altitude as a vector pointing down. It stays straight down unless
        // CorrectAltitudeForAttitude is set; in that case it is rotated by the attitude, which can
        // move part of it into X and Y.
        var deltaRotated = new Engineering3D(Length.Empty, Length.Empty, corrAlt.Inverse());
        if (correctAltitudeForAttitude)
            deltaRotated = rotation.TranslateEngineering3D(Length.Empty, Length.Empty, corrAlt.Inverse());

        // Negated back to a positive distance. With no attitude correction this equals corrAlt;
        // for example, 20 m measured plus a 0.5 m C-O gives 20.5 m.
        result.CorrectedAltitude = deltaRotated.Z.Inverse();

        // Example: a body elevation of 10 m, a rotated mounting Z of -2 m and a corrected altitude
        // of 20 m straight down give a corrected sensor elevation of 8 m and a seabed elevation of
        // -12 m.
        var corrabedZ = bodyElev + transFromAntennaPos.Z + deltaRotated.Z;

        result.CorrectedSensorElevation = bodyElev + transFromAntennaPos.Z;
        result.SeabedElevation = corrabedZ;
        if (corrabedZ.IsValid)
            result.CalculationStateFlags |= CalculationStateFlags.SeabedElevationValid;

        //compute geographic coordinates
        if (bodyGeo2D.IsValid)
        {
            // Filled in by MetersPerDegree for the body's latitude.
            var latMetersPerDeg = 0.0;
            var lonMetersPerDeg = 0.0;
            Geodesy.Instance.Working.MetersPerDegree(bodyGeo2D.Lat.DecimalDegrees,
                ref latMetersPerDeg, ref lonMetersPerDeg);
            // Adds the summed Y offsets of the mounting and altitude vectors, in metres, scaled by
            // the latitude factor, and does the same for X with the longitude factor. The CRS code
            // is carried over from the body position.
            var corrLat = bodyGeo2D.Lat + (transFromAntennaPos.Y.Metres + deltaRotated.Y.Metres) * latMetersPerDeg;
            var corrLon = bodyGeo2D.Lon + (transFromAntennaPos.X.Metres + deltaRotated.X.Metres) * lonMetersPerDeg;
            var corrPoint = new Geographic2D(corrLat, corrLon, bodyGeo2D.CrsCode);
            result.SeabedGeographic2D = corrPoint;
            if (corrPoint.IsValid)
                result.CalculationStateFlags |= CalculationStateFlags.SeabedGeographic2DValid;
        }

        return result;
    }
}
