using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common;
using ElleVo.Geodetics.Extensions;
using System.Linq;
using System.Windows;
using System;

namespace ElleVo.Geodetics
{
    /// <summary>
    /// Adds grid and geographic conversions, grid geometry and heading conversion to a geographic
    /// system.
    /// </summary>
    public interface IProjectedCrs : IGeographic2DCrs
    {
        IGeographic2DCrs SourceGeographic2DCrs { get;  }

        //// **** GridToGeo and GeoToGrid functions with conversion
        //// **** between grid and geographic units.

        	//  Bomford, p. 347
        double MeridianConvergence(Geographic2D geoIn);
        double PointScaleFactor(Geographic2D geoIn);
        double LineScaleFactor(Projected2D point1Grid, Projected2D point2Grid);
        double LineScaleFactor(Geographic2D point1Geo, Geographic2D point2Geo);
		//	Distance between two points
		//      Bomford, p 348
        Length Range(Projected2D point1Grid, Projected2D point2Grid);
        Angle Bearing(Projected2D point1Grid, Projected2D point2Grid);
		//	Bearing from point1 to point2 in degrees and distance from point1 to point2
		//	Bomford, p 349 (modified)
		//
        RangeBearing Inverse(Projected2D point1Grid, Projected2D point2Grid);
        void Inverse(Projected2D point1Grid, Projected2D point2Grid, out Length range, out Angle bearing);
        Projected2D Direct(Projected2D point1Grid, Length range, Angle bearing);
        Projected2D Direct(Projected2D point1Grid, RangeBearing rangeBearing);

        /// <summary>
        /// The InUnits methods work in grid units; GridUnitConversion relates them to the plain
        /// GeoToGrid and GridToGeo values.
        /// </summary>
        void GeoToGridInUnits(double lat, double lon, out double northingInUnits, out double eastingInUnits);
        Point GeoToGridInUnits(double lat, double lon);
        Point GeoToGridInUnits(Geographic2D geographic2D);
        void GridInUnitsToGeo(double northingInUnits, double eastingInUnits, out double lat, out double lon);

        double GridUnitConversion { get; }

        /// <summary>
        /// Output order here is northing then easting.
        /// </summary>
        void GeoToGrid(double lat, double lon, out double northing, out double easting);
        void GridToGeo(double northing, double easting, out double lat, out double lon);

        //	Transformations between projection coordinates and geographic coordinates
        //      These may be too cumbersome.  If so, use the ones above
        Projected2D GeoToGrid(Geographic2D geographic2D);

        Geographic2D GridToGeo(Projected2D projected2D);

        //// BearingConversions

        // convert heading angles between true and grid frames
        Angle TrueToGridHeading(Angle trueHeading, Projected2D projectedPosition);

        Angle GridToTrueHeading(Angle gridHeading, Projected2D projectedPosition);

        Angle GridToTrueHeading(Angle gridHeading, Geographic2D geoPosition);
        Angle TrueToGridHeading(Angle trueHeading, Geographic2D geoPosition);
        Unit UoM { get; }
        bool IsMetric { get; }
        /// <summary>
        /// Default number of decimals for display in this system.
        /// </summary>
        int DefaultNumDecimals { get; }

        Length ToLength(double value);

        Projected2D ToProjected2D(double x, double y);

        /// <summary>
        /// Project to grid
        /// </summary>
        Projected2D ToProjected2D(Geographic3D geographic3D);
    }
}
