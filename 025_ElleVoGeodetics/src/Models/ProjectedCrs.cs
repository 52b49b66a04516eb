using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// Represents a Map Projection Coordinate Reference System (CRS)
    /// All work is done relative to the SourceGeographic2D CRS. This object represents the transformation from the SourceGeographic2D CRS to the projected CRS
    /// </summary>
    public class ProjectedCrs : HorizontalCrs, IProjectedCrs
    {
        /// <summary>
        /// Source geographic CRS that every geographic, datum and transformation call below is
        /// handed to; it is built in the constructor and never replaced.
        /// </summary>
        private Geographic2DCrs sourceGeographic2DCrs;

        /// <summary>
        /// Projection method taken from the CRS's projection operation; all grid work goes through
        /// it, so it must not be null once construction ends.
        /// </summary>
        private MapProjection mapProjection;

        /// <summary>
        /// Wraps a projected CRS row. The row must be of kind "projected" and must have a source
        /// geographic CRS, a projection operation and at least one coordinate axis.
        /// </summary>
        public ProjectedCrs(CoordinateReferenceSystem crs)
            : base(crs)
        {
            // The base constructor has already run with the same argument, so this check comes
            // after it.
            if (crs == null)
            {
                // The parameter name in the exception is "epsgCrs", not the actual argument name.
                throw new ArgumentNullException("epsgCrs");
            }

            // The kind is compared as an exact, case-sensitive string, so only "projected" is
            // accepted.
            if (crs.coord_ref_sys_kind != "projected")
            {
                throw new ArgumentException("Input CSR is not of type projected");
            }

            sourceGeographic2DCrs = new Geographic2DCrs(crs.SourceGeogCoordRefSystem);
            // The 'as' cast gives null when the method is not a MapProjection, and the UoM
            // assignment below would then throw NullReferenceException.
            mapProjection = crs.ProjectionCoordOp.CoordOpMethod as MapProjection;

            // Assume all axes have the same UoM. A tiny risk.
            // The COGO functions take only doubles (assuming a horizontal srs in feet or metres) so we MUST know the base UoM
            LengthUoMCode uomCode = (LengthUoMCode)crs.CoordinateSystem.CoordAxisList.First().UomCode;
            // Only the first axis's unit is read and applied to the whole projection, so a CRS
            // whose axes use different units would be handled as if all used the first one.
            mapProjection.UoM = LengthUnits.ToUnit(uomCode);

            // EPSG unit codes 9002 and 9003 are the two foot units named in the comment. Any other
            // unit, including non-metre ones, is treated as metric.
            if (mapProjection.UoM.Code == 9002 || mapProjection.UoM.Code == 9003) // foot or US foot
            {
                IsMetric = false;
                // Feet get 2 decimals and metres get 3, so displayed values keep a similar
                // resolution of about 3 mm against 1 mm.
                DefaultNumDecimals = 2;
            }
            else
            {
                IsMetric = true;
                DefaultNumDecimals = 3;
            }
        }

        /// <summary>
        /// Set once in the constructor from the axis unit; true for every unit except the two foot
        /// codes.
        /// </summary>
        public bool IsMetric { get; private set; }
        public int DefaultNumDecimals { get; private set; }

        /// <summary>
        /// Axis 0 is read as x and axis 1 as y, each converted from its own EPSG unit. The result
        /// is stamped with this CRS's code.
        /// </summary>
        public override Coordinate ToCoordinate(double x, double y, double? z)
        {
            return new Projected2D(
                Length.FromEpsgUom(x, CoordinateReferenceSystem.CoordinateSystem.CoordAxisList[0].UomCode),
                Length.FromEpsgUom(y, CoordinateReferenceSystem.CoordinateSystem.CoordAxisList[1].UomCode)
            ) { CrsCode = CrsCode };
        }

        /// <summary>
        /// The transformation is stored on the source geographic CRS, so WorkingTransformation
        /// reads back the value set here.
        /// </summary>
        public override void SetWorkingTransformation(Transformation transform)
        {
            sourceGeographic2DCrs.SetWorkingTransformation(transform);
            // Reads transform.Description, so a null transform throws here if the call above did
            // not already throw.
            Trace.WriteLine(string.Format("Set CRS {0}({1}) transformation to {2}", CrsCode, CrsName, transform.Description));
        }

        /// <summary>
        /// The code for the source Geographic CRS
        /// </summary>
        public override int Geog2DCrsCode => sourceGeographic2DCrs.CrsCode;

        /// <summary>
        /// The name of the source Geographic CRS
        /// </summary>
        public override string Geog2DCrsName => sourceGeographic2DCrs.CrsName;

        /// <summary>
        /// The source graographic crs
        /// </summary>
        public IGeographic2DCrs SourceGeographic2DCrs => sourceGeographic2DCrs;

        //
        //  Transformation to be used from the WGS84 Datum to the final datum reference to the source geographic CRS.
        //  This is often used in COGO calculations.
        //
        public Transformation WorkingTransformation => sourceGeographic2DCrs.WorkingTransformation;

        /// <summary>
        /// Returns the meridian convergence in this map projection
        /// </summary>
        /// <param name="geoIn">Latitude-Longitude</param>
        /// <returns></returns>
        public double MeridianConvergence(Geographic2D geoIn)
        {
            return mapProjection.MeridianConvergence(geoIn);
        }

        /// <summary>
        /// Returns the point scale factor in the projection
        /// </summary>
        /// <param name="geoIn"></param>
        /// <returns></returns>
        public double PointScaleFactor(Geographic2D geoIn)
        {
            return mapProjection.PointScaleFactor(geoIn);
        }

        /// <summary>
        /// Returns the line scale factor in the projection
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="point2Grid"></param>
        /// <returns></returns>
        public double LineScaleFactor(Projected2D point1Grid, Projected2D point2Grid)
        {
            return mapProjection.LineScaleFactor(point1Grid, point2Grid);
        }

        /// <summary>
        /// Returns the straight-line distance between two points (in meters)
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="point2Grid"></param>
        /// <returns></returns>
        public Length Range(Projected2D point1Grid, Projected2D point2Grid)
        {
            return mapProjection.Range(point1Grid, point2Grid);
        }

        /// <summary>
        /// Returns the bearing between two points (in radians/degrees) where point1 is considered relative to north.
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="point2Grid"></param>
        /// <returns></returns>
        public Angle Bearing(Projected2D point1Grid, Projected2D point2Grid)
        {
            return mapProjection.Bearing(point1Grid, point2Grid);
        }

        /// <summary>
        /// Returns the range and bearing between two points (in meters and radians/degrees) where point1 is considered relative to north.
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="point2Grid"></param>
        /// <returns>RangeBearing</returns>
        public RangeBearing Inverse(Projected2D point1Grid, Projected2D point2Grid)
        {
            return mapProjection.Inverse(point1Grid, point2Grid);
        }

        /// <summary>
        /// Returns the range and bearing between two points (in meters and radians/degrees) where point1 is considered relative to north.
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="point2Grid"></param>
        /// <param name="range"></param>
        /// <param name="bearing"></param>
        public void Inverse(Projected2D point1Grid, Projected2D point2Grid, out Length range, out Angle bearing)
        {
            mapProjection.Inverse(point1Grid, point2Grid, out range, out bearing);
        }

        /// <summary>
        /// Determines new point from input point, range and bearing (in meters and radians/degrees) where point1 is considered relative to north.
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="range"></param>
        /// <param name="bearing"></param>
        public Projected2D Direct(Projected2D point1Grid, Length range, Angle bearing)
        {
            return mapProjection.Direct(point1Grid, range, bearing);
        }

        /// <summary>
        /// Determines new point from input point, range and bearing (in meters and radians/degrees) where point1 is considered relative to north.
        /// </summary>
        /// <param name="point1Grid"></param>
        /// <param name="rangeBearing"></param>
        /// <returns></returns>
        public Projected2D Direct(Projected2D point1Grid, RangeBearing rangeBearing)
        {
            return mapProjection.Direct(point1Grid, rangeBearing);
        }

        /// <summary>
        /// Converts latitude and longitude to grid northing and easting
        /// with values in units of the CRS
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        /// <param name="northingInUnits"></param>
        /// <param name="eastingInUnits"></param>
        /// <returns></returns>
        public void GeoToGridInUnits(double lat, double lon, out double northingInUnits, out double eastingInUnits)
        {
            mapProjection.GeoToGridInUnits(lat, lon, out northingInUnits, out eastingInUnits);
        }

        /// <summary>
        /// Converts latitude and longitude to grid northing and easting
        /// with values in units of the CRS
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        public Point GeoToGridInUnits(double lat, double lon)
        {
            return mapProjection.GeoToGridInUnits(lat, lon);
        }

        /// <summary>
        /// Converts latitude and longitude to grid northing and easting
        /// with values in units of the CRS
        /// </summary>
        /// <param name="geographic2D"></param>
        public Point GeoToGridInUnits(Geographic2D geographic2D)
        {
            return mapProjection.GeoToGridInUnits(geographic2D);
        }

        /// <summary>
        /// Factor passed through from the projection between CRS grid units and metres. The
        /// "InUnits" methods work in CRS units, while GeoToGrid/GridToGeo work in metres.
        /// </summary>
        public double GridUnitConversion => mapProjection.GridUnitConversion;

        /// <summary>
        /// Converts grid northing and easting with values in units
        /// of the CRS to geographic latitude and longitude
        /// </summary>
        /// <param name="northingInUnits"></param>
        /// <param name="eastingInUnits"></param>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        public void GridInUnitsToGeo(double northingInUnits, double eastingInUnits, out double lat, out double lon)
        {
            mapProjection.GridInUnitsToGeo(northingInUnits, eastingInUnits, out lat, out lon);
        }

        /// <summary>
        /// Converts latitude and longitude to grid northing and easting
        /// with values in units of METRES
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        /// <param name="northing"></param>
        /// <param name="easting"></param>
        public void GeoToGrid(double lat, double lon, out double northing, out double easting)
        {
            mapProjection.GeoToGrid(lat, lon, out northing, out easting);
        }

        /// <summary>
        /// Converts grid northing and easting with values in METRES
        /// to geographic latitude and longitude
        /// </summary>
        /// <param name="northing"></param>
        /// <param name="easting"></param>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        public void GridToGeo(double northing, double easting, out double lat, out double lon)
        {
            mapProjection.GridToGeo(northing, easting, out lat, out lon);
        }

        /// <summary>
        /// Converts a geographic position to a grid position with correct CRS
        /// </summary>
        /// <param name="geographic2D"></param>
        /// <returns></returns>
        public Projected2D GeoToGrid(Geographic2D geographic2D)
        {
            // The projection's result has its CrsCode overwritten so that the point is tagged with
            // this projected CRS.
            Projected2D p = mapProjection.GeoToGrid(geographic2D);
            p.CrsCode = CrsCode;
            return p;
        }

        /// <summary>
        /// Converts a grid position to a geographic position with correct CRS
        /// </summary>
        /// <param name="projected2D"></param>
        /// <returns></returns>
        public Geographic2D GridToGeo(Projected2D projected2D)
        {
            Geographic2D p = mapProjection.GridToGeo(projected2D);
            // The geographic result is tagged with the source geographic CRS code, not this
            // projected CRS code.
            p.CrsCode = Geog2DCrsCode;
            return p;
        }

        /// <summary>
        /// Converts a true heading to a grid heading using projected position
        /// </summary>
        /// <param name="trueHeading"></param>
        /// <param name="projectedPosition"></param>
        /// <returns></returns>
        public Angle TrueToGridHeading(Angle trueHeading, Projected2D projectedPosition)
        {
            return mapProjection.TrueToGridHeading(trueHeading, projectedPosition);
        }

        /// <summary>
        /// Converts a grid heading to a true heading using projected position
        /// </summary>
        /// <param name="gridHeading"></param>
        /// <param name="projectedPosition"></param>
        /// <returns></returns>
        public Angle GridToTrueHeading(Angle gridHeading, Projected2D projectedPosition)
        {
            return mapProjection.GridToTrueHeading(gridHeading, projectedPosition);
        }

        /// <summary>
        /// Converts a grid heading to a true heading using geographic position
        /// </summary>
        /// <param name="gridHeading"></param>
        /// <param name="geoPosition"></param>
        public Angle GridToTrueHeading(Angle gridHeading, Geographic2D geoPosition)
        {
            return mapProjection.GridToTrueHeading(gridHeading, geoPosition);
        }

        /// <summary>
        /// Converts a true heading to a grid heading using geographic position
        /// </summary>
        /// <param name="trueHeading"></param>
        /// <param name="geoPosition"></param>
        public Angle TrueToGridHeading(Angle trueHeading, Geographic2D geoPosition)
        {
            return mapProjection.TrueToGridHeading(trueHeading, geoPosition);
        }

        /// <summary>
        /// Each geographic point is projected to grid first, so the scale factor is computed on
        /// grid coordinates, the same as the grid overload.
        /// </summary>
        public double LineScaleFactor(Geographic2D point1Geo, Geographic2D point2Geo)
        {
            return mapProjection.LineScaleFactor(GeoToGrid(point1Geo), GeoToGrid(point2Geo));
        }

        public Unit UoM => mapProjection.UoM;

        /// <summary>
        /// Converts a double value into a Length item in the UoM of the CRS
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Length ToLength(double value)
        {
            // Treats the value as already in the CRS unit; for example, 100 in a US-foot CRS is a
            // Length of 100 US feet.
            return Length.FromUnit(value, mapProjection.UoM);
        }

        /// <summary>
        /// Converts a doubles-pair into a Position2D in the UoM of the CRS
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Projected2D ToProjected2D(double x, double y)
        {
            return new Projected2D(ToLength(x), ToLength(y)) { CrsCode = CrsCode };
        }

        /// <summary>
        /// The Geographic2D is given this projected CRS's code, not the geographic code, and the
        /// result is not re-stamped the way it is in GeoToGrid(Geographic2D). Height is dropped.
        /// </summary>
        public Projected2D ToProjected2D(Geographic3D geographic3D)
        {
            return mapProjection.GeoToGrid(new Geographic2D(geographic3D.Lat, geographic3D.Lon, CrsCode));
        }

        /// <summary>
        /// Ellipsoid of the source geographic CRS; a projected CRS has no ellipsoid of its own.
        /// </summary>
        public IEllipsoid Ellipsoid => sourceGeographic2DCrs.Ellipsoid;

        /// <inheritdoc />
        public void MetersPerDegree(double phi, ref double dLat, ref double dLon)
        {
            sourceGeographic2DCrs.MetersPerDegree(phi, ref dLat, ref dLon);
        }

        /// <inheritdoc />
        public void RadiansPerMetre(double phi, ref double dLat, ref double dLon)
        {
            sourceGeographic2DCrs.RadiansPerMetre(phi, ref dLat, ref dLon);
        }

        /// <summary>
        /// THIS IS JUST AN APPROXIMATION - good enough for most client work
        /// This version only provides the 2D components of the transformation. It doesn't take ellipsoid height or the r-parameter effects into account
        /// </summary>
        /// <param name="latitude"></param>
        /// <returns></returns>
        public Matrix LeverArmApproximation(Latitude latitude)
        {
            return sourceGeographic2DCrs.LeverArmApproximation(latitude);
        }

        /// <summary>
        /// THIS IS JUST AN APPROXIMATION - good enough for most client work
        /// This version provides the 2D components of the transformation with an offset height to be used with the r-parameter effect 
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public System.Windows.Media.Media3D.Matrix3D LeverArmApproximation(Latitude latitude, Length height)
        {
            return sourceGeographic2DCrs.LeverArmApproximation(latitude, height);
        }

        #region Geographic2D Functions - WARNING: these use the source geographic 2d CRS not the projected CRS - this is so that you can pass in geographic coordinates

        /// <summary>
        /// Returns the distance between two points at heights above the ellipsoid. Uses the r-difference.
        /// Fast and wrong unless using airborne distances. If using a model that does not account for the difference
        /// in height above the ellipsoid, this will be wrong.
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="fromOrthoH"></param>
        /// <param name="toPoint"></param>
        /// <param name="toOrthoH"></param>
        /// <param name="distance"></param>
        /// <param name="geoidN"></param>
        /// <param name="useAverageH"></param>
        /// <returns></returns>
        public Length EllipsoidDistance(Geographic2D fromPoint, Length fromOrthoH, Geographic2D toPoint, Length toOrthoH, Length distance, Length geoidN, bool useAverageH = true)
        {
            return sourceGeographic2DCrs.EllipsoidDistance(fromPoint, fromOrthoH, toPoint, toOrthoH, distance, geoidN, useAverageH);
        }

        /// <summary>
        /// Returns the distance between two points at heights above the ellipsoid. Uses the geocentric vector difference
        /// for the most rigorous method possible.
        /// Slow but correct. Use this method, if possible, instead of the others because it accounts for the
        /// difference in height above the ellipsoid.
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="fromOrthoH"></param>
        /// <param name="fromGeoidN"></param>
        /// <param name="toPoint"></param>
        /// <param name="toOrthoH"></param>
        /// <param name="toGeoidN"></param>
        /// <param name="distance"></param>
        /// <param name="useAverageH"></param>
        /// <returns></returns>
        public Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint, Length toOrthoH, Length toGeoidN, Length distance, bool useAverageH = false)
        {
            return sourceGeographic2DCrs.TerrainDistance(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN, distance, useAverageH);
        }

        /// <summary>
        /// Returns the distance between two points at heights above the ellipsoid. Uses the geocentric vector difference
        /// for the most rigorous method possible.
        /// Slow but correct. Use this method, if possible, instead of the others because it accounts for the
        /// difference in height above the ellipsoid.
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="fromOrthoH"></param>
        /// <param name="fromGeoidN"></param>
        /// <param name="toPoint"></param>
        /// <param name="toOrthoH"></param>
        /// <param name="toGeoidN"></param>
        /// <param name="useAverageH"></param>
        /// <returns></returns>
        public Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint, Length toOrthoH, Length toGeoidN, bool useAverageH = false)
        {
            return sourceGeographic2DCrs.TerrainDistance(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN, useAverageH);
        }

        /// <summary>
        /// Like the TerrainDistance() function. Use the InverseDataPackage to see intermediate values
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="fromOrthoH"></param>
        /// <param name="fromGeoidN"></param>
        /// <param name="toPoint"></param>
        /// <param name="toOrthoH"></param>
        /// <param name="toGeoidN"></param>
        /// <param name="useAverageH"></param>
        /// <returns></returns>
        public InverseDataPackage TerrainDistancePackage(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint, Length toOrthoH, Length toGeoidN, bool useAverageH = false)
        {
            return sourceGeographic2DCrs.TerrainDistancePackage(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN, useAverageH);
        }

        /// <summary>
        /// Returns the Position2D representing a point from input point (must be in geographic coordinates), range, and bearing (in radians/degrees)
        /// NOTE : geoIn IS ASSUMED TO BE GEOGRAPHIC COORDINATES
        /// </summary>
        /// <param name="geoIn"></param>
        /// <param name="range"></param>
        /// <param name="bearing"></param>
        /// <returns></returns>
        public Geographic2D Direct(Geographic2D geoIn, Length range, Angle bearing)
        {
            return sourceGeographic2DCrs.Direct(geoIn, range, bearing);
        }

        /// <summary>
        /// Determines the range and bearing between two points (in meters and radians/degrees) where point1 is considered relative to north
        /// NOTE : geoIn
        /// 1 AND 2 ARE ASSUMED TO BE GEOGRAPHIC COORDINATES
        /// </summary>
        /// <param name="geoIn1"></param>
        /// <param name="geoIn2"></param>
        /// <param name="range"></param>
        /// <param name="bearing"></param>
        public void Inverse(Geographic2D geoIn1, Geographic2D geoIn2, out Length range, out Angle bearing)
        {
            sourceGeographic2DCrs.Inverse(geoIn1, geoIn2, out range, out bearing);
        }

        /// <summary>
        /// Determines the range and bearing between two points (in meters and radians/degrees) where point1 is considered relative to north
        /// NOTE : geoIn 1 AND 2 ARE ASSUMED TO BE GEOGRAPHIC COORDINATES
        /// </summary>
        /// <param name="geoIn1"></param>
        /// <param name="geoIn2"></param>
        /// <returns>RangeBearing</returns>
        public RangeBearing Inverse(Geographic2D geoIn1, Geographic2D geoIn2)
        {
            return sourceGeographic2DCrs.Inverse(geoIn1, geoIn2);
        }

        #region Apply Transformations

        /// <summary>
        /// Applies the WorkingTransformation. Expects input relative to the final datum reference frame.
        /// </summary>
        /// <param name="geographic2D"></param>
        /// <returns></returns>
        public Geographic2D ToWorking(Geographic2D geographic2D)
        {
            return sourceGeographic2DCrs.ToWorking(geographic2D);
        }

        /// <summary>
        /// Applies the WorkingTransformation from the raw values using the finalDatumRefActive settings.
        /// Use this function if the correct datum reference frame is active with the selected transformation.
        /// This function is used mostly internally to transform from the WGS84 datum to the correct datum reference frame. 
        /// </summary>
        /// <returns></returns>
        public Geographic2D FromWorking(Geographic2D geographic2D)
        {
            return sourceGeographic2DCrs.FromWorking(geographic2D);
        }

        /// <summary>
        /// Applies the WorkingTransformation for X, Y, and Scale
        /// Returns the same latitude and longitude as the geographic2D parameter. 
        /// When the transformation for the ellipsoid height is also needed, use this formula.
        /// </summary>
        /// <param name="geographic3D"></param>
        /// <param name="engineering3DStart"></param>
        /// <param name="rotation3D"></param>
        /// <returns></returns>
        public Geographic3D RigorousTranslateToOffsetPosition(Geographic3D geographic3D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            return sourceGeographic2DCrs.RigorousTranslateToOffsetPosition(geographic3D, engineering3DStart, rotation3D);
        }

        /// <summary>
        /// Applies the WorkingTransformation for X, Y, and Scale
        /// Returns the same latitude and longitude as the geographic2D parameter. 
        /// </summary>
        /// <param name="geographic2D"></param>
        /// <param name="elevation"></param>
        /// <param name="engineering3DStart"></param>
        /// <param name="rotation3D"></param>
        /// <returns></returns>
        public Geographic2D RigorousTranslateToOffsetPosition(Geographic2D geographic2D, Length elevation, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            // Height is added so the 3D rigorous offset can run, then removed from the result
            // below.
            Geographic3D geographic3D = new Geographic3D(geographic2D, elevation);
            Geographic3D geographic3DPtOut = RigorousTranslateToOffsetPosition(geographic3D, engineering3DStart, rotation3D);
            // An invalid result is returned as it is, without calling ToGeographic2D on it. It
            // reaches the caller as a Geographic3D, which the return type allows only through a
            // Geographic2D relationship.
            if (geographic3DPtOut.IsInvalid)
            {
                return geographic3DPtOut;
            }

            // Height is discarded here; callers who need the shifted height should use the
            // Geographic3D overload.
            return geographic3DPtOut.ToGeographic2D();
        }

        /// <summary>
        /// Converts the geographic coordinates into geocentric XYZ relative to the ellipsoid
        /// </summary>
        /// <param name="geographic3D"></param>
        /// <returns></returns>
        public Geocentric ToGeocentric(Geographic3D geographic3D)
        {
            return sourceGeographic2DCrs.ToGeocentric(geographic3D);
        }

        /// <summary>
        /// Converts the geographic coordinates into the difference in the geocentric XYZ relative to the ellipsoid
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public Engineering3D DifferenceGeocentric(Geographic3D from, Geographic3D to)
        {
            return sourceGeographic2DCrs.DifferenceGeocentric(from, to);
        }
        #endregion Apply Transformations


        public Geographic3DCrsDefinition SourceGeographic3DCrsDefinition => sourceGeographic2DCrs.SourceGeographic3DCrsDefinition;

        public GeocentricCrsDefinition SourceGeocentricCrsDefinition => sourceGeographic2DCrs.SourceGeocentricCrsDefinition;

        /// <summary>
        /// Converts a geocentric position back into geographic. Used mostly with 3D COGO calculations.
        /// </summary>
        public Geographic3D GeographicFromGeocentric(Geocentric geocentric)
        {
            return sourceGeographic2DCrs.GeographicFromGeocentric(geocentric);
        }
        #endregion Geographic2D Functions - WARNING: these use the source geographic 2d CRS not the projected CRS - this is so that you can pass in geographic coordinates

        /// <summary>
        /// Removal needs both this CRS and its source geographic CRS to agree, and the base check
        /// runs first so its trace output comes before that of the source CRS.
        /// </summary>
        public override bool CanRemove(Common.Events.TraceData traceData)
        {
            if (!base.CanRemove(traceData))
            {
                return false;
            }

            // Passes the same traceData on, so both checks report into one trace.
            return SourceGeographic2DCrs.CanRemove(traceData);
        }
    }
}
