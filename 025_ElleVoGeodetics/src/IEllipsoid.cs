/*
 * Declares the contract for an ellipsoid model that also serves as an IGeographic3DToGeocentric.
 * It covers size and shape parameters, radius-of-curvature functions, distance reductions between
 * ellipsoid and terrain, direct and inverse geodesic problems, and local east-north-up matrices.
 * Many operations come in two forms. One works on raw doubles and returns results through ref or
 * out parameters; the other works on Geographic2D, Length and Angle values and returns a result
 * object.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics
{
    /// <summary>
    /// Defines the most relevant properties of ellipsoids that are used
    /// throughout out the software.
    /// </summary>
    public interface IEllipsoid : IGeographic3DToGeocentric
    {
        /// <summary>
        /// The full name for the ellipsoid
        /// </summary>
        string EllipsoidName { get; }
        /// <summary>
        /// The unit code is a plain integer, and SemiMajorAxisValue gives the axis as a bare double
        /// beside the settable Length form.
        /// </summary>
        int UoMCode { get; }
        double SemiMajorAxisValue { get; }
        Length SemiMajorAxis { get; set; }

        /// <summary>
        /// Only InverseFlattening and SemiMajorAxis are settable; ESquared and EPrimeSquared are
        /// read-only.
        /// </summary>
        double InverseFlattening { get; set; }
        double ESquared { get; }
        double EPrimeSquared { get; }

        //// general methods that may be useful
        //// they depend on the properties above
        double N(double phiRadians);
        /// <summary>
        /// M and R, like N, take latitude in radians.
        /// </summary>
        double M(double phiRadians);
        double R(double phiRadians);
        double RAlpha(double phiRadians, double azRadians);
        /// <summary>
        /// This overload takes two points instead of a latitude and an azimuth in radians.
        /// </summary>
        double RAlpha(Geographic2D aFromPoint, Geographic2D aToPoint);
        /// <summary>
        /// aUseAverageH defaults to true here but to false in TerrainDistance and
        /// TerrainDistancePackage.
        /// </summary>
        Length EllipsoidDistance(Geographic2D aFromPoint, Length aFromOrthoH, Geographic2D aToPoint, Length aToOrthoH, 
            Length aDistance, Length aGeoidN, bool aUseAverageH = true);
        Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN, Length ellipsoidDistance, bool useAverageH = false);
        Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN,  bool useAverageH = false);
        InverseDataPackage TerrainDistancePackage(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN,  bool useAverageH = false);
        /// <summary>
        /// Callers pass variables by reference to receive the latitude and longitude results.
        /// </summary>
        void MetersPerDegree(double phi, ref double dLat, ref double dLon);
        void RadiansPerMetre(double phi, ref double dLat, ref double dLon);
        Matrix LeverArmApproximation(Latitude latitude);
        /// <summary>
        /// This overload also takes a height and returns a Matrix3D, where the other takes latitude
        /// only.
        /// </summary>
        Matrix3D LeverArmApproximation(Latitude latitude, Length height);
        void Direct(double phi1, double lambda1, double s, double alpha1,
            ref double phi2, ref double lambda2);
        Geographic2D Direct(Geographic2D geoIn, Length range, Angle bearing);

        void Inverse(double phi1, double lambda1,
            double phi2, double lambda2,
            ref double s, ref double alpha1);
        RangeBearing Inverse(double phi1, double lambda1,
            double phi2, double lambda2);
        void Inverse(Geographic2D geoIn1, Geographic2D geoIn2, out Length range, out Angle bearing);
        RangeBearing Inverse(Geographic2D geoIn1, Geographic2D geoIn2);

        Engineering3D GetLocalCoordinateSystemENU(Geographic3D from, Geographic3D to);
        Matrix3D CreateECEFToENU(Latitude lat, Longitude lon);
        Matrix3D CreateENUtoECEF(Latitude lat, Longitude lon);
    }
}
