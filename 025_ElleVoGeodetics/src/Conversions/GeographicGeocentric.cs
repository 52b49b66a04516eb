/*
 * Converts geographic latitude, longitude and ellipsoidal height to Earth-centred X, Y, Z and
 * back, using whatever Ellipsoid the instance holds. Forward expects a Geographic3D and returns a
 * Geocentric, and Reverse does the opposite with a one-step closed-form latitude estimate, so both
 * directions share the same ellipsoid parameters. The parameterless constructor assigns a new
 * default Ellipsoid. The internal constructor does not set one itself. Two static helpers build
 * the rotation between Earth-centred axes and local east-north-up axes at a given point.
 */
using System;
using System.Numerics;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{
    public class GeographicGeocentric : CoordinateOperationMethod
    {
        public GeographicGeocentric() 
        {
            coord_op_method_code = 9602;
            Ellipsoid = new Ellipsoid();
        }

        internal GeographicGeocentric(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9602;
        }


        public override Coordinate Forward(Coordinate value)
        {

            // The input must be a Geographic3D, because any other type becomes null here and the
            // next line then throws.
            Geographic3D latLonHeightCoord = value as Geographic3D;

            double φ = latLonHeightCoord.Lat.Radians;
            double λ = latLonHeightCoord.Lon.Radians;
            double h = latLonHeightCoord.Elevation.Metres;

            // N is the prime-vertical radius at φ. Z uses N(1 − e²) because the ellipsoid normal
            // meets the polar axis off the centre. For example, φ = 0, λ = 0, h = 0 gives X = N =
            // a, Y = 0, Z = 0.
            double N = Ellipsoid.N(φ);
            double sinφ = Math.Sin(φ);
            double cosφ = Math.Cos(φ);
            double sinλ = Math.Sin(λ);
            double cosλ = Math.Cos(λ);
            var x = ElleVo.Common.Units.Length.FromMetres((N + h) * cosφ * cosλ);
            var y = ElleVo.Common.Units.Length.FromMetres((N + h) * cosφ * sinλ);
            var z = ElleVo.Common.Units.Length.FromMetres((N * (1 - Ellipsoid.ESquared) + h) * sinφ);
            return new Geocentric { X = x, Y = y, Z = z };
        }


        public override Coordinate Reverse(Coordinate value)
        {
            Geocentric ecef = value as Geocentric;

            double x = ecef.X.Metres;
            double y = ecef.Y.Metres;
            double z = ecef.Z.Metres;

            double a = Ellipsoid.SemiMajorAxis.Metres;
            double p = Math.Sqrt(x * x + y * y);

            // Second eccentricity squared, e²/(1 − e²).
            double ePrime = Ellipsoid.ESquared / (1 - Ellipsoid.ESquared);
            // Semi-minor axis b = a(1 − f), with f taken from the inverse flattening.
            double b = a * (1 - 1 / Ellipsoid.InverseFlattening);

            // Auxiliary angle for the estimate. On the polar axis p is zero, so for z ≠ 0 the
            // ratio becomes ±infinity and Atan gives ±π/2.
            double theta = Math.Atan((z * a) / (p * b));

            // Atan2 keeps the sign of z, so southern points get a negative latitude.
            double φ = Math.Atan2(z + ePrime * b * Math.Pow(Math.Sin(theta), 3), p - Ellipsoid.ESquared * a * Math.Pow(Math.Cos(theta), 3));
            // N is recomputed at the estimated latitude, because the height formula below needs
            // it.
            double N = a / Math.Sqrt(1 - Ellipsoid.ESquared * Math.Pow(Math.Sin(φ), 2));

            // Projects onto the ellipsoid normal, so no division by cos φ is needed at the poles.
            double h = p * Math.Cos(φ) + z * Math.Sin(φ) - a * a / N;

            // Both angles are converted from radians to degrees before the Latitude and Longitude
            // objects are built.
            φ = φ * 180 / Math.PI;
            // Atan2 puts longitude in −180 to 180 degrees.
            double λ = (Math.Atan2(y, x)) * 180 / Math.PI;

            return new Geographic3D { Lat = new Latitude(φ), Lon = new Longitude(λ), Elevation = Length.FromMetres(h) };
        }

        /// <summary>
        /// The first, second and third columns (M11–M31, M12–M32, M13–M33) hold the local east,
        /// north and up unit vectors. A row vector multiplied by this matrix therefore yields east,
        /// north and up components. The new Matrix3D starts as identity, so the offsets stay zero
        /// and this is a pure rotation.
        /// </summary>
        public static Matrix3D CreateECEFToENU(Latitude lat, Longitude lon)
        {
            double φ = lat.Radians;
            double λ = lon.Radians;

            double sinLat = Math.Sin(φ);
            double cosLat = Math.Cos(φ);
            double sinLon = Math.Sin(λ);
            double cosLon = Math.Cos(λ);

            Matrix3D result = new Matrix3D();
            result.M11 = -sinLon;
            result.M21 = cosLon;
            result.M31 = 0;

            result.M12 = -sinLat * cosLon;
            result.M22 = -sinLat * sinLon;
            result.M32 = cosLat;

            result.M13 = cosLat * cosLon;
            result.M23 = cosLat * sinLon;
            result.M33 = sinLat;

            return result;
        }

        /// <summary>
        /// This is the transpose of CreateECEFToENU. Because that rotation is orthonormal, the
        /// transpose is its inverse and maps east, north and up back to Earth-centred axes.
        /// </summary>
        public static Matrix3D CreateENUtoECEF(Latitude lat, Longitude lon)
        {
            double sinLat = Math.Sin(lat.Radians);
            double cosLat = Math.Cos(lat.Radians);
            double sinLon = Math.Sin(lon.Radians);
            double cosLon = Math.Cos(lon.Radians);

            Matrix3D result = new Matrix3D();
            result.M11 = -sinLon;
            result.M21 = -sinLat * cosLon;
            result.M31 = cosLat * cosLon;

            result.M12 = cosLon;
            result.M22 = -sinLat * sinLon;
            result.M32 = cosLat * sinLon;

            result.M13 = 0;
            result.M23 = cosLat;
            result.M33 = sinLat;

            return result;
        }
    }
}
