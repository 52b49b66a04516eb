/*
 * Declares what a map projection offers: conversion both ways between latitude/longitude and grid
 * northing/easting, range and bearing on the grid between two points (inverse) or from a point
 * (direct), meridian convergence and scale factors, and conversion of headings between true and
 * grid north. Grid values come either plain or "in units", the latter tied to the unit of measure
 * and the unit name and conversion factor. Argument order is northing before easting and latitude
 * before longitude throughout.
 */
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Conversions
{
    /// <summary>
    /// Explicit values fix each member's integer, so reordering members leaves stored or compared
    /// numbers unchanged.
    /// </summary>
    public enum ManualProjections
    {
        TransverseMercator = 0,
        LambertTwoStandardParallel = 1,
    }

    public interface IMapProjection 
    {
        string ProjectionName { get; set; }
        Unit UoM { get; set; }
        string GridUnitName { get; }
        string GridUnitShortName { get; }
        double GridUnitConversion { get; }

        double MeridianConvergence(Geographic2D geoIn);
        double PointScaleFactor(Geographic2D geoIn);
        double LineScaleFactor(Projected2D point1Grid, Projected2D point2Grid);

        Length Range(Projected2D point1Grid, Projected2D point2Grid);
        Angle Bearing(Projected2D point1Grid, Projected2D point2Grid);
        RangeBearing Inverse(Projected2D point1Grid, Projected2D point2Grid);
        /// <summary>
        /// Same result as the RangeBearing overload, returned as two out values.
        /// </summary>
        void Inverse(
            Projected2D point1Grid,
            Projected2D point2Grid,
            out Length range,
            out Angle bearing);

        Projected2D Direct(Projected2D point1Grid, Length range, Angle bearing);
        Projected2D Direct(Projected2D point1Grid, RangeBearing rangeBearing);

        void GeoToGridInUnits(double lat, double lon, out double northingInUnits, out double eastingInUnits);
        Point GeoToGridInUnits(double lat, double lon);
        Point GeoToGridInUnits(Geographic2D geographic2D);
        void GridInUnitsToGeo(double northingInUnits, double eastingInUnits, out double lat, out double lon);
        void GeoToGrid(double lat, double lon, out double northing, out double easting);
        void GridToGeo(double northing, double easting, out double lat, out double lon);
        Projected2D GeoToGrid(Geographic2D geographic2D);
        Geographic2D GridToGeo(Projected2D projected2D);

        /// <summary>
        /// Heading conversion is offered for both projected and geographic positions, since
        /// convergence depends on where the heading is taken.
        /// </summary>
        Angle TrueToGridHeading(Angle trueHeading, Projected2D projectedPosition);
        Angle GridToTrueHeading(Angle gridHeading, Projected2D projectedPosition);

        Angle GridToTrueHeading(Angle gridHeading, Geographic2D geoPosition);
        Angle TrueToGridHeading(Angle trueHeading, Geographic2D geoPosition);
    }
}
