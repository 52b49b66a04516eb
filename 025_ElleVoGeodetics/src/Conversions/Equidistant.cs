/*
 * Maps latitude to the meridian arc from the equator, and longitude to a distance scaled by the
 * parallel radius at the centre latitude; Reverse undoes both. Easting is linear in the longitude
 * offset, so Reverse inverts it exactly, while northing is inverted by a footpoint-latitude series
 * in n. The constructor reads centre latitude, centre longitude, easting and northing from
 * ParameterList indexes 0-3, in that order. Forward and Reverse both overwrite the e and a fields
 * from the ellipsoid before using them.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Conversions
{
    public class Equidistant : MapProjection
    {
        Latitude centerLat;
        Longitude centerLon;
        Length centerEasting;
        Length centerNorthing;
        /// <summary>
        /// Shared by Forward and Reverse. Each call reassigns both fields before reading them, so
        /// no value carries over from an earlier call.
        /// </summary>
        double e;
        double a;

        public Equidistant(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 1028;
            centerLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            centerLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            centerEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            centerNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
        }

        public override List<string> ParameterStringList
        {
            get
            {
                return new List<string>
                {
                    string.Format("{0} {1}", ParameterList[0].parameter_name, centerLat.ToString()),
                    string.Format("{0} {1}", ParameterList[1].parameter_name, centerLon.ToString()),
                    string.Format("{0} {1}", ParameterList[2].parameter_name, centerEasting.ToString()),
                    string.Format("{0} {1}", ParameterList[3].parameter_name, centerNorthing.ToString())
                };
            }
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D coord = (value as Geographic2D);
            Projected2D projection = new Projected2D();
            double lat, lon, lat0;
            lat = coord.Lat.Radians;
            lon = coord.Lon.Radians;
            lat0 = centerLat.Radians;
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            // M is the meridian arc from the equator to lat, with terms up to e to the fourteenth.
            // No arc at centerLat is subtracted, so the centre latitude changes only the easting
            // scale.
            double M = a * ((1 - Math.Pow(e, 2) / 4 - 3 * Math.Pow(e, 4) / 64 - 5 * Math.Pow(e, 6) / 256 - 175 * Math.Pow(e, 8) / 16384 - 441 * Math.Pow(e, 10) / 65536 - 4851 * Math.Pow(e, 12) / (1024 * 1024) - 14157 * Math.Pow(e, 14) / (4096 * 1024)) * lat + (-3 * e * e / 8 - 3 * Math.Pow(e, 4) / 32 - 45 * Math.Pow(e, 6) / 1024 - 105 * Math.Pow(e, 8) / 4096
                - 2205 * Math.Pow(e, 10) / (128 * 1024) - 6237 * Math.Pow(e, 12) / (512 * 1024) - 297297 * Math.Pow(e, 14) / (32 * 1024 * 1024)) * Math.Sin(2 * lat) + (15 * Math.Pow(e, 4) / 256 + 45 * Math.Pow(e, 6) / 1024 + 525 * Math.Pow(e, 8) / (16 * 1024) + 1575 * Math.Pow(e, 10) / (64 * 1024) + 155925 * Math.Pow(e, 12) / (8 * 1024 * 1024) + 495495 * Math.Pow(e, 14) / (32 * 1024 * 1024)) * Math.Sin(4 * lat)
                + (-35 * Math.Pow(e, 6) / 3072 - 175 * Math.Pow(e, 8) / (12 * 1024) - 3675 * Math.Pow(e, 10) / (256 * 1024) - 13475 * Math.Pow(e, 12) / (1024 * 1024) - 385385 * Math.Pow(e, 14) / (32 * 1024 * 1024)) * Math.Sin(6 * lat) + (315 * Math.Pow(e, 8) / (128 * 1024) + 2205 * Math.Pow(e, 10) / (512 * 1024) + 43659 * Math.Pow(e, 12) / (8 * 1024 * 1024) + 189189 * Math.Pow(e, 14) / (32 * 1024 * 1024)) * Math.Sin(8 * lat)
                + (-693 * Math.Pow(e, 10) / (1280 * 1024) - 6237 * Math.Pow(e, 12) / (5 * 1024 * 1024) - 297297 * Math.Pow(e, 14) / (160 * 1024 * 1024)) * Math.Sin(10 * lat) + (1001 * Math.Pow(e, 12) / (8 * 1024 * 1024) + 11011 * Math.Pow(e, 14) / (32 * 1024 * 1024)) * Math.Sin(12 * lat) + (-6435 * Math.Pow(e, 14) / (224 * 1024 * 1024)) * Math.Sin(14 * lat));
            // Easting is a·cos(lat0)/sqrt(1-e²sin²lat0) times (lon - lon0), plus the centre
            // easting. Example: with e = 0, lat0 = 60° and a = 6378137 m, a 0.01 rad offset gives
            // 6378137 × 0.5 × 0.01 = 31890.685 m.
            Length Eastingmet = Length.FromMetres(((a / Math.Sqrt((1 - e * e * Math.Pow(Math.Sin(lat0), 2)))) * Math.Cos(lat0)) * (lon - centerLon.Radians) + centerEasting.Metres);
            Length Northingmet = Length.FromMetres(M + centerNorthing.Metres);
            // Both results are computed in metres and returned in the units of the centre northing
            // and easting.
            projection.Northing = Northingmet.ToUnitType(centerNorthing.Units);
            projection.Easting = Eastingmet.ToUnitType(centerEasting.Units);
            return projection;
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D projection = (value as Projected2D);
            double lat, lat0, lon, lon0;
            lat0 = centerLat.Radians;
            lon0 = centerLon.Radians;
            double x = (projection.Easting - centerEasting).Metres;
            double y = (projection.Northing - centerNorthing).Metres;
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            // This is the exact inverse of the easting formula in Forward, dividing by the same
            // parallel radius at lat0. At a centre latitude of ±90° cos(lat0) is zero, so this
            // divides by zero.
            lon = lon0 + ((x * Math.Sqrt((1 - e * e * Math.Pow(Math.Sin(lat0), 2)))) / (a * Math.Cos(lat0)));
            double Temp = (y / (a * (1 - e * e / 4 - 3 * Math.Pow(e, 4) / 64 - 5 * Math.Pow(e, 6) / 256) - 175 * Math.Pow(e, 8) / 16384 - 441 * Math.Pow(e, 10) / 65536 - 4851 * Math.Pow(e, 12) / (1024 * 1024) - 14157 * Math.Pow(e, 14) / (4096 * 1024)));
            // n is (1-sqrt(1-e²))/(1+sqrt(1-e²)). The series below, in sines of even multiples of
            // Temp up to n to the seventh, turns Temp into the geodetic latitude.
            double n = (1 - Math.Sqrt(1 - e * e)) / (1 + Math.Sqrt(1 - e * e));
            lat = Temp + (3 * n / 2 - 27 * Math.Pow(n, 3) / 32 + 269 * Math.Pow(n, 5) / 512 - 6607 * Math.Pow(n, 7) / (24 * 1024)) * Math.Sin(2 * Temp) + (21 * n * n / 16 - 55 * Math.Pow(n, 4) / 32 + 6759 * Math.Pow(n, 6) / (4 * 1024)) * Math.Sin(4 * Temp) + (151 * Math.Pow(n, 3) / 96 - 417 * Math.Pow(n, 5) / (128) + 87963 * Math.Pow(n, 7) / (20 * 1024)) * Math.Sin(6 * Temp) + (1097 * Math.Pow(n, 4) / 512 - 15543 * Math.Pow(n, 6) / (2.5 * 1024))
                * Math.Sin(8 * Temp) + (8011 * Math.Pow(n, 5) / (2.5 * 1024) - 69119 * Math.Pow(n, 7) / (6 * 1024)) * Math.Sin(10 * Temp) + 293393 * Math.Pow(n, 6) / 61440 * Math.Sin(12 * Temp) + 6845701 * Math.Pow(n, 7) / 860160 * Math.Sin(14 * Temp);
            return new Geographic2D
            {
                Lat = Latitude.FromRadians(lat),
                Lon = Longitude.FromRadians(lon)
            };

        }
    }
}
