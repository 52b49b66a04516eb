/*
 * Builds one text panel per kind of navigation observation. Each constructor creates labelled
 * TextItem children, each with a lambda that turns its typed value into display text, and
 * registers them with AddItem. Each UpdateData ignores a null observation. Otherwise it calls the
 * base UpdateData first and then pushes every displayed field with the observation's SystemTime.
 * The working geographic panel also converts the position to grid coordinates through the shared
 * Geodesy.Instance.Working object on every update.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using Area = ElleVo.Common.Units.Area;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Observations;

/// <summary>
/// Shows a geographic 2D fix: latitude, longitude, CRS code, the two sigmas and the lat/long
/// covariance.
/// </summary>
public class Geographic2DObservationText : ObservationText<Geographic2DObservation>
{
    /// <summary>
    /// These items are created once in the constructor and only fed new values afterwards, hence
    /// readonly.
    /// </summary>
    private readonly TextItem<Latitude> latitudeText;
    private readonly TextItem<Longitude> longitudeText;
    private readonly TextItem<int> crsText;
    private readonly TextItem<Length> sigmaLatitudeText;
    private readonly TextItem<Length> sigmaLongitudeText;
    private readonly TextItem<Area> covarianceLatLonText;

    public Geographic2DObservationText(TextItem parent) : base(parent)
    {
        // Each item pairs a name from CreateUniqueName with the formatter that renders its value;
        // latitude and longitude rely on their own ToString.
        latitudeText = new TextItem<Latitude>(CreateUniqueName("Lat"), o => o.ToString());
        longitudeText = new TextItem<Longitude>(CreateUniqueName("Long"), o => o.ToString());
        crsText = new TextItem<int>(CreateUniqueName("CRS"), o => o.ToString());
        // The sigmas are lengths, so they are shown with the distance formatter rather than as
        // angles, even though they describe latitude and longitude.
        sigmaLatitudeText = new TextItem<Length>(CreateUniqueName("σ Lat"), o => o.ToDistanceString());
        sigmaLongitudeText = new TextItem<Length>(CreateUniqueName("σ Long"), o => o.ToDistanceString());
        // The covariance is typed as an Area, since it is the product of two length sigmas, and is
        // rendered with its display formatter.
        covarianceLatLonText = new TextItem<Area>(CreateUniqueName("cov (Lat,Long)"), o => o.ToDisplayString());

        // The items are registered with AddItem in this sequence: position first, then CRS, then
        // the uncertainty terms.
        AddItem(latitudeText);
        AddItem(longitudeText);
        AddItem(crsText);
        AddItem(sigmaLatitudeText);
        AddItem(sigmaLongitudeText);
        AddItem(covarianceLatLonText);
    }

    public override void UpdateData(Geographic2DObservation observation)
    {
        // With a null observation the method returns before base.UpdateData, so neither the base
        // nor any child item is touched on this call.
        if(observation == null)
        {
            return;
        }
        base.UpdateData(observation);
        // Every item is stamped with the same observation.SystemTime, so all rows of one update
        // carry one time.
        latitudeText.UpdateData(observation.SystemTime, observation.Latitude);
        longitudeText.UpdateData(observation.SystemTime, observation.Longitude);
        crsText.UpdateData(observation.SystemTime, observation.CrsCode);
        sigmaLatitudeText.UpdateData(observation.SystemTime, observation.SigmaLatitude);
        sigmaLongitudeText.UpdateData(observation.SystemTime, observation.SigmaLongitude);
        covarianceLatLonText.UpdateData(observation.SystemTime, observation.CovarianceLatLon);
    }
}

/// <summary>
/// Same rows as the geographic panel, plus a projected 2D row computed from the fix in the working
/// geodesy.
/// </summary>
public class WorkingGeographic2DObservationText : ObservationText<Geographic2DObservation>
{
    private readonly TextItem<Latitude> latitudeText;
    private readonly TextItem<Longitude> longitudeText;
    private readonly TextItem<int> crsText;
    private readonly Projected2DText projected2DText;
    private readonly TextItem<Length> sigmaLatitudeText;
    private readonly TextItem<Length> sigmaLongitudeText;
    private readonly TextItem<Area> covarianceLatLonText;

    /// <summary>
    /// The dataSource argument is accepted here, but the constructor body only uses parent, through
    /// the base constructor.
    /// </summary>
    public WorkingGeographic2DObservationText(WorkingGeographic2DDataSource dataSource, TextItem parent) : base(parent)
    {
        latitudeText = new TextItem<Latitude>(CreateUniqueName("Lat"), o => o.ToString());
        longitudeText = new TextItem<Longitude>(CreateUniqueName("Long"), o => o.ToString());
        crsText = new TextItem<int>(CreateUniqueName("CRS"), o => o.ToString());
        sigmaLatitudeText = new TextItem<Length>(CreateUniqueName("σ Lat"), o => o.ToDistanceString());
        sigmaLongitudeText = new TextItem<Length>(CreateUniqueName("σ Long"), o => o.ToDistanceString());
        covarianceLatLonText = new TextItem<Area>(CreateUniqueName("cov (Lat,Long)"), o => o.ToDisplayString());
        // Projected2DText is built from a name alone, with no formatter lambda, unlike the
        // TextItem rows.
        projected2DText = new Projected2DText(CreateUniqueName("Projected 2D"));

        AddItem(latitudeText);
        AddItem(longitudeText);
        AddItem(crsText);
        AddItem(sigmaLatitudeText);
        AddItem(sigmaLongitudeText);
        AddItem(covarianceLatLonText);
        // Added last, so the grid position follows the covariance row in AddItem order, although
        // it is constructed after it.
        AddItem(projected2DText);
    }

    public override void UpdateData(Geographic2DObservation observation)
    {
        if(observation == null)
        {
            return;
        }
        base.UpdateData(observation);
        latitudeText.UpdateData(observation.SystemTime, observation.Latitude);
        longitudeText.UpdateData(observation.SystemTime, observation.Longitude);
        crsText.UpdateData(observation.SystemTime, observation.CrsCode);
        sigmaLatitudeText.UpdateData(observation.SystemTime, observation.SigmaLatitude);
        sigmaLongitudeText.UpdateData(observation.SystemTime, observation.SigmaLongitude);
        covarianceLatLonText.UpdateData(observation.SystemTime, observation.CovarianceLatLon);
        // The grid coordinates are not stored on the observation. They are recomputed on each
        // update by GeoToGrid, using whatever Geodesy.Instance.Working is at call time, so a
        // change to that working geodesy affects the next update.
        projected2DText.UpdateData(observation.SystemTime,Geodesy.Instance.Working.GeoToGrid(observation.Geographic2D));
    }
}

/// <summary>
/// Shows a heading and its sigma, both as display angles.
/// </summary>
public class HeadingObservationText : ObservationText<HeadingObservation>
{
    private readonly TextItem<Angle> headingText;

    private readonly TextItem<Angle> sigmaHeadingText;

    public HeadingObservationText(TextItem parent) : base(parent)
    {
        // The value and its sigma share one angle formatter, so both rows read in the same angular
        // units.
        headingText = new TextItem<Angle>(CreateUniqueName("Heading"), o => o.ToDisplayAngleString());

        sigmaHeadingText = new TextItem<Angle>(CreateUniqueName("σ Heading"), o => o.ToDisplayAngleString());

        AddItem(headingText);
        AddItem(sigmaHeadingText);
    }

    /// <summary>
    /// Null is ignored; otherwise the base data is updated before the two angle rows.
    /// </summary>
    public override void UpdateData(HeadingObservation observation)
    {
        if (observation == null)
        {
            return;
        }
        base.UpdateData(observation);
        headingText.UpdateData(observation.SystemTime, observation.Heading);
        sigmaHeadingText.UpdateData(observation.SystemTime, observation.SigmaHeading);
    }
}
/// <summary>
/// Same shape as the heading panel, but fed from a YawObservation's Yaw and SigmaYaw.
/// </summary>
public class YawObservationText : ObservationText<YawObservation>
{
    private readonly TextItem<Angle> yawText;

    private readonly TextItem<Angle> sigmaYawText;

    public YawObservationText(TextItem parent) : base(parent)
    {
        yawText = new TextItem<Angle>(CreateUniqueName("Yaw"), o => o.ToDisplayAngleString());

        sigmaYawText = new TextItem<Angle>(CreateUniqueName("σ Yaw"), o => o.ToDisplayAngleString());

        AddItem(yawText);
        AddItem(sigmaYawText);
    }

    public override void UpdateData(YawObservation observation)
    {
        if (observation == null)
        {
            return;
        }
        base.UpdateData(observation);
        yawText.UpdateData(observation.SystemTime, observation.Yaw);
        sigmaYawText.UpdateData(observation.SystemTime, observation.SigmaYaw);
    }
}

#region Specific Text

/// <summary>
/// Shows an elevation and its sigma as lengths.
/// </summary>
public class ElevationObservationText : ObservationText<ElevationObservation>
{
    private readonly TextItem<Length> elevationText;

    private readonly TextItem<Length> sigmaElevationText;

    public ElevationObservationText(TextItem parent) : base(parent)
    {
        elevationText = new TextItem<Length>(CreateUniqueName("Elevation"), o => o.ToDisplayElevationString());

        // The sigma uses the elevation formatter rather than the distance formatter used for other
        // length sigmas in this file.
        sigmaElevationText = new TextItem<Length>(CreateUniqueName("σ Elevation"), o => o.ToDisplayElevationString());

        AddItem(elevationText);
        AddItem(sigmaElevationText);
    }

    public override void UpdateData(ElevationObservation observation)
    {
        if (observation == null)
        {
            return;
        }

        // The base update runs after the null check and before the elevation rows, as in the other
        // panels.
        base.UpdateData(observation);
        elevationText.UpdateData(observation.SystemTime, observation.Elevation);
        sigmaElevationText.UpdateData(observation.SystemTime, observation.SigmaElevation);
    }
}

/// <summary>
/// Shows pitch, roll, tilt and tilt azimuth, with sigmas for pitch and roll only.
/// </summary>
public class PitchRollObservationText : ObservationText<PitchRollObservation>
{
    private readonly TextItem<Angle> pitchText;

    private readonly TextItem<Angle> rollText;

    /// <summary>
    /// Tilt and its azimuth have no sigma rows.
    /// </summary>
    private readonly TextItem<Angle> tiltText;
    private readonly TextItem<Angle> tiltAzText;

    private readonly TextItem<Angle> sigmaPitchText;

    private readonly TextItem<Angle> sigmaRollText;

    public PitchRollObservationText(TextItem parent) : base(parent)
    {
        pitchText = new TextItem<Angle>(CreateUniqueName("Pitch"), o => o.ToDisplayAngleString());
        rollText = new TextItem<Angle>(CreateUniqueName("Roll"), o => o.ToDisplayAngleString());
        sigmaPitchText = new TextItem<Angle>(CreateUniqueName("σ Pitch"), o => o.ToDisplayAngleString());
        sigmaRollText = new TextItem<Angle>(CreateUniqueName("σ Roll"), o => o.ToDisplayAngleString()); 
        // These are constructed after the sigmas but added before them, so AddItem order, not
        // construction order, sets the item sequence.
        tiltText= new TextItem<Angle>(CreateUniqueName("Tilt"), o => o.ToDisplayAngleString());
        tiltAzText = new TextItem<Angle>(CreateUniqueName("Tilt Azimuth"), o => o.ToDisplayAngleString());

        // Registration order: pitch, roll, tilt, tilt azimuth, then the two sigmas.
        AddItem(pitchText);
        AddItem(rollText);
        AddItem(tiltText);
        AddItem(tiltAzText);
        AddItem(sigmaPitchText);
        AddItem(sigmaRollText);
    }

    public override void UpdateData(PitchRollObservation observation)
    {
        if (observation == null)
        {
            return;
        }
        base.UpdateData(observation);
        pitchText.UpdateData(observation.SystemTime, observation.Pitch);
        rollText.UpdateData(observation.SystemTime, observation.Roll);
        sigmaPitchText.UpdateData(observation.SystemTime, observation.SigmaPitch);
        sigmaRollText.UpdateData(observation.SystemTime, observation.SigmaRoll);
        // The azimuth is read from the observation's TitltAzimuth property, spelled as it stands.
        tiltAzText.UpdateData(observation.SystemTime, observation.TitltAzimuth);
        tiltText.UpdateData(observation.SystemTime, observation.Tilt);
    }
}

/// <summary>
/// Shows only the scan counter of a scan-data observation.
/// </summary>
public class ScanDataObservationText : ObservationText<ScanDataObservation>
{
    private readonly TextItem<int> scanCounterText;

    public ScanDataObservationText(TextItem parent) : base(parent)
    {
        // The counter is an int rendered with its plain ToString.
        scanCounterText = new TextItem<int>(CreateUniqueName("ScanCounter"), o => o.ToString());

        AddItem(scanCounterText);
    }

    public override void UpdateData(ScanDataObservation observation)
    {
        if (observation == null)
        {
            return;
        }
        // Apart from the base update, ScanCounter is the only field of the observation shown.
        base.UpdateData(observation);
        scanCounterText.UpdateData(observation.SystemTime,observation.ScanCounter);
    }
}

/// <summary>
/// Shows a relative position as three length components, each rendered with the distance formatter.
/// </summary>
public class RelativePositionObservationText : ObservationText<RelativePositionObservation>
{
    private readonly TextItem<Length> xText;

    private readonly TextItem<Length> yText;

    private readonly TextItem<Length> zText;

    public RelativePositionObservationText(TextItem parent) : base(parent)
    {
        xText = new TextItem<Length>(CreateUniqueName("X"), o => o.ToDistanceString());
        yText = new TextItem<Length>(CreateUniqueName("Y"), o => o.ToDistanceString());
        zText = new TextItem<Length>(CreateUniqueName("Z"), o => o.ToDistanceString());
        AddItem(xText);
        AddItem(yText);
        AddItem(zText);
    }

    public override void UpdateData(RelativePositionObservation observation)
    {
        if (observation == null)
        {
            return;
        }
        base.UpdateData(observation);
        // Each row reads its matching XValue, YValue or ZValue component directly, with no
        // conversion.
        xText.UpdateData(observation.SystemTime, observation.XValue);
        yText.UpdateData(observation.SystemTime, observation.YValue);
        zText.UpdateData(observation.SystemTime, observation.ZValue);
    }
}

/// <summary>
/// Internal, unlike the other panels. Shows the reference frame, three velocity components with
/// their sigmas, speed over ground and a course row.
/// </summary>
internal class LinearVelocityObservationText : ObservationText<LinearVelocityObservation>
{
    private readonly TextItem<ReferenceFrame> referenceFrameText;

    /// <summary>
    /// The component and sigma rows are typed Speed?. A missing component is passed through as null
    /// to its formatter rather than being skipped in UpdateData.
    /// </summary>
    private readonly TextItem<Speed?> xVelocityText;
    private readonly TextItem<Speed?> yVelocityText;
    private readonly TextItem<Speed?> zVelocityText;

    private readonly TextItem<Speed?> xVelocitySigmaText;
    private readonly TextItem<Speed?> yVelocitySigmaText;
    private readonly TextItem<Speed?> zVelocitySigmaText;

    /// <summary>
    /// Speed over ground is a non-nullable Speed, unlike the components.
    /// </summary>
    private readonly TextItem<Speed> speedOverGroundText;
    private readonly TextItem<Angle> courseOverGroundText;

    public LinearVelocityObservationText(TextItem parent) : base(parent)
    {
        // These calls use the two-string form of CreateUniqueName, with a spaceless first string
        // and a spaced second, unlike the single-string calls elsewhere.
        referenceFrameText = new TextItem<ReferenceFrame>(CreateUniqueName("ReferenceFrame","Reference Frame"), o => o.ToString());

        xVelocityText = new TextItem<Speed?>(CreateUniqueName("XVelocity","X Velocity"), o => o.ToSpeedDisplayString());
        yVelocityText = new TextItem<Speed?>(CreateUniqueName("YVelocity","Y Velocity"), o => o.ToSpeedDisplayString());
        zVelocityText = new TextItem<Speed?>(CreateUniqueName("ZVelocity","Z Velocity"), o => o.ToSpeedDisplayString());

        xVelocitySigmaText = new TextItem<Speed?>(CreateUniqueName("XVelocitySigma", "σ X Velocity"), o => o.ToSpeedDisplayString());
        yVelocitySigmaText = new TextItem<Speed?>(CreateUniqueName("YVelocitySigma", "σ Y Velocity"), o => o.ToSpeedDisplayString());
        zVelocitySigmaText = new TextItem<Speed?>(CreateUniqueName("ZVelocitySigma", "σ Z Velocity"), o => o.ToSpeedDisplayString());

        // SOG uses the single-string form; both speed row types are rendered with
        // ToSpeedDisplayString.
        speedOverGroundText = new TextItem<Speed>(CreateUniqueName("SOG"), o => o.ToSpeedDisplayString());
        // This row is named CMG in both strings and is fed observation.COG in UpdateData.
        courseOverGroundText = new TextItem<Angle>(CreateUniqueName("CMG","CMG"), o => o.ToDisplayAngleString());

        // The frame row comes first, then the three values, then the three sigmas, then SOG and
        // the course row.
        AddItem(referenceFrameText);
        AddItem(xVelocityText);
        AddItem(yVelocityText);
        AddItem(zVelocityText);
        AddItem(xVelocitySigmaText);
        AddItem(yVelocitySigmaText);
        AddItem(zVelocitySigmaText);
        AddItem(speedOverGroundText);
        AddItem(courseOverGroundText);
    }

    public override void UpdateData(LinearVelocityObservation observation)
    {
        if (observation == null)
        {
            return;
        }

        base.UpdateData(observation);
        // The reference frame is updated before the components it qualifies, with the same
        // SystemTime.
        referenceFrameText.UpdateData(observation.SystemTime, observation.ReferenceFrame);

        xVelocityText.UpdateData(observation.SystemTime, observation.XVelocity);
        yVelocityText.UpdateData(observation.SystemTime, observation.YVelocity);
        zVelocityText.UpdateData(observation.SystemTime, observation.ZVelocity);
        // Sigma rows receive their own nullable values, independent of whether the matching
        // component is present.
        xVelocitySigmaText.UpdateData(observation.SystemTime, observation.XVelocitySigma);
        yVelocitySigmaText.UpdateData(observation.SystemTime, observation.YVelocitySigma);
        zVelocitySigmaText.UpdateData(observation.SystemTime, observation.ZVelocitySigma);
        speedOverGroundText.UpdateData(observation.SystemTime, observation.SOG);
        courseOverGroundText.UpdateData(observation.SystemTime, observation.COG);
    }
}

#endregion
