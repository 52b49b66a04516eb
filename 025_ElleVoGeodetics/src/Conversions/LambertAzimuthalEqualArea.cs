using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Conversions
{
    using ElleVo.Common.Units;
    using ElleVo.EPSGModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Unit = Common.Units.LengthUnit;

    /// <summary>
    /// From  https://epsg.org/guidance-notes.html?subpage=461 "testops.pdf"
    /// </summary>
    public class LambertAzimuthalEqualArea : MapProjection
    {
        /// <summary>
        /// Constants are computed lazily on first Forward or Reverse and never recomputed.
        /// </summary>
        bool zoneConstantsComputed = false;
        double qP;
        double betaO;
        double D;
        double Rq;
        double e;
        double a;

        /// <summary>
        /// Create a default azimuthal equal area projection that uses E & N type coordinates
        /// </summary>
        public LambertAzimuthalEqualArea()
        {
            this.coord_op_method_name = "Lambert One Standard Parallel";
            UoM = LengthUnits.GetUnit(Unit.Metre);
            this.coord_op_method_code = 9820;
        }

        /// <summary>
        /// create an azimuthal equal area projection from the EPSG DB rows
        /// </summary>
        /// <param name="epsgCoordOpMethod"></param>
        /// <param name="coordOperation"></param>
        public LambertAzimuthalEqualArea(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            this.coord_op_method_code = 9820;
            // Parameters are read by position: origin latitude, origin longitude, false easting,
            // false northing. This method has no scale factor, so the indices differ from the
            // conic class.
            OriginLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            OriginLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            FalseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            FalseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
        }

        /// <summary>
        /// Origin (P0) Latitude
        /// </summary>
        public Latitude OriginLat { get; internal set; }

        /// <summary>
        /// Origin (P0) Longitude
        /// </summary>
        public Longitude OriginLon { get; internal set; }

        /// <summary>
        /// False Northing (N0)
        /// </summary>
        public Length FalseNorthing { get; internal set; }

        /// <summary>
        /// False Easting (E0)
        /// </summary>
        public Length FalseEasting { get; internal set; }


        public override List<string> ParameterStringList
        {
            get
            {
                return new List<string>()
                {
                    String.Format("{0} {1}", ParameterList[0].parameter_name, OriginLat.ToString()),
                    String.Format("{0} {1}", ParameterList[1].parameter_name, OriginLon.ToString()),
                    String.Format("{0} {1}", ParameterList[2].parameter_name, FalseEasting.ToString()),
                    String.Format("{0} {1}", ParameterList[3].parameter_name, FalseNorthing.ToString()),
            };
            }
        }

        /// <summary>
        /// return the parameter values as a list of strings, used in grid view DGViewParameters
        /// </summary>
        public override List<string> ParameterValueList
        {
            get
            {
                return new List<string>()
                {
                    String.Format("{0}", OriginLat.ToString()),
                    String.Format("{0}", OriginLon.ToString()),
                    String.Format("{0}", FalseEasting.ToString()),
                    String.Format("{0}", FalseNorthing.ToString()),
            };
            }
        }

        /// <summary>
        /// Transform 2d geographic coordinartes into Northing/Easting using a Lambert Azimuthal Equal Area projection
        /// </summary>
        /// <param name="value">a Geographic2D coordinate</param>
        /// <returns>a Projected2D coordinate on success, else a Unknown2D coordinate with Zero values</returns>
        public override Coordinate Forward(Coordinate value) // Lat Long to Northing Easting
        {
            var gc = value as Geographic2D;
            if (!zoneConstantsComputed) ComputeZoneConstants();
            var sinl = Math.Sin(gc.Lat.Radians);
            var cosl = Math.Cos(gc.Lat.Radians);

            // Authalic latitude beta of the point: q for the point divided by qP, the value of q
            // at the pole.
            var betaq = Math.Asin((1.0 - e*e) * (sinl / (1.0 - e * e * sinl * sinl) - 1.0/(2.0*e)*Math.Log((1.0-e*sinl)/(1.0+e*sinl))) / qP);
            // B scales the authalic radius Rq by the spherical distance from the origin. It grows
            // without limit as the point approaches the antipode of the origin, where the
            // denominator reaches zero.
            var B = Rq * Math.Sqrt(2.0 / (1.0 + Math.Sin(betaO) * Math.Sin(betaq) + Math.Cos(betaO) * Math.Cos(betaq) * Math.Cos(gc.Lon.Radians - OriginLon.Radians)));
            var b = Math.Cos(betaO) * Math.Sin(betaq) - Math.Sin(betaO) * Math.Cos(betaq) * Math.Cos(gc.Lon.Radians - OriginLon.Radians);
            // E_ holds the north-south component (the b term) and N_ the east-west component,
            // which is why they are added to FalseNorthing and FalseEasting respectively below.
            var E_ = Length.FromMetres(B/D * b);
            var N_ = Length.FromMetres(B * D * (Math.Cos(betaq) * Math.Sin(gc.Lon.Radians - OriginLon.Radians)));

            return new Projected2D
            {
                Northing = FalseNorthing + E_,
                Easting = FalseEasting + N_
            };
        }

        /// <summary>
        /// transform northing/easting to lat/lon using Lambert Azimuthal Equal Area, for 2D Cartesian coords
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Coordinate Reverse(Coordinate value)
        {
            var pc = value as Projected2D;

            if (!zoneConstantsComputed) ComputeZoneConstants();
            var N_ = (pc.Northing - FalseNorthing).ToMeters();
            var N = N_.Value;
            var E_ = (pc.Easting - FalseEasting).ToMeters();
            var E = E_.Value;
                        
            // rho is the distance from the origin after undoing the D stretch on each axis. It is
            // zero when the input equals the false origin, and beta is then the origin's beta.
            var p = Math.Sqrt(Math.Pow((E / D), 2.0) + Math.Pow(D * N, 2.0));
            var c = 2.0 * Math.Asin((p/ (2.0*Rq)));
            var betaq = p == 0.0 ? betaO : Math.Asin(Math.Cos(c) * Math.Sin(betaO) + (D*N*Math.Sin(c)*Math.Cos(betaO))/ p);
            // Series from authalic latitude back to geodetic latitude, in terms of e^2, e^4 and
            // e^6. The sin(4 beta) term is held in lon_, despite its name, and the sin(6 beta)
            // term is added below.
            var lat_ = (e * e / 3.0 + 31.0 * Math.Pow(e, 4.0) / 180.0 + 517.0 * Math.Pow(e, 6.0) / 5040.0) * Math.Sin(2.0 * betaq);
            var lon_ = (23.0 * Math.Pow(e, 4.0) / 360.0 + 251.0 * Math.Pow(e, 6.0) / 3780.0) * Math.Sin(4 * betaq);
                       
            var lat  = (betaq + lat_ + lon_ + 761.0 * Math.Pow(e, 6.0) / 45360.0 * Math.Sin(6.0 * betaq));
            // Atan2 returns values within plus or minus 180 degrees of the origin longitude.
            var lon = OriginLon.Radians + Math.Atan2(E*Math.Sin(c), (D*p*Math.Cos(betaO)*Math.Cos(c)-D*D*N*Math.Sin(betaO)*Math.Sin(c)));

            return new Geographic2D()
            {
                Lat = Latitude.FromRadians(lat),
                Lon = Longitude.FromRadians(lon)
            };
        }


        /// <summary>
        /// Calculate the zone constants for a azimuth area projection
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            
            var sinPhi = Math.Sin(OriginLat.Radians);
            var cosPhi = Math.Cos(OriginLat.Radians);

            // qP is q evaluated at phi = 90 degrees. It is needed both for the authalic radius and
            // for normalising every beta.
            qP = (1.0 - e * e) * ((1.0 / (1.0 - e * e)) - (1.0 / (2.0 * e)) * Math.Log((1.0 - e) / (1.0 + e)));
            var q = (1.0 - e * e) * ((sinPhi / (1.0 - e * e * sinPhi * sinPhi)) - (1.0 / (2.0 * e)) * Math.Log((1.0 - e * sinPhi) / (1.0 + e * sinPhi)));
            betaO = Math.Asin(q/qP);
            Rq = a * Math.Sqrt(qP / 2.0);
            // D corrects the origin's radius of curvature against the authalic sphere, so scale
            // stays true along the origin's meridian and parallel.
            D = a * (cosPhi/ Math.Sqrt(1.0 - e * e * sinPhi * sinPhi)) / (Rq*Math.Cos(betaO));
            zoneConstantsComputed = true;
        }
    }
}
