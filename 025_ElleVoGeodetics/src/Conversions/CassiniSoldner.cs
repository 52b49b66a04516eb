/*
 * Converts between geographic latitude/longitude and Cassini-Soldner easting/northing on the
 * ellipsoid, using series in eccentricity for the meridian arc and for the footpoint latitude. The
 * registry constructor reads origin latitude, origin longitude, false easting and false northing
 * from ParameterList indexes 0-3, and ParameterStringList reports them back in the same order.
 * Forward and Reverse recompute every ellipsoid constant on each call, so nothing is cached
 * between calls. The method code selects the path: 9806 here, or 9833 when a subclass sets it,
 * which adds a hyperbolic correction in both directions.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Conversions
{
    public class CassiniSoldner : MapProjection
    {
        public Latitude originLat;
        public Longitude originLon;
        public Length falseNorthing;
        public Length falseEasting;

        /// <summary>
        /// Leaves the origin and false offsets unset, so they must be assigned before Forward or
        /// Reverse reads them.
        /// </summary>
        public CassiniSoldner()
        {
            this.coord_op_method_name = "Cassini Soldner";
            this.UoM = LengthUnits.GetUnit(LengthUnit.Metre);
            coord_op_method_code = 9806;
        }

        /// <summary>
        /// The four parameters are read by fixed index, so their order must match the registry
        /// list: origin latitude, origin longitude, false easting, false northing.
        /// </summary>
        public CassiniSoldner(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9806;
            this.originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            this.originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            this.falseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            this.falseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
        }

        public override List<string> ParameterStringList
        {
            get
            {
                return new List<string>
                {
                    string.Format("{0} {1}", ParameterList[0].parameter_name, originLat.ToString()),
                    string.Format("{0} {1}", ParameterList[1].parameter_name, originLon.ToString()),
                    string.Format("{0} {1}", ParameterList[2].parameter_name, falseEasting.ToString()),
                    string.Format("{0} {1}", ParameterList[3].parameter_name, falseNorthing.ToString())
                };
            }
        }

        public override Coordinate Forward(Coordinate value)
        {
            // Input that is not a Geographic2D becomes null here and fails at the first member
            // access.
            Geographic2D coord = (value as Geographic2D);
            double e = Math.Sqrt(Ellipsoid.ESquared);
            double a = Ellipsoid.SemiMajorAxis.Metres;
            double lat, lat0;
            lat = coord.Lat.Radians;
            lat0 = originLat.Radians;
            double sinLat = Math.Sin(lat);
            double cosLat = Math.Cos(lat);
            // m0 and m are meridian arcs from the equator to the origin latitude and to the point,
            // truncated at e to the sixth. With e = 0 each reduces to a times the latitude in
            // radians.
            double m0 = a * ((1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * lat0 - ((3 * e * e / 8) + (3 * Math.Pow(e, 4) / 32) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * lat0) + ((15 * Math.Pow(e, 4) / 256) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(4 * lat0) - (35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * lat0));
            double m = a * ((1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * lat - ((3 * e * e / 8) + (3 * Math.Pow(e, 4) / 32) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * lat) + ((15 * Math.Pow(e, 4) / 256) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(4 * lat) - (35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * lat));
            // v is the prime-vertical radius at the point; t1 is e²cos²(lat)/(1-e²) and t2 is
            // tan²(lat), and both feed the fourth- and fifth-order terms below.
            double v = a / Math.Sqrt(1 - e * e * sinLat * sinLat);
            double t1 = (e * e * cosLat * cosLat) / (1 - e * e);
            double t2 = Math.Tan(lat) * Math.Tan(lat);
            // Lat holds the longitude offset times cos(lat), in radians, not a latitude. Example:
            // on the origin meridian it is 0, so the easting equals the false easting and y
            // reduces to m - m0.
            double Lat = (coord.Lon.Radians - originLon.Radians) * cosLat;
            double y = m - m0 + v * Math.Tan(lat) * (Lat * Lat / 2 + (5 - t2 + 6 * t1) * Math.Pow(Lat, 4) / 24);

            // if hyperbolic
            double r;
            double distSphereMet = 0;
            // Only code 9833 subtracts y³/(6rv), where r is the meridian radius of curvature at
            // the point; for 9806 distSphereMet stays 0.
            if (coord_op_method_code == 9833)
            {
                r = (a * (1 - (e * e))) / (Math.Pow((1 - e * e * Math.Pow(Math.Sin(lat), 2)), 1.5));
                distSphereMet = y * y * y / (6 * r * v);
            }
            // Despite their names, these hold the final easting and northing in metres, before
            // conversion to the units of the false offsets.
            Length falseEastingMet = Length.FromMetres(falseEasting.ToMeters().Value + v * (Lat - (t2 * Lat * Lat * Lat / 6) - ((8 - t2 + 8 * t1) * t2 * Math.Pow(Lat, 5) / 120)));
            Length falseNorthingMet = Length.FromMetres(falseNorthing.ToMeters().Value + y - distSphereMet);
            Projected2D projected = new Projected2D();
            projected.Northing = falseNorthingMet.ToUnitType(falseNorthing.Units);
            projected.Easting = falseEastingMet.ToUnitType(falseEasting.Units);
            return projected;
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D coord = (value as Projected2D);
            double e = Math.Sqrt(this.Ellipsoid.ESquared);
            double M0, lat0, x, y, M0_x;
            double a = this.Ellipsoid.SemiMajorAxis.Metres;
            lat0 = originLat.Radians;
            M0 = a * ((1 - (e * e / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * lat0 - ((3 * e * e / 8) + (3 * Math.Pow(e, 4) / 32) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * lat0) + ((15 * Math.Pow(e, 4) / 256) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(4 * lat0) - (35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * lat0));
            // Here x is the northing offset and y the easting offset, the reverse of the naming in
            // Forward.
            x = (coord.Northing - falseNorthing).ToMeters().Value;
            y = (coord.Easting - falseEasting).ToMeters().Value;

            //Hyperbolic
            M0_x = 0;
            if (coord_op_method_code == 9833)
            {
                // The hyperbolic branch estimates a latitude from x and takes both radii there. It
                // then computes a first correction b from x and a refined correction c from x + b,
                // and adds c to the arc.
                double M0_x0 = lat0 + x / 315320.0;
                double r = a * (1 - (e * e)) / (Math.Pow((1 - e * e * Math.Pow(Math.Sin(M0_x0), 2)), 1.5));
                double v0 = a / Math.Sqrt(1 - e * e * Math.Pow(Math.Sin(M0_x0), 2));
                double b = (Math.Pow(x, 3) / (6 * r * v0));
                double c = (Math.Pow((x + b), 3) / (6 * r * v0));

                M0_x = M0 + x + c;
            }
            else
            {
                M0_x = M0 + x;
            }
            // B0 is the footpoint arc divided by the arc series' leading coefficient, and n is the
            // e1 ratio. The series in sines of B0 then gives the footpoint latitude lat.
            double B0 = M0_x / (a * (1 - (e * e / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)));
            double n = (1 - Math.Sqrt(1 - e * e)) / (1 + Math.Sqrt(1 - e * e));
            double lat = B0 + ((3 * n / 2) - (27 * Math.Pow(n, 3) / 32)) * Math.Sin(2 * B0) + ((21 * (n * n) / 16) - (55 * Math.Pow(n, 4) / 32)) * Math.Sin(4 * B0) + ((151 * Math.Pow(n, 3) / 96)) * Math.Sin(6 * B0) + (1097 * Math.Pow(n, 4) / 512) * Math.Sin(8 * B0);
            double Acubed = Math.Pow(Math.Tan(lat), 2);
            double v = a / Math.Sqrt(1 - e * e * Math.Sin(lat) * Math.Sin(lat));
            // Eta is the easting offset divided by the prime-vertical radius at the footpoint, and
            // Acubed holds tan²(lat) there.
            double Eta = y / v;
            double r2 = a * (1 - e * e) / (Math.Pow((1 - e * e * Math.Sin(lat) * Math.Sin(lat)), 1.5));
            // Latitude and longitude are corrected from the footpoint by series in Eta. At Eta = 0
            // the latitude is the footpoint latitude and the longitude is the origin longitude.
            return new Geographic2D
            {
                Lat = Latitude.FromRadians(lat - (v * Math.Tan(lat) * ((Eta * Eta / 2) - (1 + 3 * Acubed) * Eta * Eta * Eta * Eta / 24)) / r2),
                Lon = Longitude.FromRadians(originLon.Radians + ((Eta - Acubed * Eta * Eta * Eta / 3 + (1 + 3 * Acubed) * Acubed * Math.Pow(Eta, 5) / 15) / Math.Cos(lat)))
            };
        }
    }
}
