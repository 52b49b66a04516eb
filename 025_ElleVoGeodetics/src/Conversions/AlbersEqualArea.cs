/*
 * Converts between geographic latitude/longitude and projected easting/northing with the Albers
 * equal-area conic projection, EPSG method code 9822. The EPSG-model constructor reads six
 * parameters by position from ParameterList and takes the output length unit from the false
 * easting. On first use, Forward and Reverse call ComputeZoneConstants, which caches the ellipsoid
 * values and the cone constants n, C, alpha0 and rho0. The Ellipsoid must therefore be available
 * before the first conversion, and parameter changes made afterwards do not reach the cached
 * constants. All arithmetic runs in metres.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{
    /// <summary>
    /// Albers Equal Area is an equal-area conic cartographic projection characterized by two base parallels. 
    /// This is an equations-based projection.
    /// </summary>
    public class AlbersEqualArea : MapProjection
    {
        /// <summary>
        /// Projection parameters in the order the EPSG constructor reads them; the false easting
        /// and northing also fix the units of Forward's output.
        /// </summary>
        public Latitude  originLat;
        public Longitude originLon;
        public Latitude firstParallelLat;
        public Latitude secondParallelLat;
        public Length    falseNorthing;
        public Length    falseEasting;
        
        /// <summary>
        /// Set by ComputeZoneConstants; while false, the next Forward or Reverse call computes the
        /// cached values below, and nothing resets it.
        /// </summary>
        Boolean zoneConstantsComputed = false;
        /// <summary>
        /// Cached constants: n is the cone constant, C the integration constant, alpha0 the q value
        /// at the origin latitude and rho0 the origin parallel's radius in metres; a and e are the
        /// semi-major axis in metres and the eccentricity.
        /// </summary>
        double n;
        double C;
        double alpha0;
        double rho0;
        double a;
        double e;

        public AlbersEqualArea()
        {
            base.coord_op_method_name = "Albert Equal Area";
            base.UoM = LengthUnits.GetUnit(LengthUnit.Metre);
            base.coord_op_method_code = 9822;
        }
        public AlbersEqualArea(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            base.coord_op_method_code = 9822;
            // Parameters are read by index, so the EPSG list must be ordered origin latitude,
            // origin longitude, first parallel, second parallel, false easting, false northing.
            this.originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            this.originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            this.firstParallelLat = Latitude.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            this.secondParallelLat = Latitude.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            this.falseEasting = Length.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            this.falseNorthing = Length.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);
        
            // The method's unit follows the false easting, while Forward converts each ordinate to
            // its own false-origin unit.
            base.UoM = LengthUnits.GetUnit(this.falseEasting.Units);
        }

        public override List<string> ParameterStringList
        {
            get
            {
                List<string> result = new List<string>
                                          {
                                              String.Format("{0} {1}", ParameterList[0].parameter_name, originLat.ToString()),
                                              String.Format("{0} {1}", ParameterList[1].parameter_name, originLon.ToString()),
                                              String.Format("{0} {1}", ParameterList[2].parameter_name, firstParallelLat.ToString()),
                                              String.Format("{0} {1}", ParameterList[3].parameter_name, secondParallelLat.ToString()),
                                              String.Format("{0} {1}", ParameterList[4].parameter_name, falseEasting.ToString()),
                                              String.Format("{0} {1}", ParameterList[5].parameter_name, falseNorthing.ToString())
                                          };
                return result;
            }
        }
        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D geographic2D = value as Geographic2D;

            if (!zoneConstantsComputed)
                ComputeZoneConstants();

            // q is the same authalic function used for q1, q2 and alpha0; it needs e > 0, because
            // with e = 0 the logarithm term becomes infinity times zero.
            double sPhi = Math.Sin(geographic2D.Lat.Radians);
            double q = (1.0 -  e * e) * ((sPhi / (1 - e * e * sPhi * sPhi)) - (1 / (2 * e)) * Math.Log((1 - e * sPhi)/(1 + e * sPhi)));
            // rho = a·sqrt(C − n·q)/n is the radius of the point's parallel, and theta scales the
            // longitude difference by n.
            double rho = a * Math.Sqrt(C - n * q)/n;
            double theta = n * (geographic2D.Lon.Radians - originLon.Radians);

            // At the origin latitude and longitude q equals alpha0, so rho = rho0 and theta = 0,
            // giving northing = FN and easting = FE.
            Length northing = Length.FromMetres(falseNorthing.ToMeters().Value + (rho0 - rho * Math.Cos(theta)));
            Length easting = Length.FromMetres(falseEasting.ToMeters().Value + (rho * Math.Sin(theta)));

            return new Projected2D
            {
                Northing = northing.ToUnitType(this.falseNorthing.Units),
                Easting = easting.ToUnitType(this.falseEasting.Units)
            };

        }

        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D projected2D = value as Projected2D;

            if (!zoneConstantsComputed)
                ComputeZoneConstants();

            Length a1;
            double theta;
            double rho;
            double lat;

            // Offsets from the false origin are taken in their own unit and then converted to
            // metres; a1 is reused, so each difference is recomputed before use.
            a1 = projected2D.Easting - falseEasting;
            a1 = a1.ToMeters();
            var p1 = a1.Value;
            a1 = projected2D.Northing - falseNorthing;
            a1 = a1.ToMeters();
            // theta is the angle at the cone apex and rho the distance from it; at the false
            // origin both offsets are 0, so theta = 0 and rho = rho0.
            theta = Math.Atan(p1 / (rho0 - a1.Value));
            a1 = projected2D.Easting - falseEasting;
            a1 = a1.ToMeters();
            var p2 = Math.Pow(a1.Value, 2);
            a1 = projected2D.Northing - falseNorthing;
            a1 = a1.ToMeters();
            rho = Math.Sqrt(p2 + Math.Pow(rho0 - a1.Value, 2));
            // Recovers the authalic latitude as asin(q / qP), where q = (C − rho²n²/a²)/n and the
            // divisor is q at the pole; at the false origin q reduces to alpha0.
            lat = Math.Asin((C - rho * rho * n * n / (a * a))/n / (1 - ((1-e * e)/(2*e)*Math.Log((1-e)/(1+e)))));
            // Series in e², e⁴ and e⁶ turning the authalic latitude into geodetic latitude,
            // truncated after the sin(6·lat) term.
            lat =  lat + ((Math.Pow(e,2)/3) + (31 * Math.Pow(e,4)/180) + (517 * Math.Pow(e,6)/5040)) * Math.Sin(2 * lat) +
                   ((23 * Math.Pow(e,4)/360) + (251 * Math.Pow(e, 6) / 3780)) * Math.Sin(4 * lat) +
                   ((761 * Math.Pow(e,6)/45360)) * Math.Sin(6 * lat); 

            return new Geographic2D
                {
                    Lat = Latitude.FromRadians(lat),
                    Lon = Longitude.FromRadians(originLon.Radians + theta/n),
                };


        }

        /// <summary>
        /// Derives the cone constants from the two standard parallels. The parallels must differ:
        /// if they are equal, q2 − q1 is zero and n is not finite.
        /// </summary>
        public void ComputeZoneConstants()
        {
            this.e = Math.Sqrt(this.Ellipsoid.ESquared);
            this.a = this.Ellipsoid.SemiMajorAxis.Metres;
            // For two standard parallels

            double sPhi1 = Math.Sin(this.firstParallelLat.Radians);
            double cPhi1 = Math.Cos(this.firstParallelLat.Radians);
            double sPhi2 = Math.Sin(this.secondParallelLat.Radians);
            double cPhi2 = Math.Cos(this.secondParallelLat.Radians);

            double sPhi0 = Math.Sin(this.originLat.Radians);

            // m is cos φ / sqrt(1 − e² sin²φ) at each standard parallel.
            double m1 = cPhi1 / Math.Sqrt(1.0 - (e * e) * (Math.Pow(sPhi1, 2)));
            double m2 = cPhi2 / Math.Sqrt(1.0 - (e * e) * (Math.Pow(sPhi2, 2)));

            double q1 = (1.0 - e * e) * ((sPhi1 / (1 - e * e * sPhi1 * sPhi1)) - (1 / (2 * e)) * Math.Log((1 - e * sPhi1) / (1 + e * sPhi1)));
            double q2 = (1.0 - e * e) * ((sPhi2 / (1 - e * e * sPhi2 * sPhi2)) - (1 / (2 * e)) * Math.Log((1 - e * sPhi2) / (1 + e * sPhi2)));
            alpha0 = (1.0 - e * e) * ((sPhi0 / (1 - e * e * sPhi0 * sPhi0)) - (1 / (2 * e)) * Math.Log((1 - e * sPhi0) / (1 + e * sPhi0)));
            // n makes the scale true on both standard parallels; C = m1² + n·q1, and rho0 follows
            // from alpha0 the same way rho does in Forward.
            n = (m1 * m1 - m2 * m2) / (q2 - q1);
            C = m1 * m1 + n * q1;
            rho0 = a * Math.Sqrt(C - n * alpha0)/n;
            zoneConstantsComputed = true;
        }
    }
}
