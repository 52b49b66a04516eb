/*
 * Converts with EPSG method code 9831, reusing the parent's constructor, parameters and
 * ParameterStringList. It keeps its own private flag and cached constants, including M0, the
 * meridian arc from the equator to the origin latitude. The overridden ComputeZoneConstants fills
 * these on the first Forward or Reverse. Forward uses closed formulas; Reverse recovers latitude
 * with a fixed number of foot-point passes.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{
    public class AzimuthalEquidistantGuam : AzimuthalEquidistant
    {
        
        /// <summary>
        /// These fields are separate from the parent's private fields, which the overridden methods
        /// here never read.
        /// </summary>
        private Boolean zoneConstantsComputed = false;
        private double a;
        private double e;
        private double M0;
        private double sinPhi0;
        private double cosPhi0;

        public AzimuthalEquidistantGuam(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) 
          : base(epsgCoordOpMethod, coordOperation) 
        {
            base.coord_op_method_code = 9831;
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D geographic2D = value as Geographic2D;
            
            double phi = geographic2D.Lat.Radians;
            double lam = geographic2D.Lon.Radians;

            if (!zoneConstantsComputed)
                ComputeZoneConstants();

            double sPhi = Math.Sin(geographic2D.Lat.Radians);
            double cPhi = Math.Cos(geographic2D.Lat.Radians);
            // v is the easting offset a·Δλ·cos(phi)/sqrt(1 − e² sin²phi), the arc along the
            // parallel from the origin meridian.
            double v = (a * (lam - originLon.Radians) * cPhi)/(Math.Sqrt(1 - e * e * sPhi * sPhi));
            //Compute meridian arc
            double m = a * ((1 - (Math.Pow(e, 2) / 4) - (3 * Math.Pow(e, 4) / 64) - (5 * Math.Pow(e, 6) / 256)) * phi - ((3 * (e * e) / 8) + (3 * Math.Pow(e, 4) / 32) + (45 * Math.Pow(e, 6) / 1024)) * Math.Sin(2 * phi) + (15 * Math.Pow(e, 4) / 256 + 45 * Math.Pow(e, 6) / 1024) * Math.Sin(4 * phi) - ((35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * phi)));
            // Northing adds the arc m − M0 to a term in v²; at the origin Δλ = 0 and m = M0, so
            // the point maps to (FE, FN).
            Length northing = Length.FromMetres(falseNorthing.ToMeters().Value + (m - M0 + (Math.Pow(v, 2) * Math.Tan(phi) * (Math.Sqrt(1 - e*e*sPhi*sPhi)))/(2 * a)));
            Length easting = Length.FromMetres(falseEasting.ToMeters().Value + v);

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

            double phiFoot;
            // alpha = (1 − sqrt(1 − e²))/(1 + sqrt(1 − e²)) is the parameter of the latitude
            // series used in the loop.
            double alpha = (1 - Math.Sqrt(1 - e * e))/(1 + Math.Sqrt(1 - e * e));
            double fOot;
            double lam;


            Length p1 = projected2D.Northing - falseNorthing;
            p1 = p1.ToMeters();
            var fn = p1.Value;
            p1 = projected2D.Easting - falseEasting;
            p1 = p1.ToMeters();
            var fe = p1.Value;

            // Starts from the origin latitude and runs exactly three passes with no convergence
            // test. Each pass removes the v² term from the northing to get fOot, then maps fOot to
            // latitude with the alpha series.
            phiFoot = originLat.Radians;
            for (int i = 0; i < 3; i++)
            {
                fOot = (fn + M0 - fe * fe * Math.Tan(phiFoot) * Math.Sqrt(1 - e * e * Math.Pow(Math.Sin(phiFoot), 2))/(2 * a)) / 
                    (a * (1 - e * e/4 -3 * Math.Pow(e, 4)/64 - 5 * Math.Pow(e, 6)/256));
                phiFoot = fOot + (((3 * alpha/2) - ((27 * Math.Pow(alpha, 3)) / 32)) * Math.Sin(2 * fOot)
                    + ((21 * alpha * alpha/16) - ((55 * Math.Pow(alpha, 4)) / 32)) * Math.Sin(4 * fOot)
                    + ((151 * Math.Pow(alpha, 3)) / 96) * Math.Sin(6 * fOot)
                    + ((((1097 * Math.Pow(alpha, 4)) / 512)) * Math.Sin(8 * fOot)));
            }

            // Longitude inverts Forward's easting offset using the last foot-point latitude.
            lam = originLon.Radians + (fe * Math.Sqrt(1 - e * e * Math.Pow(Math.Sin(phiFoot), 2))/(a * Math.Cos(phiFoot)));

            return new Geographic2D
            {
                Lat = Latitude.FromRadians(phiFoot),
                Lon = Longitude.FromRadians(lam),
            };
        }

        /// <summary>
        /// Caches a, e and M0 for this class's own Forward and Reverse; M0 uses the same arc series
        /// as Forward's m.
        /// </summary>
        public override void ComputeZoneConstants()
        {
            e = Math.Sqrt(this.Ellipsoid.ESquared);
            this.a = this.Ellipsoid.SemiMajorAxis.Metres;
            double phi0 = this.originLat.Radians;
            this.sinPhi0 = Math.Sin(phi0);
            this.cosPhi0 = Math.Cos(phi0);
            this.M0 = a *((1 - e * e/4 -3 * Math.Pow(e, 4)/64 - 5 * Math.Pow(e, 6)/256) * phi0 - 
                ((3 * (e*e)/8) + (3 * Math.Pow(e, 4)/32) + (45 * Math.Pow(e, 6) / 1024)) * 
                Math.Sin(2 * phi0) + (15 * Math.Pow(e, 4) / 256 + 45 * Math.Pow(e, 6) / 1024) * 
                Math.Sin(4 * phi0) - ((35 * Math.Pow(e, 6) / 3072) * Math.Sin(6 * phi0)));
            zoneConstantsComputed = true;

        }
    }
}
