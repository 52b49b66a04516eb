/*
 * Places a point measured by an instrument in the working geodetic CRS. The occupation point is
 * converted to geocentric XYZ, the instrument's local XYZ offset is rotated into the geocentric
 * frame and added to it, and the sum is converted back to geographic coordinates.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace ElleVo.RelativePosition.Models
{
    internal static class RelativePositionStaticAlgorithm
    {
        public static Geographic3D DoCalc(Geographic2D occGeographic2D, Length occElevation, Angle refAzimuth, Length tsX, Length tsY, Length tsZ)
        {
            var crs = Geodesy.Instance.Working;

            // Convert to geocentric
            var occGc = crs.ToGeocentric(new Geographic3D(occGeographic2D, occElevation));

            // Compute the rotation matrices 
            var Rz = Rotation.R3(Angle.FromDegrees(-90.0 - occGeographic2D.Lon.DecimalDegrees));
            var Rx = Rotation.R1(Angle.FromDegrees(-90.0 + occGeographic2D.Lat.DecimalDegrees));
            // Rz and Rx, built from the occupation longitude and latitude, turn local axes into
            // geocentric ones. Raz, which applies the reference azimuth, sits on the right of Rc,
            // so it acts on the offset first.
            var Rzyx = Rz * Rx;
            var Raz = Rotation.R3(refAzimuth);
            var Rc = Rzyx * Raz;

            // Build the 3D vectors

            var v1 = Vector<double>.Build.Dense(new double[] { occGc.X.Metres, occGc.Y.Metres, occGc.Z.Metres });
            var v2 = Vector<double>.Build.Dense(new double[] { tsX.Metres, tsY.Metres, tsZ.Metres });

            var vRes = Rc * v2;

            var vRes2 = v1 + vRes;


            // Convert to geographic
            var gc = new Geocentric(Length.FromMetres(vRes2[0]), Length.FromMetres(vRes2[1]), Length.FromMetres(vRes2[2]));
            return crs.GeographicFromGeocentric(gc);
        }
    }
}
