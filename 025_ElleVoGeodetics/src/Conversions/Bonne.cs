using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Conversions
{
    /// <summary>
    /// Bonne projection (method code 9827) built on two standard parallels; ellipsoid constants are
    /// cached on first use.
    /// </summary>
    public class Bonne : MapProjection
    {
        public Latitude originLat;
        public Longitude originLon;
        public Latitude firstParallelLat;
        public Latitude secondParallelLat;
        public Length falseNorthing;
        public Length falseEasting;

        /// <summary>
        /// Set only by ComputeZoneConstants; Forward and Reverse call it when this is false, so
        /// parameter changes made afterwards are not picked up.
        /// </summary>
        private bool zoneConstantsComputed = false;
        private double n;
        private double C;
        private double alpha0;
        private double rho0;
        private double a;
        private double e;

        public Bonne()
        {
            this.coord_op_method_name = "Bonne";
            this.UoM = LengthUnits.GetUnit(LengthUnit.Metre);
            coord_op_method_code = 9827;
        }

        /// <summary>
        /// Parameter order is fixed: origin latitude, origin longitude, first parallel, second
        /// parallel, false easting, false northing; indexes 0-5 must match the registry list.
        /// </summary>
        public Bonne(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9827;
            this.originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            this.originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            this.firstParallelLat = Latitude.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            this.secondParallelLat = Latitude.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            this.falseEasting = Length.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            this.falseNorthing = Length.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);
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
                    string.Format("{0} {1}", ParameterList[2].parameter_name, firstParallelLat.ToString()),
                    string.Format("{0} {1}", ParameterList[3].parameter_name, secondParallelLat.ToString()),
                    string.Format("{0} {1}", ParameterList[4].parameter_name, falseEasting.ToString()),
                    string.Format("{0} {1}", ParameterList[5].parameter_name, falseNorthing.ToString())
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
            double sinLat = Math.Sin(coord.Lat.Radians);
            // Same alpha expression as in ComputeZoneConstants; e must be non-zero or the 1/(2e)
            // term divides by zero.
            double alpha = (1 - e * e) * ((sinLat / (1 - e * e * sinLat * sinLat)) - (1 / (2 * e)) * Math.Log((1 - e * sinLat) / (1 + e * sinLat)));
            double rho = a * Math.Sqrt(C - n * alpha) / n;
            double theta = n * (coord.Lon.Radians - originLon.Radians);
            double falseNorthingMet = (falseNorthing.ToMeters()).Value;
            // Arithmetic is done in metres, then converted back to each false offset's own unit.
            Length Northing_Met = Length.FromMetres(falseNorthingMet + rho0 - rho * Math.Cos(theta));
            double falseEastingMet = (falseEasting.ToMeters()).Value;
            Length Easting_Met = Length.FromMetres(falseEastingMet + (rho * Math.Sin(theta)));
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
            double theta, rho, alpha;
            rho = (projection.Easting - falseEasting).ToMeters().Value;
            // Atan loses the quadrant, so theta is only correct while rho0 minus the northing
            // offset stays positive.
            theta = Math.Atan(rho / (rho0 - (projection.Northing - falseNorthing).ToMeters().Value));
            rho = Math.Sqrt(Math.Pow((projection.Easting - falseEasting).ToMeters().Value, 2) + Math.Pow(rho0 - (projection.Northing - falseNorthing).ToMeters().Value, 2));
            // The divisor is the alpha value at the pole, so the Asin argument is normalised to
            // the range -1..1.
            alpha = Math.Asin((C - ((rho * rho * n * n) / (a * a))) / n / (1 - ((1 - (e * e)) / (2 * e)) * Math.Log((1 - e) / (1 + e))));
            // Series in e squared, e to the fourth and e to the sixth turning alpha back into
            // latitude.
            geodetic.Lat = Latitude.FromRadians(alpha + ((((Math.Pow(e, 2) / 3) + (31 * Math.Pow(e, 4) / 180) + (517 * Math.Pow(e, 6) / 5040)) * Math.Sin(2 * alpha)) + (((23 * Math.Pow(e, 4) / 360) + (251 * Math.Pow(e, 6) / 3780)) * Math.Sin(4 * alpha)) + ((761 * Math.Pow(e, 6) / 45360) * Math.Sin(6 * alpha))));
            geodetic.Lon = Longitude.FromRadians(originLon.Radians + (theta / n));
            return geodetic;
        }


        /// <summary>
        /// Derives n, C, alpha0 and rho0 from the ellipsoid and the three latitudes. Equal
        /// parallels make alpha2 minus alpha1 zero, so n becomes infinite or NaN.
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            double sinPhi1 = Math.Sin(firstParallelLat.Radians);
            double cosPhi1 = Math.Cos(firstParallelLat.Radians);
            double sinPhi2 = Math.Sin(secondParallelLat.Radians);
            double cosPhi2 = Math.Cos(secondParallelLat.Radians);
            double sinLat0 = Math.Sin(originLat.Radians);
            double m1 = cosPhi1 / Math.Sqrt(1 - e * e * Math.Pow(sinPhi1, 2));
            double m2 = cosPhi2 / Math.Sqrt(1 - e * e * Math.Pow(sinPhi2, 2));
            double alpha1 = (1 - e * e) * ((sinPhi1 / (1 - e * e * sinPhi1 * sinPhi1)) - (1 / (2 * e)) * Math.Log((1 - e * sinPhi1) / (1 + e * sinPhi1)));
            double alpha2 = (1 - e * e) * ((sinPhi2 / (1 - e * e * sinPhi2 * sinPhi2)) - (1 / (2 * e)) * Math.Log((1 - e * sinPhi2) / (1 + e * sinPhi2)));
            alpha0 = (1 - e * e) * ((sinLat0 / (1 - e * e * sinLat0 * sinLat0)) - (1 / (2 * e)) * Math.Log((1 - e * sinLat0) / (1 + e * sinLat0)));
            // n is the ratio of the change in m squared to the change in alpha between the two
            // parallels.
            n = ((m1 * m1) - (m2 * m2)) / (alpha2 - alpha1);
            C = ((m1 * m1) + (n * alpha1));
            rho0 = a * Math.Sqrt(C - n * alpha0) / n;
            zoneConstantsComputed = true;

        }
    }
}
