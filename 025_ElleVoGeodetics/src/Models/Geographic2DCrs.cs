using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// Geographic 2D CRS that sends the ellipsoid computations to its datum's ellipsoid and
    /// converts points through the working transformation.
    /// </summary>
    public class Geographic2DCrs : HorizontalCrs, IGeographic2DCrs
    {
        private Transformation workingTransformation;

        public Geographic2DCrs(CoordinateReferenceSystem crs) : base(crs)
        {
            // The base constructor has already run by this point, so a null crs gives
            // ArgumentNullException before this kind check.
            if (crs.coord_ref_sys_kind != "geographic 2D")
            {
                throw new System.ArgumentException("Input CSR is not of type geographic 2D");
            }

            // Uses the 3D base CRS and that CRS's own base, the geocentric one; the
            // null-conditional lets a missing 3D base pass null on.
            SourceGeographic3DCrsDefinition = Geographic3DCrsDefinition.Create(crs.SourceGeogCoordRefSystem);
            SourceGeocentricCrsDefinition =
                GeocentricCrsDefinition.Create(crs.SourceGeogCoordRefSystem?.SourceGeogCoordRefSystem);
        }

        /// <summary>
        /// Return the Source Datum
        /// </summary>
        public GeodeticDatum GeodeticDatum => crs.Datum as GeodeticDatum;

        /// <summary>
        /// Return the Datum Ellipsoid
        /// </summary>
        public IEllipsoid Ellipsoid => GeodeticDatum.Ellipsoid;

        /// <summary>
        /// 3d Version of Source CRS
        /// </summary>
        public Geographic3DCrsDefinition SourceGeographic3DCrsDefinition { get; }

        /// <summary>
        /// Source Geocentric Crs definition
        /// </summary>
        public GeocentricCrsDefinition SourceGeocentricCrsDefinition { get; }

        /// <summary>
        /// Convert an x,y,z values into a Coordinate
        /// </summary>
        public override Common.Coordinates.Coordinate ToCoordinate(double x, double y, double? z)
        {
            // Axis 0 is taken as longitude and axis 1 as latitude, each read in its axis unit; x
            // and y therefore follow that axis order.
            var lon = Longitude.FromEpsgUom(x, CoordinateReferenceSystem.CoordinateSystem.CoordAxisList[0].UomCode);
            var lat = Latitude.FromEpsgUom(y, CoordinateReferenceSystem.CoordinateSystem.CoordAxisList[1].UomCode);
            return new Geographic2D(lat, lon)
            {
                CrsCode = CrsCode
            };
        }

        /// <summary>
        /// Get the current working transformation
        /// </summary>
        public Transformation WorkingTransformation => workingTransformation;

        /// <summary>
        /// Set the working Transformation
        /// </summary>
        public override void SetWorkingTransformation(Transformation transform)
        {
            workingTransformation = transform;
            Trace.WriteLine(
                $"Set CRS {CrsCode}({CrsName}) transformation to {transform.Description}");
        }

        /// <summary>
        /// Return the Geographic Crs Code
        /// </summary>
        public override int Geog2DCrsCode => crs.coord_ref_sys_code;

        /// <summary>
        /// Return the Geographic Crs Name
        /// </summary>
        public override string Geog2DCrsName => crs.coord_ref_sys_name;

        /// <summary>
        /// Calculate the metres per degree of latitude and longitude at the specified latitude over the ellipsoid.
        /// </summary>
        public void MetersPerDegree(double phi, ref double dLat, ref double dLon)
        {
            Ellipsoid.MetersPerDegree(phi, ref dLat, ref dLon);
        }

        /// <summary>
        /// Calculate the radians of latitude and longitude per metre at the specified latitude over the ellipsoid.
        /// </summary>
        public void RadiansPerMetre(double phi, ref double dLat, ref double dLon)
        {
            Ellipsoid.RadiansPerMetre(phi, ref dLat, ref dLon);
        }

        /// <summary>
        /// Construct a matrix that approximates a lever arm change at a latitude
        /// </summary>
        public Matrix LeverArmApproximation(Latitude latitude)
        {
            return Ellipsoid.LeverArmApproximation(latitude);
        }

        /// <summary>
        /// Construct a matrix that approximates a lever arm change at a latitude and height
        /// </summary>
        public Matrix3D LeverArmApproximation(Latitude latitude, Length height)
        {
            return Ellipsoid.LeverArmApproximation(latitude, height);
        }

        /// <summary>
        /// Calculate the ellipsoid distance between two points
        /// </summary>
        public Length EllipsoidDistance(Geographic2D fromPoint, Length fromOrthoH, Geographic2D toPoint, Length toOrthoH,
            Length distance,
            Length geoidN, bool useAverageH = true)
        {
            return Ellipsoid.EllipsoidDistance(fromPoint, fromOrthoH, toPoint, toOrthoH, distance, geoidN, useAverageH);
        }

        /// <summary>
        /// Calculate the gradient using the differing orthometric heights.
        /// </summary>
        /// <param name="fromPoint">From Point to calculate</param>
        /// <param name="fromOrthoH">From Orthometric Height to calculate</param>
        /// <param name="fromGeoidN">Geoid height (separation) to calculate</param>
        /// <param name="toPoint">To Point to calculate</param>
        /// <param name="toOrthoH">To Orthometric Height to calculate</param>
        /// <param name="toGeoidN">Geoid height (separation) to calculate</param>
        /// <param name="distance">Horizontal distance to use</param>
        /// <param name="useAverageH">Use an average Orthometric Height in case one or both are missing</param>
        public Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint,
            Length toOrthoH, Length toGeoidN, Length distance, bool useAverageH = false)
        {
            return Ellipsoid.TerrainDistance(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN, distance,
                useAverageH);
        }

        /// <summary>
        /// Calculate the geodesic distance using the differing orthometric heights.
        /// </summary>
        /// <param name="fromPoint">From Point to calculate</param>
        /// <param name="fromOrthoH">From Orthometric Height to calculate</param>
        /// <param name="fromGeoidN">Geoid height (separation) to calculate</param>
        /// <param name="toPoint">To Point to calculate</param>
        /// <param name="toOrthoH">To Orthometric Height to calculate</param>
        /// <param name="toGeoidN">Geoid height (separation) to calculate</param>
        /// <param name="useAverageH">Use an average Orthometric Height in case one or both are missing</param>
        public Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN, bool useAverageH = false)
        {
            return Ellipsoid.TerrainDistance(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN,
                useAverageH);
        }

        /// <summary>
        /// Calculate the terrain distance for ground height differences
        /// </summary>
        public InverseDataPackage TerrainDistancePackage(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN,
            Geographic2D toPoint, Length toOrthoH, Length toGeoidN,
            bool useAverageH = false)
        {
            return Ellipsoid.TerrainDistancePackage(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN,
                useAverageH);
        }

        /// <summary>
        /// Calculates the direct problem given a location, range and bearing.
        /// </summary>
        /// <param name="geoIn">Geographic 2D point</param>
        /// <param name="range">Range from the point to be calculated</param>
        /// <param name="bearing">bearing from the point to the point to be calculated</param>
        public Geographic2D Direct(Geographic2D geoIn, Length range, Angle bearing)
        {
            return Ellipsoid.Direct(geoIn, range, bearing);
        }

        /// <summary>
        /// Calculates the inverse problem using two points
        /// </summary>
        /// <param name="geoIn1">From point</param>
        /// <param name="geoIn2">To Point</param>
        /// <param name="range">Range from the From point to To point</param>
        /// <param name="bearing">Bearing from the From point to the To point</param>
        public void Inverse(Geographic2D geoIn1, Geographic2D geoIn2, out Length range, out Angle bearing)
        {
            Ellipsoid.Inverse(geoIn1, geoIn2, out range, out bearing);
        }

        /// <summary>
        /// Calculates the inverse problem using two points
        /// </summary>
        /// <param name="geoIn1">From point</param>
        /// <param name="geoIn2">To Point</param>
        public RangeBearing Inverse(Geographic2D geoIn1, Geographic2D geoIn2)
        {
            return Ellipsoid.Inverse(geoIn1, geoIn2);
        }

        /// <summary>
        /// To Working Crs
        /// </summary>
        public Geographic2D ToWorking(Geographic2D geographic2D)
        {
            // Requires a working transformation to be set; this CRS may be either end, and
            // whichever end it is not is taken as the working CRS.
            Geographic2D convertedPoint = Geographic2D.Invalid;

            if (workingTransformation.Source.CrsCode == CrsCode)
            {
                // If Forward returns something other than Geographic2D, the cast yields null and
                // setting CrsCode throws.
                convertedPoint = workingTransformation.Forward(geographic2D) as Geographic2D;
                convertedPoint.CrsCode = workingTransformation.Target.CrsCode;
            }
            else
            {
                convertedPoint = workingTransformation.Reverse(geographic2D) as Geographic2D;
                convertedPoint.CrsCode = workingTransformation.Source.CrsCode;
            }

            return convertedPoint;
        }

        /// <summary>
        /// From the working CRS to this CRS
        /// </summary>
        public Geographic2D FromWorking(Geographic2D geographic2D)
        {
            Geographic2D convertedPoint = Geographic2D.Invalid;

            // Mirrors ToWorking: when this CRS is the target, the point is in the source, so
            // Forward is used to reach this CRS.
            if (workingTransformation.Target.CrsCode == CrsCode)
            {
                convertedPoint = workingTransformation.Forward(geographic2D) as Geographic2D;
                convertedPoint.CrsCode = workingTransformation.Target.CrsCode;
            }
            else
            {
                convertedPoint = workingTransformation.Reverse(geographic2D) as Geographic2D;
                convertedPoint.CrsCode = workingTransformation.Source.CrsCode;
            }

            return convertedPoint;
        }

        /// <summary>
        /// From the rigorous application of the rotation matrix to the lever arm in earth geocentric coordinates
        /// </summary>
        public Geographic3D RigorousTranslateToOffsetPosition(Geographic3D geographic3D,
            Engineering3D engineering3DStart,
            Rotation3D rotation3D)
        {
            // Convert geographic to geocentric
            var geographicGeocentric = new GeographicGeocentric
            {
                Ellipsoid = Ellipsoid
            };

            // Any failure in rotation or conversion gives Invalid rather than an exception, so
            // callers must check IsInvalid.
            try
            {
                // Rotate the rotation matrix into the geocentric XYZ
                var xyz = rotation3D.TranslateEngineering3D(engineering3DStart);
                var lv = new Vector3D(xyz.X.Metres, xyz.Y.Metres, xyz.Z.Metres);

                // Convert geographic to geocentric
                var start = new Geographic3D(geographic3D.Lat, geographic3D.Lon, geographic3D.Elevation);
                var geocentricStart =
                    geographicGeocentric.Forward(start) as Geocentric;
                if (geocentricStart == null) return Geographic3D.Invalid;
                var sv = new Vector3D(geocentricStart.X.Metres, geocentricStart.Y.Metres, geocentricStart.Z.Metres);

                // determine the enu matrix and the geocentric offset.  Then compute the geocentric in meters
                Matrix3D m = GeographicGeocentric.CreateENUtoECEF(start.Lat, start.Lon);

                // rotate the local vector to the global axis
                var lvtf = Vector3D.Multiply(lv, m) + sv;

                // translate the geocentric back to geographic
                var geographicEnd =
                    geographicGeocentric.Reverse(new Geocentric
                    {
                        X = ElleVo.Common.Units.Length.FromMetres(lvtf.X),
                        Y = ElleVo.Common.Units.Length.FromMetres(lvtf.Y),
                        Z = ElleVo.Common.Units.Length.FromMetres(lvtf.Z)
                    }) as Geographic3D;
                if (geographicEnd == null) return Geographic3D.Invalid;
                // The result keeps the input CRS code, since the round trip uses this same
                // ellipsoid.
                geographicEnd.CrsCode = geographic3D.CrsCode;

                return geographicEnd;
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// From the rigorous application of the rotation matrix to the lever arm in earth geocentric coordinates
        /// </summary>
        public Geographic2D RigorousTranslateToOffsetPosition(Geographic2D geographic2D, Length elevation,
            Engineering3D engineering3DStart,
            Rotation3D rotation3D)
        {
            // The elevation is needed because the geocentric round trip is in 3D; only latitude
            // and longitude are returned.
            var start = new Geographic3D(geographic2D, elevation);
            var result = RigorousTranslateToOffsetPosition(start, engineering3DStart, rotation3D);
            // An invalid result is returned as it is, and not converted to 2D.
            if (result.IsInvalid) return result;
            return result.ToGeographic2D();
        }

        /// <summary>
        /// Convert Geographic to Geocentric
        /// </summary>
        public Geocentric ToGeocentric(Geographic3D geographic3D)
        {
            return Ellipsoid.ToGeocentric(geographic3D);
        }

        /// <summary>
        /// Convert Geocentric to Geographic
        /// </summary>
        public Geographic3D GeographicFromGeocentric(Geocentric geocentric)
        {
            return Ellipsoid.ToGeographic3D(geocentric);
        }

        /// <summary>
        /// Calculate the difference between two coordinates as
        /// vector from Start in ENU of Start to To
        /// </summary>
        public Engineering3D DifferenceGeocentric(Geographic3D from, Geographic3D to)
        {
            return Ellipsoid.GetLocalCoordinateSystemENU(from, to);
        }
    }
}
