/*
 * Computes a target's geographic position from the body's position and attitude, a body-frame
 * offset, a mounting rotation and a vector measured in the instrument frame. It works in metres in
 * the geocentric frame of the working geodesy and also returns the target's offset in the body
 * frame.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using MathNet.Numerics.LinearAlgebra;
using System.Windows.Media.Media3D;

namespace ElleVo.RelativePosition.Models
{
    internal static class RelativePositionDynamicBodyAlgorithm
    {
        public static Geographic3D DoCalc(Geographic2D bodyGeographic2D,
                                          Length bodyElevation,
                                          Angle bodyPitch,
                                          Angle bodyRoll,
                                          Angle bodyHeading,
                                          Length sbX,
                                          Length sbY,
                                          Length sbZ,
                                          Angle alpha,
                                          Angle beta,
                                          Angle gamma,
                                          Length tsX,
                                          Length tsY,
                                          Length tsZ,
                                          out Length tbX,
                                          out Length tbY,
                                          out Length tbZ)
        {
            var ecefCrs = Geodesy.Instance.Working;
            var bodyEcefPoint = ecefCrs.ToGeocentric(new Geographic3D(bodyGeographic2D, bodyElevation));
            var bodyGeocentricPoint = new Point3D(bodyEcefPoint.X.Metres, bodyEcefPoint.Y.Metres, bodyEcefPoint.Z.Metres);
            // rM2F is built from rotations by -90-lon about the third axis and -90+lat about the
            // first; combined with rFlu into A, it turns body-frame vectors into the geocentric
            // axes so they can be added to bodyGeocentricPoint.
            var rPsi = Rotation.R3(Angle.FromDegrees(-90 - bodyGeographic2D.Lon.DecimalDegrees));
            var rPhi = Rotation.R1(Angle.FromDegrees(-90 + bodyGeographic2D.Lat.DecimalDegrees));
            var rM2F = rPsi * rPhi;

            var rPitch = Rotation.R1(bodyPitch.Inverse());
            var rRoll = Rotation.R2(bodyRoll.Inverse());
            var rFlu = Rotation.R3(bodyHeading) * rPitch * rRoll;

            // rPhi and rPsi are reused here for the mounting rotation from the beta, alpha and
            // gamma angles.
            rPhi = Rotation.R1(beta);
            rPsi = Rotation.R2(alpha);
            var rf2b = Rotation.R3(gamma) * rPhi * rPsi;

            var sbB = Vector<double>.Build.Dense(new[] { sbX.Metres, sbY.Metres, sbZ.Metres });

            // Geocentric result = body point + A·sbB + A·rf2b·tsB, which adds the body offset and
            // then the instrument vector turned through the mounting rotation.
            var A = rM2F * rFlu;
            var ro = A * rf2b;
            var dRo = A.Multiply(sbB);

            var tempecefxyz = Vector<double>.Build.Dense(new[] { bodyGeocentricPoint.X, bodyGeocentricPoint.Y, bodyGeocentricPoint.Z }) + dRo;
            var tsB = Vector<double>.Build.Dense(new[] { tsX.Metres, tsY.Metres, tsZ.Metres });
            var dS = ro.Multiply(tsB);
            var tempecefxyz1 = tempecefxyz + dS;

            var ResEcefPoint = ecefCrs.GeographicFromGeocentric(new Geocentric(Length.FromMetres(tempecefxyz1[0]),
                                                                               Length.FromMetres(tempecefxyz1[1]),
                                                                               Length.FromMetres(tempecefxyz1[2])));

            // The body-frame offset skips A and is rf2b·tsB + sbB; with zero mounting angles, sbB
            // (1,0,0) and tsB (10,2,-1) give (11,2,-1).
            var tempL = rf2b.Multiply(tsB) + sbB;

            tbX = Length.FromMetres(tempL[0]);
            tbY = Length.FromMetres(tempL[1]);
            tbZ = Length.FromMetres(tempL[2]);

            return ResEcefPoint;
        }
    }
}
