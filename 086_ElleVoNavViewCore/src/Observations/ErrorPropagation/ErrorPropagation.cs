/*
 * Propagates position and attitude uncertainty through a lever arm into a covariance of Easting,
 * Northing and Depth errors. PropagateLeverArm turns the body state and lever arm into plain
 * doubles in metres and radians and computes the sines and cosines of the three angles once. It
 * then passes the same 24 arguments to six closed-form functions, one per element of the symmetric
 * 3x3 result. PropagateReverseLeverArm builds a state with negated angles and a lever with negated
 * offsets, then reuses PropagateLeverArm. Each output element sums the input position term and,
 * for each attitude or lever error variance, that variance times the product of the two axes'
 * sensitivities to it.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ErrorPropagation;

/// <summary>
/// Holds the six unique elements of a symmetric 3x3 covariance, with variances and covariances
/// stored as Area values in square metres.
/// </summary>
public struct XyzCovar
{
    /// <summary>
    /// Squared error in position projected onto Easting axis
    /// </summary>
    public Area SigmaSquaredX;
    /// <summary>
    /// Squared error in position projected onto Northing axis
    /// </summary>
    public Area SigmaSquaredY;
    /// <summary>
    /// Squared error in position projected onto Depth axis
    /// </summary>
    public Area SigmaSquaredZ;
    /// <summary>
    /// Covariance of X and Y errors
    /// </summary>
    public Area CovarXY;
    /// <summary>
    /// Covariance of X and Z errors
    /// </summary>
    public Area CovarXZ;
    /// <summary>
    /// Covariance of Y and Z errors
    /// </summary>
    public Area CovarYZ;

    /// <summary>
    /// Converts the stored variance back to a standard deviation. SigmaY and SigmaZ do the same for
    /// their axes.
    /// </summary>
    public Length SigmaX => SigmaSquaredX.SquareRoot();
    public Length SigmaY => SigmaSquaredY.SquareRoot();
    public Length SigmaZ => SigmaSquaredZ.SquareRoot();
}

public static class ErrorPropagation
{
    /// <summary>
    /// Squares the value by multiplying it by itself; the file calls it as a plain static method.
    /// </summary>
    private static double Squared(this double value)
    {
        return value*value;
    }

    /// <summary>
    /// Copies the source into a new BodyState and a new LeverArm and edits those copies, so the
    /// caller's objects are not altered. Each sigma and covariance is copied unchanged, because
    /// negating a value leaves its variance the same.
    /// </summary>
    public static XyzCovar PropagateReverseLeverArm(IBodyState source, ILeverArm leverArm)
    {
        var state = new BodyState
        {
            CovarianceXY = new Area(source.CovarianceXY),
            CovarianceXZ = new Area(source.CovarianceXZ),
            CovarianceYZ = new Area(source.CovarianceYZ),
            Position3DSigma = new Engineering3D(source.Position3DSigma)
        };
        // Each angle is normalized before it is negated, so the negated angle is built from the
        // normalized value.
        var angles = new Angle(source.Pitch).Normalize();
        state.Pitch = angles.Multiply(-1.0);
        angles = new Angle(source.Roll).Normalize();
        state.Roll = angles.Multiply(-1.0);
        angles = new Angle(source.Heading).Normalize();
        state.Heading = angles.Multiply(-1.0);
        state.SigmaPitch = new Angle(source.SigmaPitch);
        state.SigmaRoll = new Angle(source.SigmaRoll);
        state.SigmaHeading = new Angle(source.SigmaHeading);
        // Only the offset is negated, component by component through Inverse. SigmaOffset is
        // copied unchanged.
        var toLeverArm = new LeverArm
        {
            Offset = new Engineering3D(leverArm.Offset.X.Inverse(), leverArm.Offset.Y.Inverse(), leverArm.Offset.Z.Inverse()),
            SigmaOffset = new Engineering3D(leverArm.SigmaOffset)
        };
        return PropagateLeverArm(state, toLeverArm);
    }

    /// <summary>
    /// A sigma that is not valid becomes a variance of zero, so it adds nothing. An angle that is
    /// not valid is treated as 0 radians, which is a level attitude facing along the axes. The
    /// three position covariances are read with no validity check.
    /// </summary>
    public static XyzCovar PropagateLeverArm(IBodyState source, ILeverArm leverArm)
    {
        double sigmaSquaredEasting = source.Position3DSigma.X.IsValid ? Squared(source.Position3DSigma.X.Metres) : 0.0;
        double sigmaSquaredNorthing = source.Position3DSigma.Y.IsValid ? Squared(source.Position3DSigma.Y.Metres) : 0.0;
        double sigmaSquaredDepth = source.Position3DSigma.Z.IsValid ? Squared(source.Position3DSigma.Z.Metres) : 0.0;
        double covXY = source.CovarianceXY.SquareMetres;
        double covXZ = source.CovarianceXZ.SquareMetres;
        double covYZ = source.CovarianceYZ.SquareMetres;
        double xLever = leverArm.Offset.X.Metres;
        double yLever = leverArm.Offset.Y.Metres;
        double zLever = leverArm.Offset.Z.Metres;
        double vxl = leverArm.SigmaOffset.X.IsValid ? Squared(leverArm.SigmaOffset.X.Metres) : 0.0;
        double vyl = leverArm.SigmaOffset.Y.IsValid ? Squared(leverArm.SigmaOffset.Y.Metres) : 0.0;
        double vzl = leverArm.SigmaOffset.Z.IsValid ? Squared(leverArm.SigmaOffset.Z.Metres) : 0.0;
        double pitch = source.Pitch.IsValid ? source.Pitch.Radians : 0.0;
        double roll = source.Roll.IsValid ? source.Roll.Radians : 0.0;
        double heading = source.Heading.IsValid ? source.Heading.Radians : 0.0;
        double vp = source.SigmaPitch.IsValid ? Squared(source.SigmaPitch.Radians) : 0.0;
        double vr = source.SigmaRoll.IsValid ? Squared(source.SigmaRoll.Radians) : 0.0;
        double vh = source.SigmaHeading.IsValid ? Squared(source.SigmaHeading.Radians) : 0.0;
        // These trigonometric values are computed once and passed to all six element functions,
        // which use them instead of the raw angles.
        double sinH = Math.Sin(heading);
        double cosH = Math.Cos(heading);
        double sinP = Math.Sin(pitch);
        double cosP = Math.Cos(pitch);
        double sinR = Math.Sin(roll);
        double cosR = Math.Cos(roll);
        double xyzSigmaSquaredX = SigmaSquaredX(
            sigmaSquaredEasting, sigmaSquaredNorthing, sigmaSquaredDepth,
            covXY, covXZ, covYZ,
            xLever, yLever, zLever,
            vxl, vyl, vzl,
            pitch, roll, heading,
            vp, vr, vh,
            sinH, cosH, sinP, cosP, sinR, cosR);
        double xyzSigmaSquaredY = SigmaSquaredY(
            sigmaSquaredEasting, sigmaSquaredNorthing, sigmaSquaredDepth,
            covXY, covXZ, covYZ,
            xLever, yLever, zLever,
            vxl, vyl, vzl,
            pitch, roll, heading,
            vp, vr, vh,
            sinH, cosH, sinP, cosP, sinR, cosR);
        double xyzSigmaSquaredZ = SigmaSquaredZ(
            sigmaSquaredEasting, sigmaSquaredNorthing, sigmaSquaredDepth,
            covXY, covXZ, covYZ,
            xLever, yLever, zLever,
            vxl, vyl, vzl,
            pitch, roll, heading,
            vp, vr, vh,
            sinH, cosH, sinP, cosP, sinR, cosR);
        double xyzCovXandY = CovarXY(
            sigmaSquaredEasting, sigmaSquaredNorthing, sigmaSquaredDepth,
            covXY, covXZ, covYZ,
            xLever, yLever, zLever,
            vxl, vyl, vzl,
            pitch, roll, heading,
            vp, vr, vh,
            sinH, cosH, sinP, cosP, sinR, cosR);
        double xyzCovXandZ = CovarXZ(
            sigmaSquaredEasting, sigmaSquaredNorthing, sigmaSquaredDepth,
            covXY, covXZ, covYZ,
            xLever, yLever, zLever,
            vxl, vyl, vzl,
            pitch, roll, heading,
            vp, vr, vh,
            sinH, cosH, sinP, cosP, sinR, cosR);
        double xyzCovYandZ = CovarYZ(
            sigmaSquaredEasting, sigmaSquaredNorthing, sigmaSquaredDepth,
            covXY, covXZ, covYZ,
            xLever, yLever, zLever,
            vxl, vyl, vzl,
            pitch, roll, heading,
            vp, vr, vh,
            sinH, cosH, sinP, cosP, sinR, cosR);
        return new XyzCovar
        {
            SigmaSquaredX = Area.FromSquareMetres(xyzSigmaSquaredX),
            SigmaSquaredY = Area.FromSquareMetres(xyzSigmaSquaredY),
            SigmaSquaredZ = Area.FromSquareMetres(xyzSigmaSquaredZ),
            CovarXY = Area.FromSquareMetres(xyzCovXandY),
            CovarXZ = Area.FromSquareMetres(xyzCovXandZ),
            CovarYZ = Area.FromSquareMetres(xyzCovYandZ)
        };
    }

    /// <summary>
    /// At zero pitch, roll and heading this reduces to vxob + vxl + vh·yl² + vr·zl². For example,
    /// with yl = 2 m and a heading sigma of 0.01 rad, heading adds 1e-4 × 4 = 4e-4 m² to the
    /// Easting variance.
    /// </summary>
    internal static double SigmaSquaredX(double vxob, double vyob, double vzob,
        double cXY, double cXZ, double cYZ,
        double xl, double yl, double zl,
        double vxl, double vyl, double vzl,
        double p, double r, double h,
        double vp, double vr, double vh,
        double sh, double ch, double sp,
        double cp, double sr, double cr)
    {
        return vp*Squared( (-ch*sp*sr - cp*sh)*zl + (ch*cp*sr - sh*sp)*yl) +
               vh*Squared((-cp*sh*sr - ch*sp)*zl + (ch*cp - sh*sp*sr)*yl - cr*sh*xl) +
               vr*Squared(ch*cp*cr*zl + ch*cr*sp*yl - ch*sr*xl) +
               Squared(ch*cp*sr - sh*sp)*vzl + Squared(ch*sp*sr + cp*sh)*vyl +
               vxob + Squared(ch)*Squared(cr)*vxl;
    }

    /// <summary>
    /// This has the same structure as SigmaSquaredX, but uses the Northing row of sensitivities. At
    /// zero angles the lever's x variance drops out, because cr²·sh² = 0.
    /// </summary>
    internal static double SigmaSquaredY(double vxob, double vyob, double vzob,
        double cXY, double cXZ, double cYZ,
        double xl, double yl, double zl,
        double vxl, double vyl, double vzl,
        double p, double r, double h,
        double vp, double vr, double vh,
        double sh, double ch, double sp,
        double cp, double sr, double cr)
    {
        return vp*Squared((sh*sp*sr - ch*cp)*zl + (-cp*sh*sr - ch*sp)*yl) +
               vh*Squared((sh*sp - ch*cp*sr)*zl + (-ch*sp*sr - cp*sh)*yl - ch*cr*xl) +
               vr*Squared(-cp*cr*sh*zl - cr*sh*sp*yl + sh*sr*xl) +
               Squared(-cp*sh*sr - ch*sp)*vzl + vyob +
               Squared(ch*cp - sh*sp*sr)*vyl + Squared(cr)*Squared(sh)*vxl;
    }

    /// <summary>
    /// Heading variance does not appear, because rotating about the vertical does not change depth.
    /// At zero angles this reduces to vzob + vzl + vr·xl² + vp·yl².
    /// </summary>
    internal static double SigmaSquaredZ(double vxob, double vyob, double vzob,
        double cXY, double cXZ, double cYZ,
        double xl, double yl, double zl,
        double vxl, double vyl, double vzl,
        double p, double r, double h,
        double vp, double vr, double vh,
        double sh, double ch, double sp,
        double cp, double sr, double cr)
    {
        return vr*Squared(-cp*sr*zl - sp*sr*yl - cr*xl) +
               vp*Squared(cp*cr*yl - cr*sp*zl) +
               vzob + Squared(cp)*Squared(cr)*vzl + Squared(cr)*Squared(sp)*vyl + Squared(sr)*vxl;
    }

    /// <summary>
    /// Starts from the input XY covariance. Each later term multiplies a variance by the X and Y
    /// sensitivity factors that SigmaSquaredX and SigmaSquaredY square for that same variance.
    /// </summary>
    internal static double CovarXY(double vxob, double vyob, double vzob,
        double cXY, double cXZ, double cYZ,
        double xl, double yl, double zl,
        double vxl, double vyl, double vzl,
        double p, double r, double h,
        double vp, double vr, double vh,
        double sh, double ch, double sp,
        double cp, double sr, double cr)
    {
        return cXY + vp*((-ch*sp*sr - cp*sh)*zl + (ch*cp*sr - sh*sp)*yl)*((sh*sp*sr - ch*cp)*zl + (-cp*sh*sr - ch*sp)*yl) +
               vh*((sh*sp - ch*cp*sr)*zl + (-ch*sp*sr - cp*sh)*yl - ch*cr*xl)*((-cp*sh*sr - ch*sp)*zl + (ch*cp - sh*sp*sr)*yl - cr*sh*xl) +
               vr*(ch*cp*cr*zl + ch*cr*sp*yl - ch*sr*xl)*(-cp*cr*sh*zl - cr*sh*sp*yl + sh*sr*xl) +
               (ch*cp*sr - sh*sp)*(-cp*sh*sr - ch*sp)*vzl + (ch*sp*sr + cp*sh)*(ch*cp - sh*sp*sr)*vyl - ch*Squared(cr)*sh*vxl;
    }

    /// <summary>
    /// There is no heading term, because the Z sensitivity to heading is zero. The remaining terms
    /// pair each X factor with its Z factor from SigmaSquaredZ.
    /// </summary>
    internal static double CovarXZ(double vxob, double vyob, double vzob,
        double cXY, double cXZ, double cYZ,
        double xl, double yl, double zl,
        double vxl, double vyl, double vzl,
        double p, double r, double h,
        double vp, double vr, double vh,
        double sh, double ch, double sp,
        double cp, double sr, double cr)
    {
        return cXZ + vp*(cp*cr*yl - cr*sp*zl)*((-ch*sp*sr - cp*sh)*zl + (ch*cp*sr - sh*sp)*yl) +
               vr*(ch*cp*cr*zl + ch*cr*sp*yl - ch*sr*xl)*(-cp*sr*zl - sp*sr*yl - cr*xl) +
               cp*cr*(ch*cp*sr - sh*sp)*vzl + cr*sp*(ch*sp*sr + cp*sh)*vyl - ch*cr*sr*vxl;
    }

    /// <summary>
    /// This mirrors CovarXZ, but pairs the Northing sensitivities from SigmaSquaredY with the Depth
    /// sensitivities from SigmaSquaredZ.
    /// </summary>
    internal static double CovarYZ(double vxob, double vyob, double vzob,
        double cXY, double cXZ, double cYZ,
        double xl, double yl, double zl,
        double vxl, double vyl, double vzl,
        double p, double r, double h,
        double vp, double vr, double vh,
        double sh, double ch, double sp,
        double cp, double sr, double cr)
    {
        return cYZ + vp*(cp*cr*yl - cr*sp*zl)*((sh*sp*sr - ch*cp)*zl + (-cp*sh*sr - ch*sp)*yl) +
               vr*(-cp*cr*sh*zl - cr*sh*sp*yl + sh*sr*xl)*(-cp*sr*zl - sp*sr*yl - cr*xl)+
               cp*cr*(-cp*sh*sr - ch*sp)*vzl + cr*sp*(ch*cp - sh*sp*sr)*vyl + cr*sh*sr*vxl;
    }
}
