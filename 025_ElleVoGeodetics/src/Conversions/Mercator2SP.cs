/*
 * Converts between geographic latitude/longitude and Mercator (variant B) easting/northing on the
 * projection's ellipsoid. The scale at the natural origin is derived from the latitude held in
 * originLat. The origin and false-origin values are read from ParameterList by position, or fixed
 * in the default constructor. Forward and Reverse recompute the ellipsoid constants on each call,
 * so they share no cached state and need no setup call.
 */
using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Conversions
{
    using ElleVo.Common.Units;
    using ElleVo.EPSGModel;
    using System;
    using System.Collections.Generic;

    public class Mercator2SP : MapProjection
    {

        /// <summary>
        /// Only the absolute value enters the scale, so a parallel of 30°S gives the same result as
        /// 30°N.
        /// </summary>
        Latitude originLat;
        Longitude originLon;
        Length falseNorthing;
        Length falseEasting;

        public Mercator2SP()
        {
            // With the longitude origin at -180, longitude 0 maps to an easting of a·π before the
            // false easting is added.
            originLat = new Latitude(0);
            originLon = new Longitude(-180.0);
            falseEasting = new Length(0.0);
            falseNorthing = new Length(0.0);
            UoM = LengthUnits.GetUnit(LengthUnit.Metre);
            this.coord_op_method_code = 9805;
            this.coord_op_method_name = "Mercator (variant B)";
        }

        /// <summary>
        /// create a Mercator 2SP projection from the EPSG DB rows
        /// </summary>
        /// <param name="epsgCoordOpMethod"></param>
        /// <param name="coordOperation"></param>
        public Mercator2SP(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            // Parameters are taken by index, so the rows must come in the order latitude,
            // longitude, false easting, false northing.
            originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            falseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            falseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            // The output unit follows the false easting's unit.
            UoM = LengthUnits.GetUnit(falseEasting.Units);
        }

        public override List<string> ParameterStringList
        {
            get
            {
                return new List<string>()
                {
                    String.Format("{0} {1}", ParameterList[0].parameter_name, originLat.ToString()),
                    String.Format("{0} {1}", ParameterList[1].parameter_name, originLon.ToString()),
                    String.Format("{0} {1}", ParameterList[2].parameter_name, falseEasting.ToString()),
                    String.Format("{0} {1}", ParameterList[3].parameter_name, falseNorthing.ToString()),
            };
            }
        }

        /// <summary>
        /// Transform 2d geographic coordinartes into Easting/Northing using a Mercator 2SP projection
        /// </summary>
        /// <param name="value">a Geographic2D coordinate</param>
        /// <returns>a Projected2D coordinate on success, else a Unknown2D coordinate with Zero values</returns>
        public override Coordinate Forward(Coordinate value) // Lat Long to Northing Easting
        {
            var gc = value as Geographic2D;
            var semiMajorAxis = this.Ellipsoid.SemiMajorAxis.Metres;
            var eccentricity = Math.Sqrt(this.Ellipsoid.ESquared);
            var sinl = Math.Sin(gc.Lat.Radians);
            var cosl = Math.Cos(gc.Lat.Radians);
            var sinl0 = Math.Sin(Math.Abs(originLat.Radians));
            // samma is the origin scale factor, cosφ1/√(1−e²sin²φ1); for originLat 0 it is 1.
            var samma = Math.Cos(Math.Abs(originLat.Radians)) / Math.Sqrt(1.0 - eccentricity * eccentricity * sinl0 * sinl0);
            
            var E_ = Length.FromMetres(semiMajorAxis * samma * (gc.Lon - originLon).Radians);

            // Half the log of (1+sinφ)/(1−sinφ) times the eccentricity ratio to the power e equals
            // ln(tan(π/4+φ/2)·ratio^(e/2)). At the equator the argument is 1, so N_ is 0 and the
            // northing equals the false northing.
            var N_ =
                Length.FromMetres(semiMajorAxis * samma / 2.0 * Math.Log(
                    ((1.0 + sinl) / (1.0 - sinl) * Math.Pow((1.0 - eccentricity * sinl) / (1.0 + eccentricity * sinl),
                        eccentricity))));

            // The offsets are in metres and are converted to each false value's unit before
            // adding.
            return new Projected2D
            {
                Northing = falseNorthing + N_.ToUnitType(falseNorthing.Units),
                Easting = falseEasting + E_.ToUnitType(falseEasting.Units)
            };
        }

        /// <summary>
        /// transform northing/easting to lat/lon using Mercator 2SP, for 2D Cartesian coords
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Coordinate Reverse(Coordinate value)
        {
            var pc = value as Projected2D;
            var semiMajorAxis = this.Ellipsoid.SemiMajorAxis.Metres;
            var eccentricity = Math.Sqrt(Ellipsoid.ESquared);

            var sinl0 = Math.Sin(Math.Abs(originLat.Radians));
            var samma = Math.Cos(Math.Abs(originLat.Radians)) / Math.Sqrt(1.0 - eccentricity * eccentricity * sinl0 * sinl0);

            // Subtracting Northing from falseNorthing gives the negative sign of the exponent.
            var t = Math.Exp((falseNorthing - pc.Northing).Metres / (semiMajorAxis * samma));
            var phi = Math.PI / 2.0 - 2 * Math.Atan(t);

            // dif starts large so the loop runs at least once, and it stops when successive
            // latitudes differ by at most 1e-9 radians.
            var dif = 10.0e10;
            while (dif > 1.0e-9)
            {
                var sinl = Math.Sin(phi);
                var lat = Math.PI / 2.0 - 2.0 * Math.Atan(t * Math.Pow((1.0 - eccentricity * sinl) / (1.0 + eccentricity * sinl), eccentricity / 2.0));
                dif = Math.Abs(lat - phi);
                phi = lat;
            }

            // The easting offset divided by a·samma is the longitude difference in radians from
            // the origin.
            return new Geographic2D()
            {
                Lat = Latitude.FromRadians(phi),
                Lon =
                Longitude.FromRadians((pc.Easting - falseEasting).Metres / (semiMajorAxis * samma)) + originLon
            };
        }
    }
}
