/*
 * Turns a crane's latest reported data into Maps3DX ModelPositioning values for the body and the
 * boom. Each result holds the point as projected easting, northing and elevation, a zero rotation
 * point, scale 1, and heading, pitch and roll in degrees. When the crane data lacks a valid
 * position, elevation or heading, the default positioning is returned instead. The body uses the
 * crane data's own location and heading. The boom uses the boom's location, elevation and heading
 * with the crane data's pitch and roll.
 */
namespace ElleVo.Cranes.ViewModels;

using ElleVo.Maps3DX.Data.Models;
using ElleVo.Cranes.Models;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

using System.Windows.Media.Media3D;

/// <summary>
/// Helper class to obtain MAps3DX position from vehicle, cranes, etc. objects
/// </summary>
static class VehicleMapHelpers
{
    /// <summary>
    /// Default points, scale 1 and zero heading, pitch and roll; returned whenever the crane data
    /// fails IsCraneDataValid.
    /// </summary>
    public static ModelPositioning GetDefaultModelPositioning()
    {
        return new ModelPositioning(default, default, 1, 0, 0, 0);
    }

    public static ModelPositioning GetCranePosition(this Crane vehicle)
    {
        Point3D rotationPoint = new Point3D();

        if (!IsCraneDataValid(vehicle.LastCraneData))
        {
            return GetDefaultModelPositioning();
        }

        Angle pitch = vehicle.LastCraneData.Pitch;
        Angle roll = vehicle.LastCraneData.Roll;

        // An invalid pitch or roll is replaced with Angle.Empty instead of rejecting the whole
        // position.
        if (pitch.IsInvalid) pitch = Angle.Empty;
        if (roll.IsInvalid) roll = Angle.Empty;

        var coor2D = vehicle.LastCraneData.Geographic2D;

        // A null geographic position becomes a Projected2D built from empty lengths.
        Projected2D p2d = coor2D?.ToProjected2D() ?? new Projected2D(Length.Empty, Length.Empty);
        Length elevation = vehicle.LastCraneData.Elevation;
        Point3D point = new Point3D(p2d.Easting.Projected2DValue, p2d.Northing.Projected2DValue, elevation.Projected2DValue);

        // The heading is normalized with NormalizePositive, and pitch and roll with Normalize,
        // before being passed as decimal degrees.
        return new ModelPositioning(point, rotationPoint, 1, vehicle.LastCraneData.Heading.NormalizePositive().DecimalDegrees, pitch.Normalize().DecimalDegrees, roll.Normalize().DecimalDegrees);
    }

    public static ModelPositioning GetCraneBoomPosition(this Crane vehicle)
    {
        Point3D rotationPoint = new Point3D();

        if (!IsCraneDataValid(vehicle.LastCraneData))
        {
            return GetDefaultModelPositioning();
        }

        Angle pitch = vehicle.LastCraneData.Pitch;
        Angle roll = vehicle.LastCraneData.Roll;

        if (pitch.IsInvalid) pitch = Angle.Empty;
        if (roll.IsInvalid) roll = Angle.Empty;

        // The validity check above looks at LastCraneData, but the position here comes from the
        // boom.
        var coor2D = vehicle.CraneBoom.Geographic2D;

        Projected2D p2d = coor2D?.ToProjected2D() ?? new Projected2D(Length.Empty, Length.Empty);
        Length elevation = vehicle.CraneBoom.Elevation;
        Point3D point = new Point3D(p2d.Easting.Projected2DValue, p2d.Northing.Projected2DValue, elevation.Projected2DValue);

        return new ModelPositioning(point, rotationPoint, 1, vehicle.CraneBoom.Heading.NormalizePositive().DecimalDegrees, pitch.Normalize().DecimalDegrees, roll.Normalize().DecimalDegrees);
    }

    /// <summary>
    /// Returns false for null data or for an invalid position, elevation or heading; pitch and roll
    /// are not checked here.
    /// </summary>
    private static bool IsCraneDataValid(CraneData state)
    {
        if (state == null) return false;

        if (!state.Geographic2D.IsValid) return false;
        if (!state.Elevation.IsValid) return false;
        if (!state.Heading.IsValid) return false;

        return true;
    }
}
