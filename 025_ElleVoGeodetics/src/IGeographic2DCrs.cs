/*
 * Declares a horizontal CRS built on an IEllipsoid and a working Transformation. It repeats the
 * ellipsoid's distance, lever-arm, direct and inverse operations with matching signatures. It adds
 * moves into and out of the working form, rigorous offset translations, and geocentric conversions
 * backed by source 3D and geocentric definitions.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Rotations;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;
using ElleVo.Common;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics
{
    public  interface IGeographic2DCrs : IHorizontalCrs
    {
        IEllipsoid Ellipsoid { get; }
        Transformation WorkingTransformation { get; }

        //// general methods that may be useful
        //// they depend on the properties above
        void MetersPerDegree(double phi, ref double dLat, ref double dLon);
        void RadiansPerMetre(double phi, ref double dLat, ref double dLon);
        Matrix LeverArmApproximation(Latitude latitude);
        Matrix3D LeverArmApproximation(Latitude latitude, Length height);
        /// <summary>
        /// aUseAverageH defaults to true as in IEllipsoid.EllipsoidDistance, and both
        /// TerrainDistance overloads here default to false.
        /// </summary>
        Length EllipsoidDistance(Geographic2D fromPoint, Length fromOrthoH, Geographic2D toPoint, Length toOrthoH, Length distance, Length geoidN, bool aUseAverageH = true);
        Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN,  Length distance, bool useAverageH = false);
        Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN, bool useAverageH = false);
        InverseDataPackage TerrainDistancePackage(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN,  bool useAverageH = false);
        Geographic2D Direct(Geographic2D geoIn, Length range, Angle bearing);
        void Inverse(Geographic2D geoIn1, Geographic2D geoIn2, out Length range, out Angle bearing);
        RangeBearing Inverse(Geographic2D geoIn1, Geographic2D geoIn2);

        /// <summary>
        /// ToWorking and FromWorking both take and return a Geographic2D, so a position can be
        /// moved into the working form and back.
        /// </summary>
        Geographic2D ToWorking(Geographic2D geographic2D);
        Geographic2D FromWorking(Geographic2D geographic2D);
        Geographic3D RigorousTranslateToOffsetPosition(Geographic3D geographic3D, Engineering3D engineering3DStart, Rotation3D rotation3D);
        /// <summary>
        /// The 2D overload takes elevation as a separate Length and returns only a Geographic2D,
        /// while the 3D overload carries height in its input and output.
        /// </summary>
        Geographic2D RigorousTranslateToOffsetPosition(Geographic2D geographic2D, Length elevation, Engineering3D engineering3DStart, Rotation3D rotation3D);
        /// <summary>
        /// ToGeocentric and GeographicFromGeocentric convert in opposite directions, and
        /// DifferenceGeocentric returns the from-to difference as an Engineering3D.
        /// </summary>
        Geocentric ToGeocentric(Geographic3D geographic3D);
        Geographic3D GeographicFromGeocentric(Geocentric geocentric);
        Engineering3D DifferenceGeocentric(Geographic3D from, Geographic3D to);
        Geographic3DCrsDefinition SourceGeographic3DCrsDefinition { get; }
        GeocentricCrsDefinition SourceGeocentricCrsDefinition { get; }
    }
}
