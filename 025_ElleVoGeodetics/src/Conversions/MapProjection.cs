/*
 * Provides a base for map projections that builds on the Forward and Reverse operations of
 * CoordinateOperationMethod, converting between geographic and grid positions in metres, in the
 * grid unit held by UoM, or as WPF points. Distances and bearings between two grid points use flat
 * plane trigonometry on the coordinate differences. Meridian convergence and point scale factor
 * step 500 m grid north from a point, reverse-project that step and measure it as a geodesic on
 * Ellipsoid. Heading conversions add or subtract that convergence. Members that read
 * GridUnitConversion, GridUnitName or GridUnitShortName dereference UoM, so it must be set first.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ElleVo.Geodetics.Conversions
{
    /// <summary>
    /// Abstract projection whose grid results come from the inherited Forward and Reverse, which
    /// are cast to Projected2D or Geographic2D with as.
    /// </summary>
    public abstract class MapProjection : CoordinateOperationMethod, IMapProjection, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as Rect.Empty and changes only through the Geographic2DBounds property.
        /// </summary>
        protected Rect geographic2DBounds = Rect.Empty;

        public MapProjection(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
                 : base(epsgCoordOpMethod, coordOperation)
        {

        }

        /// <summary>
        /// Gives the projection the name "Proj", which ProjectionName then returns until it is set.
        /// </summary>
        public MapProjection() : base()
        {
            this.coord_op_method_name = "Proj";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

      

        public string ProjectionName
        {
            get { return this.coord_op_method_name; }
            set { this.coord_op_method_name = value; }
        }
        public Unit UoM { get; set; }
        public string GridUnitName
        {
            get { return this.UoM.Name; }
        }
        public string GridUnitShortName
        {
            get { return this.UoM.Symbol; }
        }

        /// <summary>
        /// Ratio FactorB / FactorC of UoM, which the GeoToGridInUnits overloads use as the size of
        /// one grid unit in metres; for example 0.3048 turns 304.8 m into 1000 units.
        /// </summary>
        public double GridUnitConversion
        {
            get { return this.UoM.FactorB / this.UoM.FactorC; }
        }

        internal Rect Geographic2DBounds
        {
            get { return geographic2DBounds; }
            set { geographic2DBounds = value; }
        }

        /// <summary>
        /// Length of the grid-north step shared by MeridianConvergence and PointScaleFactor.
        /// </summary>
        private static Length MCLineLength = Length.FromMetres(500);

        /// <summary>
        /// Projects the point, moves 500 m grid north, reverse-projects, and takes the ellipsoidal
        /// azimuth from the original point to the stepped one, so the result in degrees is the true
        /// bearing of grid north there.
        /// </summary>
        public virtual double MeridianConvergence(Geographic2D geoIn)
        {

            Projected2D gridPoint1 = this.GeoToGrid(geoIn);
            Projected2D gridPoint2 = new Projected2D(gridPoint1.Easting, gridPoint1.Northing + MCLineLength);

            Geographic2D geo2 = this.GridToGeo(gridPoint2);

            Length distance;

            Angle azimuth;

            this.Ellipsoid.Inverse(geoIn, geo2, out distance, out azimuth);

            double converg = azimuth.Normalize().DecimalDegrees;

            return converg;
        }


        /// <summary>
        /// This returns 500 divided by the geodesic length of the same 500 m grid-north step. For
        /// example, a geodesic of 500.2 m gives about 0.9996.
        /// </summary>
        public virtual double PointScaleFactor(Geographic2D geoIn)
        {
          
            Projected2D gridPoint1 = this.GeoToGrid(geoIn);
            Projected2D gridPoint2 =new Projected2D(gridPoint1.Easting, gridPoint1.Northing+MCLineLength);

            Geographic2D geo2 = this.GridToGeo(gridPoint2);

            RangeBearing rangeBearing = this.Ellipsoid.Inverse(geoIn, geo2);

            return MCLineLength.Metres / rangeBearing.Range.Metres;


        }

        /// <summary>
        /// Compares the straight grid distance with the geodesic between the reverse-projected
        /// ends; a 1000.0 m grid line over a 1000.4 m geodesic gives about 0.9996.
        /// </summary>
        public virtual double LineScaleFactor(Projected2D point1Grid, Projected2D point2Grid)
        {
            Length range;
            Angle bearing;
            Geographic2D geo, geo2;


            geo = this.GridToGeo(point1Grid);
            geo2 = this.GridToGeo(point2Grid);

            this.Ellipsoid.Inverse(geo, geo2, out range, out bearing);

            Point p1 = new Point(point1Grid.Easting.Metres, point1Grid.Northing.Metres);

            Point p2 = new Point(point2Grid.Easting.Metres, point2Grid.Northing.Metres);


            // Subtracting WPF Points gives a Vector, whose Length is the Euclidean grid distance
            // in metres.
            double lenGrid = (p1 - p2).Length;

            // Stays 1 when either distance is zero, such as for coincident points, so the division
            // never runs on zero.
            double lsf = 1;
            if ((lenGrid > 0) && (range.Value > 0))
            {
                lsf = lenGrid / range.Metres;
            }

            return lsf;


        }

        public virtual Length Range(Projected2D point1Grid, Projected2D point2Grid)
        {
            // Invalid points give default(Length) rather than a distance.
            if (point1Grid.IsInvalid || point2Grid.IsInvalid)
                return default(Length);

            Length deltaNorth = point2Grid.Northing.Subtract(point1Grid.Northing);
            Length deltaEast = point2Grid.Easting.Subtract(point1Grid.Easting);

            return Length.HorizontalDistance(deltaNorth, deltaEast);
        }

        public virtual Angle Bearing(Projected2D point1Grid, Projected2D point2Grid)
        {
            if (point1Grid.IsInvalid || point2Grid.IsInvalid)
                return Angle.Empty;

            Length deltaNorth = point2Grid.Northing.Subtract(point1Grid.Northing);
            Length deltaEast = point2Grid.Easting.Subtract(point1Grid.Easting);

            // Angle.Bearing takes the east difference first, then the north difference.
            return Angle.Bearing(deltaEast, deltaNorth);
        }

        public virtual RangeBearing Inverse(Projected2D point1Grid, Projected2D point2Grid)
        {
            if (point1Grid.IsInvalid || point2Grid.IsInvalid)
                return new RangeBearing();


            RangeBearing rangeBearing = new RangeBearing();


            Length deltaNorth = point2Grid.Northing.Subtract(point1Grid.Northing);
            Length deltaEast = point2Grid.Easting.Subtract(point1Grid.Easting);

            // Axis-aligned lines skip the general formula; for example deltaEast 0 and deltaNorth
            // -25 m gives 25 m at 180. Coincident points land here and give range 0 with bearing
            // 0.
            if (deltaEast == Length.FromMetres(0))
            {
                return new RangeBearing(deltaNorth.Absolute(), deltaNorth.IsGreaterThanOrEqualTo(Length.FromMetres(0)) ? new Angle(0) : new Angle(180));
            }

            // With no northing change the bearing is 90 for eastward or zero movement and 270 for
            // westward.
            if (deltaNorth == Length.FromMetres(0))
            {
                return new RangeBearing(deltaEast.Absolute(), deltaEast.IsGreaterThanOrEqualTo(Length.FromMetres(0)) ? new Angle(90) : new Angle(270));
            }




            rangeBearing.Range = Length.HorizontalDistance(deltaNorth, deltaEast);
            rangeBearing.Bearing = Angle.Bearing(deltaEast, deltaNorth);

            return rangeBearing;
        }

        public virtual void Inverse(Projected2D point1Grid, Projected2D point2Grid, out Length range, out Angle bearing)
        {

            RangeBearing returnValues = Inverse(point1Grid, point2Grid);

            range = returnValues.Range;
            bearing = returnValues.Bearing;
        }

        /// <summary>
        /// Wraps the range and bearing in a RangeBearing and hands it to the overload below.
        /// </summary>
        public virtual Projected2D Direct(Projected2D point1Grid, Length range, Angle bearing)
        {
            RangeBearing rangeBearing = new RangeBearing(range, bearing);

            return this.Direct(point1Grid, rangeBearing);
        }

        /// <summary>
        /// Bearing is measured clockwise from grid north, so sine gives the east part and cosine
        /// the north part; 100 m at 30 degrees moves 50 m east and about 86.6 m north.
        /// </summary>
        public virtual Projected2D Direct(Projected2D point1Grid, RangeBearing rangeBearing)
        {
            Length deltaEast, deltaNorth;

            // An invalid or zero range, or an invalid bearing, returns a new point constructed
            // from the start point.
            if (rangeBearing.Range.IsInvalid || rangeBearing.Bearing.IsInvalid)
                return new Projected2D(point1Grid);
            if (rangeBearing.Range == Length.FromMetres(0))
                return new Projected2D(point1Grid);

            deltaEast = rangeBearing.Range.Multiply(Math.Sin(rangeBearing.Bearing.Radians));

            deltaNorth = rangeBearing.Range.Multiply(Math.Cos(rangeBearing.Bearing.Radians));

            return new Projected2D(point1Grid.Easting.Add(deltaEast), point1Grid.Northing.Add(deltaNorth));
        }

        /// <summary>
        /// GeoToGrid yields metres, so both values are divided by GridUnitConversion to express
        /// them in the grid unit.
        /// </summary>
        public void GeoToGridInUnits(double lat, double lon, out double northingInUnits, out double eastingInUnits)
        {
            GeoToGrid(lat, lon, out northingInUnits, out eastingInUnits);
            northingInUnits /= this.GridUnitConversion;
            eastingInUnits /= this.GridUnitConversion;

        }

        public System.Windows.Point GeoToGridInUnits(double lat, double lon)
        {
            GeoToGrid(lat, lon, out double northingInUnits, out double eastingInUnits);
            northingInUnits /= this.GridUnitConversion;
            eastingInUnits /= this.GridUnitConversion;

            // X holds the easting and Y the northing.
            return new System.Windows.Point(eastingInUnits, northingInUnits);

        }

        public System.Windows.Point GeoToGridInUnits(Geographic2D geographic2D)
        {

            var result = this.Forward(geographic2D) as Projected2D;

            return new System.Windows.Point(result.Easting.Value, result.Northing.Value);

        }

        public void GridInUnitsToGeo(double northingInUnits, double eastingInUnits, out double lat, out double lon)
        {
            
            // No scaling is needed because GridToGeo already reads its inputs in the UoM unit.
            GridToGeo(northingInUnits, eastingInUnits, out lat, out lon);

        }


        /// <summary>
        /// Outputs are in metres whatever UoM is; use GeoToGridInUnits for grid units.
        /// </summary>
        public void GeoToGrid(double lat, double lon, out double northing, out double easting)
        {
            Geographic2D pos = new Geographic2D(new Latitude(lat), new Longitude(lon));

            Projected2D projected2D = this.Forward(pos) as Projected2D;

            easting = projected2D.Easting.Metres;
            northing = projected2D.Northing.Metres;
        }

        public void GridToGeo(double northing,
                              double easting,
                              out double lat,
                              out double lon)
        {
            // Builds the lengths in the UoM unit, not metres, so this is the inverse of
            // GeoToGridInUnits rather than of the metre-based GeoToGrid above.
            Projected2D projected2D = new Projected2D(new Length(easting, this.UoM), new Length(northing, this.UoM));

            Geographic2D geoRadians = this.Reverse(projected2D) as Geographic2D;

            lat = geoRadians.Lat.DecimalDegrees;

            lon = geoRadians.Lon.DecimalDegrees;
        }


        public Projected2D GeoToGrid(Geographic2D geographic2D)
        {
            return this.Forward(geographic2D) as Projected2D;
        }

        public Geographic2D GridToGeo(Projected2D projected2D)
        {
            return this.Reverse(projected2D) as Geographic2D;
        }

        /// <summary>
        /// Reverse-projects the grid position and then applies the geographic overload.
        /// </summary>
        public Angle TrueToGridHeading(Angle trueHeading, Projected2D projectedPosition)
        {
            return this.TrueToGridHeading(trueHeading, this.Reverse(projectedPosition) as Geographic2D);
        }

        public Angle GridToTrueHeading(Angle gridHeading, Projected2D projectedPosition)
        {
            return this.GridToTrueHeading(gridHeading, this.Reverse(projectedPosition) as Geographic2D);
        }

        /// <summary>
        /// Adds the convergence: with grid north at a true bearing of 1.5 degrees, a grid heading
        /// of 90 becomes true 91.5.
        /// </summary>
        public Angle GridToTrueHeading(Angle gridHeading, Geographic2D geoPosition)
        {
            if (gridHeading.IsInvalid || geoPosition == null || geoPosition.IsInvalid)
                return Angle.Invalid;

            return gridHeading + Angle.FromDegrees(this.MeridianConvergence(geoPosition));

        }

        /// <summary>
        /// Inverse of GridToTrueHeading; a null or invalid position or heading returns
        /// Angle.Invalid.
        /// </summary>
        public Angle TrueToGridHeading(Angle trueHeading, Geographic2D geoPosition)
        {
            if (trueHeading.IsInvalid || geoPosition == null || geoPosition.IsInvalid)
                return Angle.Invalid;

            return trueHeading - Angle.FromDegrees(this.MeridianConvergence(geoPosition));
        }
    }

}
