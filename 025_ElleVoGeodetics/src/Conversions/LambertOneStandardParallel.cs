using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Conversions
{
    using ElleVo.Common.Units;
    using ElleVo.EPSGModel;
    using System;
    using System.Collections.Generic;



    /// <summary>
    /// transformations to convert geographic coordinates to or from a Lambert Conformal Conic Projection from
    /// https://epsg.org/guidance-notes.html?subpage=456
    /// </summary>
    public class LambertOneStandardParallel : MapProjection
    {
        /// <summary>
        /// Zone constants depend only on the ellipsoid, origin latitude and scale factor, so they
        /// are computed once on first use and cached; changing those values afterwards does not
        /// refresh them.
        /// </summary>
        private bool zoneConstantsComputed = false;
        private double sinPhi0;
        private double e;
        private double a;
        private double m;
        private double t;
        private double n;
        private double F0;
        private double r0;

        /// <summary>
        /// Create a default LCP1 projection that uses E & N type coordinates
        /// </summary>
        public LambertOneStandardParallel()
        {
            this.coord_op_method_code = 9801;
            this.coord_op_method_name = "User Lambert One Standard Parallel";
            ParameterList = new List<Parameter>();
        }

        /// <summary>
        /// create a LCP1 projection from the EPSG DB rows
        /// </summary>
        /// <param name="epsgCoordOpMethod"></param>
        /// <param name="coordOperation"></param>
        public LambertOneStandardParallel(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            this.coord_op_method_code = 9801;
            UpdateParameters();
        }

        /// <summary>
        /// Reads the five EPSG parameters by position: origin latitude, origin longitude, scale
        /// factor, false easting, false northing. The list order must match or the values land in
        /// the wrong properties.
        /// </summary>
        void UpdateParameters()
        {
            OriginLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            OriginLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            ScaleFactor = Scale.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            FalseEasting = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            FalseNorthing = Length.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            // The output length unit follows the false easting's unit.
            UoM = LengthUnits.GetUnit(FalseEasting.Units);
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
        /// Scale factor
        /// </summary>
        public Scale ScaleFactor { get; internal set; }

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
                    String.Format("{0} {1}", ParameterList[2].parameter_name, ScaleFactor.ToString()),
                    String.Format("{0} {1}", ParameterList[3].parameter_name, FalseEasting.ToString()),
                    String.Format("{0} {1}", ParameterList[4].parameter_name, FalseNorthing.ToString()),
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
                    String.Format("{0}", ScaleFactor.ToString()),
                    String.Format("{0}", FalseEasting.ToString()),
                    String.Format("{0}", FalseNorthing.ToString()),
            };
            }
        }

        /// <summary>
        /// Transform 2d geographic coordinartes into Northing/Easting using a LCP1 projection
        /// </summary>
        /// <param name="value">a Geographic2D coordinate</param>
        /// <returns>a Projected2D coordinate on success, else a Unknown2D coordinate with Zero values</returns>
        public override Coordinate Forward(Coordinate value) // Lat Long to Northing Easting
        {
            var gc = value as Geographic2D;
            if (!zoneConstantsComputed) ComputeZoneConstants();
            var sinl = Math.Sin(gc.Lat.Radians);
            var cosl = Math.Cos(gc.Lon.Radians);

            // Isometric-latitude term t for the point, the same expression used for the origin in
            // ComputeZoneConstants. The local t shadows the zone field t.
            var t = Math.Tan(Math.PI / 4.0 - gc.Lat.Radians / 2.0) / Math.Pow((1.0 - e * sinl) / (1.0 + e * sinl), e / 2.0);
            var r = a * F0 * Math.Pow(t, n);

            Scale sf = ScaleFactor;
            sf = sf.ToUnity();
            // The scale factor is applied to the radius here, so F0 itself stays unscaled.
            var r_ = r * sf.Value;

            // Angle theta = n times the longitude offset. At n = sin(phi0) = 0.5, a point 10
            // degrees east of the origin gets theta = 5 degrees.
            var po = n * (gc.Lon - OriginLon).Radians;
            var E_ = Length.FromMetres(r_ * Math.Sin(po));
            // Northing is measured from the origin's radius r0, so a point on the origin parallel
            // at the origin meridian gives N_ = 0.
            var N_ = Length.FromMetres(r0 - r_ * Math.Cos(po));

            return new Projected2D
            {
                Northing = FalseNorthing + N_,
                Easting = FalseEasting + E_
            };
        }

        /// <summary>
        /// transform northing/easting to lat/lon using LCP1, for 2D Cartesian coords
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
            // Atan of E/(r0 - N) recovers theta only while r0 - N stays positive; the scaled
            // radius r0 keeps this consistent with the forward step.
            var _po = Math.Atan(E / (r0 - N));
            // The radius takes the sign of n so that cones for southern origins, where n is
            // negative, invert with the right sign.
            var r = Math.Sign(n) * Math.Sqrt(E * E + Math.Pow(r0 - N, 2.0));
            Scale sf = ScaleFactor;
            sf = sf.ToUnity();
            // The scale factor is divided out again before recovering t.
            var t = Math.Pow(r / (a * F0 * sf.Value), 1.0 / n);
            var lat = (Math.PI / 2.0 - 2.0 * Math.Atan(t));
            double lat_ = 0.0;
            // Fixed three iterations of the conformal-latitude series, seeded with the spherical
            // value; there is no convergence test.
            for (var i = 0; i < 3; i++)
            {
                lat_ = Math.PI / 2.0 - 2.0 * Math.Atan(t * Math.Pow((1.0 - e * Math.Sin(lat)) / (1.0 + e * Math.Sin(lat)), e / 2.0));
                lat = lat_;
            }

            // Dividing theta by n undoes the forward scaling of the longitude offset.
            var lon = OriginLon.Radians + _po / n;

            return new Geographic2D()
            {
                Lat = Latitude.FromRadians(lat_),
                Lon = Longitude.FromRadians(lon)
            };
        }

        /// <summary>
        /// Calculate the zone constants for a LCP1 Projection
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            sinPhi0 = Math.Sin(OriginLat.Radians);
            var cosPhi0 = Math.Cos(OriginLat.Radians);
            var tanPhi0 = Math.Tan(OriginLat.Radians);
            m = cosPhi0 / Math.Sqrt(1.0 - e * e * sinPhi0 * sinPhi0);
            t = Math.Tan(Math.PI / 4.0 - OriginLat.Radians / 2.0) / Math.Pow((1.0 - e * sinPhi0) / (1.0 + e * sinPhi0), e / 2.0);
            n = sinPhi0;

            F0 = m / (n * Math.Pow(t, n));
            Scale sf = ScaleFactor;
            sf = sf.ToUnity();
            // r0 includes the scale factor so the origin maps to the false northing.
            r0 = a * F0 * Math.Pow(t, n) * sf.Value;
            zoneConstantsComputed = true;
        }
    }
}
