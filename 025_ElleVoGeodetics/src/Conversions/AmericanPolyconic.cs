/*
 * Converts between geographic coordinates and easting/northing with the American Polyconic
 * projection, EPSG method code 9818. The constructor reads the centre latitude, centre longitude,
 * false easting and false northing by position from ParameterList. On the first Forward or Reverse
 * call, ComputeZoneConstants caches e, a, the centre in radians and M0, the meridian arc from the
 * equator to the centre latitude. Both directions depend on M0. Forward uses closed formulas with
 * a separate equator case. Reverse finds latitude by Newton iteration and then derives longitude.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{
    public class AmericanPolyconic : MapProjection
    {
        /// <summary>
        /// Parameters as read from the EPSG list; the easting and northing also set the units of
        /// Forward's output.
        /// </summary>
        Latitude centerLat;
        Longitude centerLon;
        Length centerEasting;
        Length centerNorthing;
        
        /// <summary>
        /// Set once by ComputeZoneConstants; M0, lat0 and lon0 are valid only after it runs.
        /// </summary>
        Boolean zoneConstantsComputed = false;
        double e;
        double a;

        private double M0;
        private double lat0;
        private double lon0;


        public AmericanPolyconic(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9818;
            this.centerLat = Latitude.FromEpsgUom(base.ParameterList[0].parameter_value.Value, base.ParameterList[0].uom_code.Value);
            this.centerLon = Longitude.FromEpsgUom(base.ParameterList[1].parameter_value.Value, base.ParameterList[1].uom_code.Value);
            this.centerEasting = Length.FromEpsgUom(base.ParameterList[2].parameter_value.Value, base.ParameterList[2].uom_code.Value);
            this.centerNorthing = Length.FromEpsgUom(base.ParameterList[3].parameter_value.Value, base.ParameterList[3].uom_code.Value);
        }

        public override List<string> ParameterStringList
        {
            get
            {
                List<string> result = new List<string>
                                          {
                                              String.Format("{0} {1}", ParameterList[0].parameter_name, centerLat.ToString()),
                                              String.Format("{0} {1}", ParameterList[1].parameter_name, centerLon.ToString()),
                                              String.Format("{0} {1}", ParameterList[2].parameter_name, centerEasting.ToString()),
                                              String.Format("{0} {1}", ParameterList[3].parameter_name, centerNorthing.ToString())
                                          };
                return result;
            }
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D geographic2D = value as Geographic2D;

            if (!zoneConstantsComputed)
                ComputeZoneConstants();
            
            double phi, lam;
            Length easting = Length.FromMetres(0);
            Length northing = Length.FromMetres(0);
            
            phi = geographic2D.Lat.Radians;
            lam = geographic2D.Lon.Radians;

            // Exact zero is tested because the general formula divides by tan(phi); on the equator
            // meridians are spaced a·Δλ apart. With a centre latitude of 0, M0 is 0, so the
            // equator point at the centre longitude maps to (FE, FN).
            if (phi == 0)
            {
                // Special case if lat = 0
                // Compute Easting and Northing coordinates
                easting = Length.FromMetres(centerEasting.Metres + a * (lam - centerLon.Radians));
                northing = Length.FromMetres(centerNorthing.Metres - M0);
            }
            else
            {
                // Solve for Easting and Northing
                // Angle between meridians depends upon the latitude
                double e1 = (lam - centerLon.Radians) * Math.Sin(phi);

                // nu is the prime-vertical radius; M is the meridian arc to phi by the same
                // e-series as M0, so M − M0 is zero at the centre latitude.
                double nu = a / Math.Sqrt(1 - (e * e) * (Math.Pow(Math.Sin(phi), 2)));
                double M = (a * ((1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * phi +
                   ((-3 * e * e / 8) - (3 * Math.Pow(e, 4) / 32) - (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * phi) +
                   (15 * Math.Pow(e, 4) / 256 + 45 * Math.Pow(e, 6) / 1024) * Math.Sin(4 * phi) - (35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * phi)));
                // Each parallel is an arc of radius nu·cot(phi); at the centre longitude e1 = 0,
                // so easting = FE and northing = FN + M − M0.
                easting = Length.FromMetres(nu * (1 / Math.Tan(phi)) * Math.Sin(e1) + centerEasting.Metres);
                northing = Length.FromMetres(centerNorthing.Metres + M - M0 + nu * (1 / Math.Tan(phi)) * (1 - Math.Cos(e1)));
            }

            return new Projected2D 
                {
                    Northing = northing.ToUnitType(this.centerNorthing.Units),
                    Easting = easting.ToUnitType(this.centerEasting.Units)
            
                };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D projected2D = value as Projected2D;

            if (!zoneConstantsComputed)
                ComputeZoneConstants();

            double lat, lon;
            // Offsets from the false origin in metres; the branch below is taken only when the
            // northing offset equals M0 exactly.
            double deltax = (projected2D.Easting - centerEasting).Metres;
            double deltay = (projected2D.Northing - centerNorthing).Metres;
            if (M0 == deltay)
            {
                lat = 0;
                lon = lon0 + deltax / a;
            }
            else
            {
                // an is the starting latitude guess in radians, and r combines it with the scaled
                // easting offset; both stay fixed through the loop.
                double an = (M0 + deltay) / a;
                double r = an * an + (deltax / a) * (deltax / a);
                double ai = an;
                double ad = 0.0;
                double aif = 0.0;
                double ac = 0.0;

                // Each pass evaluates ac = sqrt(1 − e² sin²ai)·tan(ai), the arc mn = M/a and its
                // derivative ma at the guess ai, then takes a Newton step. There is no iteration
                // cap; the loop ends only when a step moves the latitude by at most 1e-14 radians.
                do
                {
                    ac = Math.Sqrt(1 - (e * e) * Math.Pow(Math.Sin(ai), 2)) * Math.Tan(ai);
                    double M;
                    M = this.a * ((1 - (Math.Pow(this.e, 2) / 4) - (3 * Math.Pow(this.e, 4) / 64) - (5 * Math.Pow(this.e, 6) / 256)) * ai -
                        ((3 * (this.e * this.e) / 8) + (3 * Math.Pow(this.e, 4) / 32) + (45 * Math.Pow(this.e, 6) / 1024)) *
                        Math.Sin(2 * ai) + (15 * Math.Pow(this.e, 4) / 256 + 45 * Math.Pow(this.e, 6) / 1024) * Math.Sin(4 * ai) -
                        ((35 * Math.Pow(this.e, 6) / 3072) * Math.Sin(6 * ai)));
                    double mn = M / this.a;
                    // ma is d(M/a)/dφ: each sin(k·ai) term of the arc series becomes k·cos(k·ai).
                    double ma = (1 - (Math.Pow(this.e, 2) / 4) - (3 * Math.Pow(this.e, 4) / 64) - (5 * Math.Pow(this.e, 6) / 256)) -
                        2 * ((3 * (this.e * this.e) / 8) + (3 * Math.Pow(this.e, 4) / 32) + (45 * Math.Pow(this.e, 6) / 1024)) * Math.Cos(2 * ai) +
                        4 * (15 * Math.Pow(this.e, 4) / 256 + 45 * Math.Pow(this.e, 6) / 1024) * Math.Cos(4 * ai) -
                        6 * (35 * Math.Pow(this.e, 6) / 3072) * Math.Cos(6 * ai);
                    ad = ai - ((an * (ac * mn + 1) - mn - 0.5 * ac * (mn * mn + r)) /
                          ((this.e * this.e * Math.Sin(2 * ai) * (mn * mn + r - 2.0 * an * mn)) / (4.0 * ac) +
                              (an - mn) * (ac * ma - 2.0 / Math.Sin(2.0 * ai)) - ma));
                    aif = ad - ai;
                    ai = ad;
                } while (Math.Abs(aif) > 1E-14);

                lat = ad;
                // Longitude uses ac from the last pass together with the converged latitude.
                lon = lon0 + Math.Asin(deltax * ac / a) / Math.Sin(lat);
            }
            return new Geographic2D 
            {
                Lat = Latitude.FromRadians(lat),
                Lon = Longitude.FromRadians(lon)
            };
            
        }

        /// <summary>
        /// Runs before the first conversion. M0 is a times the arc series at lat0, so for lat0 = 0
        /// every sine term vanishes and M0 is 0.
        /// </summary>
        public void ComputeZoneConstants()
        {
            this.e = Math.Sqrt(this.Ellipsoid.ESquared);
            this.a = Ellipsoid.SemiMajorAxis.Metres;
            this.lat0 = this.centerLat.Radians;
            this.lon0 = this.centerLon.Radians;
            double am0 = (1 - (Math.Pow(this.e, 2) / 4) - (3 * Math.Pow(this.e, 4) / 64) - (5 * Math.Pow(this.e, 6) / 256)) * lat0 -
                ((3 * (this.e * this.e) / 8) + (3 * Math.Pow(this.e, 4) / 32) + (45 * Math.Pow(this.e, 6) / 1024)) *
                Math.Sin(2 * lat0) + (15 * Math.Pow(e, 4) / 256 + 45 * Math.Pow(e, 6) / 1024) * Math.Sin(4 * lat0) -
                ((35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * lat0));
            M0 = a * am0;
            zoneConstantsComputed = true;
        }
    }
}
