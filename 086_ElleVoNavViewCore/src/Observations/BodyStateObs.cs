/*
 * Collects the latest position, elevation, heading, pitch/roll, linear-velocity and
 * angular-velocity observations for one body and exposes their fields as flat properties. Whenever
 * the matching observation is null, each property returns its type's Invalid value, or Zero or
 * MinValue for times. Callers fill it through the With... methods, which set an observation in
 * place and return the same instance so calls can be chained. Derived values such as grid heading,
 * rotation, error ellipse and 3D velocities sit in Lazy wrappers that the relevant With... methods
 * replace, so they are recomputed from the current observations on the first read after a change.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using Area = ElleVo.Common.Units.Area;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Observations;

public class BodyStateObs : IBodyState
{
    public Geographic2DObservation Geographic2DObservation { get; private set; }
    public ElevationObservation ElevationObservation { get; private set; }
    public HeadingObservation HeadingObservation { get; private set; }
    public PitchRollObservation PitchRollObservation { get; private set; }
    public LinearVelocityObservation LinearVelocityObservation { get; private set; }
    public AngularVelocityObservation AngularVelocityObservation { get; private set; }

    /// <summary>
    /// Starts as all-Empty lengths and is changed one component at a time: X and Y by
    /// WithGeographic2DObservation, Z by WithElevationObservation.
    /// </summary>
    public Engineering3D Position3DSigma { get; set; } = new(Length.Empty, Length.Empty, Length.Empty);
    /// <summary>
    /// The three covariances stay Zero unless a caller sets them. CreateErrorEllipse reads
    /// CovarianceXY once per Lazy, so a value set after ErrorEllipse was first read has no effect
    /// until the next position observation rebuilds the cache.
    /// </summary>
    public Area CovarianceXY { get; set; } = Area.Zero;
    public Area CovarianceXZ { get; set; } = Area.Zero;
    public Area CovarianceYZ { get; set; } = Area.Zero;
    /// <summary>
    /// The body's time comes from the 2D position observation alone, and TimeSpan.Zero marks it as
    /// unset; IsSystemTimeValid, UTC and Age all test for that.
    /// </summary>
    public TimeSpan SystemTime => Geographic2DObservation?.SystemTime ?? TimeSpan.Zero;
    public bool IsSystemTimeValid => SystemTime != TimeSpan.Zero;
    /// <summary>
    /// Returns DateTime.MinValue when no position time exists; otherwise the system time is
    /// converted to UTC by TimeController.
    /// </summary>
    public DateTime UTC => SystemTime == TimeSpan.Zero ? DateTime.MinValue : TimeController.UtcFromSystem(SystemTime);
    /// <summary>
    /// Age is SystemNow minus the reading's time, e.g. a reading at 9.5 s with SystemNow at 10 s
    /// gives 0.5 s; it is TimeSpan.MinValue when unset.
    /// </summary>
    public TimeSpan Age => SystemTime == TimeSpan.Zero ? TimeSpan.MinValue : TimeController.SystemNow - SystemTime;

    /// <summary>
    /// Each observation keeps its own time, and each of these properties is Zero when that
    /// observation is missing, so callers can compare how far apart the readings are.
    /// </summary>
    public TimeSpan Geographic2DSystemTime => Geographic2DObservation?.SystemTime ?? TimeSpan.Zero;
    public TimeSpan ElevationSystemTime => ElevationObservation?.SystemTime ?? TimeSpan.Zero;
    public TimeSpan HeadingSystemTime => HeadingObservation?.SystemTime ?? TimeSpan.Zero;
    public TimeSpan PitchRollSystemTime => PitchRollObservation?.SystemTime ?? TimeSpan.Zero;
    public TimeSpan LinearVelocitySystemTime => LinearVelocityObservation?.SystemTime ?? TimeSpan.Zero;
    public TimeSpan AngularVelocitySystemTime => AngularVelocityObservation?.SystemTime ?? TimeSpan.Zero;

    public Geographic2D Geographic2D => Geographic2DObservation?.Geographic2D ?? Geographic2D.Invalid;
    public Length SigmaLatitude => Geographic2DObservation?.SigmaLatitude ?? Length.Invalid;
    public Length SigmaLongitude => Geographic2DObservation?.SigmaLongitude ?? Length.Invalid;
    public Area CovarianceLatLon => Geographic2DObservation?.CovarianceLatLon ?? Area.Invalid;
    public Projected2D Projected2D => Geographic2DObservation?.Projected2D ?? Projected2D.Invalid;

    public Length Elevation => ElevationObservation?.Elevation ?? Length.Invalid;
    public Length SigmaElevation => ElevationObservation?.SigmaElevation ?? Length.Invalid;

    public Angle Heading => HeadingObservation?.Heading ?? Angle.Invalid;
    /// <summary>
    /// Null until the first WithHeadingObservation or WithGeographic2DObservation call, so
    /// GridHeading returns Invalid before either has run.
    /// </summary>
    private Lazy<Angle> _lazyGridHeading;
    public Angle GridHeading => _lazyGridHeading?.Value ?? Angle.Invalid;
    public Angle SigmaHeading => HeadingObservation?.SigmaHeading ?? Angle.Invalid;

    public Angle Roll => PitchRollObservation?.Roll ?? Angle.Invalid;
    public Angle SigmaRoll => PitchRollObservation?.SigmaRoll ?? Angle.Invalid;

    public Angle Pitch => PitchRollObservation?.Pitch ?? Angle.Invalid;
    public Angle SigmaPitch => PitchRollObservation?.SigmaPitch ?? Angle.Invalid;

    /// <summary>
    /// The velocity observation's X, Y and Z are read as east, north and up respectively.
    /// </summary>
    public Speed VelocityEast => LinearVelocityObservation?.XVelocity ?? Speed.Invalid;
    public Speed VelocityNorth => LinearVelocityObservation?.YVelocity ?? Speed.Invalid;
    public Speed VelocityUp => LinearVelocityObservation?.ZVelocity ?? Speed.Invalid;

    public Speed SigmaVelocityEast => LinearVelocityObservation?.XVelocitySigma ?? Speed.Invalid;
    public Speed SigmaVelocityNorth => LinearVelocityObservation?.YVelocitySigma ?? Speed.Invalid;
    public Speed SigmaVelocityUp => LinearVelocityObservation?.ZVelocitySigma ?? Speed.Invalid;

    public Speed SOG => LinearVelocityObservation?.SOG ?? Speed.Invalid;
    public Angle COG => LinearVelocityObservation?.COG ?? Angle.Invalid;

    /// <summary>
    /// Gets the pitch velocity or invalid if there is no angular velocity observation.
    /// </summary>
    public AngularVelocity PitchVelocity => AngularVelocityObservation?.PitchVelocity ?? AngularVelocity.Invalid;

    /// <summary>
    /// Gets the roll velocity or invalid if there is no angular velocity observation.
    /// </summary>
    public AngularVelocity RollVelocity => AngularVelocityObservation?.RollVelocity ?? AngularVelocity.Invalid;

    /// <summary>
    /// Gets the heading velocity or invalid if there is no angular velocity observation.
    /// </summary>
    public AngularVelocity HeadingVelocity => AngularVelocityObservation?.HeadingVelocity ?? AngularVelocity.Invalid;

    /// <summary>
    /// Each lazy field is null until its With... method first runs, and until then the getter
    /// returns the type's Invalid, None or Identity value.
    /// </summary>
    private Lazy<LinearVelocity3D> _lazyLinearVelocity3D;
    public LinearVelocity3D LinearVelocity3D => _lazyLinearVelocity3D?.Value ?? LinearVelocity3D.Invalid;

    private Lazy<AngularVelocity3D> _lazyAngularVelocity3D;
    public AngularVelocity3D AngularVelocity3D => _lazyAngularVelocity3D?.Value ?? AngularVelocity3D.Invalid;

    private Lazy<ErrorEllipse> _lazyErrorEllipse;
    public ErrorEllipse ErrorEllipse => _lazyErrorEllipse?.Value ?? ErrorEllipse.None;

    /// <summary>
    /// Gets the rotation where the object is currently pointed.
    /// </summary>
    private Lazy<Rotation3D> _lazyRotation3D;
    /// <summary>
    /// Identity until a heading or pitch/roll observation is set; after that the rotation is built
    /// from Heading, Pitch and Roll, and any angle still missing is the Invalid angle.
    /// </summary>
    public Rotation3D Rotation3D => _lazyRotation3D?.Value ?? Rotation3D.Identity;
    public BodyStateObs WithGeographic2DObservation(Geographic2DObservation observation)
    {
        // The observation may be null, in which case both sigmas fall back to Length.Empty.
        Geographic2DObservation = observation;

        // Latitude sigma goes to Y and longitude sigma to X, the same north-is-Y, east-is-X layout
        // the velocity properties use.
        Position3DSigma.Y = Geographic2DObservation?.SigmaLatitude ?? Length.Empty; // risky way due to swapping
        Position3DSigma.X = Geographic2DObservation?.SigmaLongitude ?? Length.Empty;

        // Grid heading and error ellipse both depend on position, so both caches are replaced; an
        // old Lazy may already hold a value computed from the previous observation.
        _lazyGridHeading = new Lazy<Angle>(CreateGridHeading);
        _lazyErrorEllipse = new Lazy<ErrorEllipse>(CreateErrorEllipse);
        return this;
    }

    public BodyStateObs WithElevationObservation(ElevationObservation observation)
    {
        ElevationObservation = observation;

        // Only Z is written, and no lazy value depends on elevation, so nothing is rebuilt here.
        Position3DSigma.Z = ElevationObservation?.SigmaElevation ?? Length.Empty; // risky way due to swapping

        return this;
    }

    public BodyStateObs WithHeadingObservation(HeadingObservation observation)
    {
        HeadingObservation = observation;

        // Grid heading needs the new true heading and the rotation needs the new yaw, so both
        // caches are rebuilt.
        _lazyGridHeading = new Lazy<Angle>(CreateGridHeading);
        _lazyRotation3D = new Lazy<Rotation3D>(CreateRotation3D);
        return this;
    }

    public BodyStateObs WithPitchRollObservation(PitchRollObservation observation)
    {
        PitchRollObservation = observation;
        // Pitch and roll feed only the rotation cache.
        _lazyRotation3D = new Lazy<Rotation3D>(CreateRotation3D);
        return this;
    }

    public BodyStateObs WithLinearVelocityObservation(LinearVelocityObservation observation)
    {
        LinearVelocityObservation = observation;
        // LinearVelocity3D is rebuilt from this observation, and a null observation yields
        // LinearVelocity3D.Invalid.
        _lazyLinearVelocity3D = new Lazy<LinearVelocity3D>(CreateLinearVelocity3D);
        return this;
    }

    public BodyStateObs WithAngularVelocityObservation(AngularVelocityObservation observation)
    {
        AngularVelocityObservation = observation;
        // AngularVelocity3D is rebuilt the same way, and a null observation yields
        // AngularVelocity3D.Invalid.
        _lazyAngularVelocity3D = new Lazy<AngularVelocity3D>(CreateAngularVelocity3D);
        return this;
    }

    #region Lazy Creator Functions

    private Rotation3D CreateRotation3D() => new(Heading, Pitch, Roll);
    
    /// <summary>
    /// Converts the true heading to a grid heading at the current 2D position through the shared
    /// working geodesy instance; each Lazy runs this at most once.
    /// </summary>
    private Angle CreateGridHeading() => Geodesy.Instance.Working.TrueToGridHeading(Heading, Geographic2D);

    /// <summary>
    /// Sigmas are passed longitude first, then latitude, i.e. X then Y, together with the
    /// caller-set CovarianceXY.
    /// </summary>
    private ErrorEllipse CreateErrorEllipse() => ErrorEllipse.Calculate(SigmaLongitude, SigmaLatitude, CovarianceXY);

    private LinearVelocity3D CreateLinearVelocity3D() => LinearVelocityObservation == null
        ? LinearVelocity3D.Invalid
        : new LinearVelocity3D(VelocityEast, VelocityNorth, VelocityUp);
    /// <summary>
    /// Axes are ordered pitch, roll, heading. The heading rate passes through Inverse() before use,
    /// while the HeadingVelocity property returns the rate as observed.
    /// </summary>
    private AngularVelocity3D CreateAngularVelocity3D() => AngularVelocityObservation == null
        ? AngularVelocity3D.Invalid
        : new AngularVelocity3D(
            AngularVelocityObservation.PitchVelocity,
            AngularVelocityObservation.RollVelocity,
            AngularVelocityObservation.HeadingVelocity.Inverse());
    
    #endregion
}
