using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Conversions
{
    /// <summary>
    /// Bonne projection (method code 9827): parallels are concentric arcs at true scale and the
    /// origin parallel is the tangent cone's; ellipsoid constants are cached on first use.
    /// </summary>
    public class Bonne : MapProjection
    {
        public Latitude originLat;
        public Longitude originLon;
        public Length falseNorthing;
        public Length falseEasting;

        /// <summary>
        /// Set only by ComputeZoneConstants; Forward and Reverse call it when this is false, so
        /// parameter changes made afterwards are not picked up.
        /// </summary>
        private bool zoneConstantsComputed = false;
        private double mO;
        private double MO;
        private double a;
        private double e;

        public Bonne()
        {
            this.coord_op_method_name = "Bonne";
            this.UoM = LengthUnits.GetUnit(LengthUnit.Metre);
            coord_op_method_code = 9827;
        }

        /// <summary>
        /// Parameter order is fixed: origin latitude, origin longitude, false easting, false
        /// northing; indexes 0-3 must match the registry list.
        /// </summary>
        public Bonne(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9827;
            this.originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            this.originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            this.falseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            this.falseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            // Output unit follows the false easting unit, not metres.
            this.UoM = LengthUnits.GetUnit(this.falseEasting.Units);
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
            // A non-Geographic2D input gives null here and fails on the first member access below.
            Geographic2D coord = (value as Geographic2D);
            Projected2D projected = new Projected2D();
            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }
            double lat = coord.Lat.Radians;
            double sinLat = Math.Sin(lat);
            double m = Math.Cos(lat) / Math.Sqrt(1 - e * e * sinLat * sinLat);
            // Meridian arc from the equator, same series as in ComputeZoneConstants.
            double M = a * (((1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * lat) - (((3 * Math.Pow(e, 2) / 8) + (3 * Math.Pow(e, 4) / 32) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * lat)) + (((15 * Math.Pow(e, 4) / 256) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(4 * lat)) - ((35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * lat)));
            // The origin latitude must be non-zero, or the cone radius a*mO/sin(latO) is infinite.
            double rhoO = a * mO / Math.Sin(originLat.Radians);
            double rho = rhoO + MO - M;
            double T = a * m * (coord.Lon.Radians - originLon.Radians) / rho;
            double falseNorthingMet = (falseNorthing.ToMeters()).Value;
            // Arithmetic is done in metres, then converted back to each false offset's own unit.
            Length Northing_Met = Length.FromMetres(falseNorthingMet + rhoO - rho * Math.Cos(T));
            double falseEastingMet = (falseEasting.ToMeters()).Value;
            Length Easting_Met = Length.FromMetres(falseEastingMet + (rho * Math.Sin(T)));
            projected.Northing = Northing_Met.ToUnitType(this.falseNorthing.Units);
            projected.Easting = Easting_Met.ToUnitType(this.falseEasting.Units);
            return projected;
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic2D geodetic = new Geographic2D();
            Projected2D projection = (value as Projected2D);
            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }
            double x, y, rhoO, rho, mu, e1, lat, m;
            x = (projection.Easting - falseEasting).ToMeters().Value;
            y = (projection.Northing - falseNorthing).ToMeters().Value;
            rhoO = a * mO / Math.Sin(originLat.Radians);
            // rho takes the sign of the origin latitude.
            rho = Math.Sign(originLat.Radians) * Math.Sqrt((x * x) + Math.Pow(rhoO - y, 2));
            // Footpoint latitude from the meridian arc, by the series in e1.
            mu = (rhoO + MO - rho) / (a * (1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)));
            e1 = (1 - Math.Sqrt(1 - (e * e))) / (1 + Math.Sqrt(1 - (e * e)));
            lat = mu + ((((3 * e1 / 2) - (27 * Math.Pow(e1, 3) / 32)) * Math.Sin(2 * mu)) + (((21 * Math.Pow(e1, 2) / 16) - (55 * Math.Pow(e1, 4) / 32)) * Math.Sin(4 * mu)) + ((151 * Math.Pow(e1, 3) / 96) * Math.Sin(6 * mu)) + ((1097 * Math.Pow(e1, 4) / 512) * Math.Sin(8 * mu)));
            m = Math.Cos(lat) / Math.Sqrt(1 - e * e * Math.Pow(Math.Sin(lat), 2));
            geodetic.Lat = Latitude.FromRadians(lat);
            // At a pole m is zero and the longitude is the origin longitude. South of the equator
            // both atan2 arguments change sign, as rho does.
            geodetic.Lon = Longitude.FromRadians(m == 0 ? originLon.Radians : originLon.Radians + (rho * Math.Atan2(Math.Sign(originLat.Radians) * x, Math.Sign(originLat.Radians) * (rhoO - y)) / (a * m)));
            return geodetic;
        }


        /// <summary>
        /// Derives mO and the meridian arc MO at the origin latitude from the ellipsoid.
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            double latO = originLat.Radians;
            double sinLatO = Math.Sin(latO);
            mO = Math.Cos(latO) / Math.Sqrt(1 - e * e * sinLatO * sinLatO);
            // MO is the meridian arc from the equator to the origin latitude, a series in e up to
            // e to the sixth.
            MO = a * (((1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * latO) - (((3 * Math.Pow(e, 2) / 8) + (3 * Math.Pow(e, 4) / 32) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * latO)) + (((15 * Math.Pow(e, 4) / 256) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(4 * latO)) - ((35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * latO)));
            zoneConstantsComputed = true;

        }
    }
}
