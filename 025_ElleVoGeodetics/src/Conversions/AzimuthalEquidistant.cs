/*
 * Converts between geographic coordinates and easting/northing with an azimuthal equidistant
 * projection, EPSG method code 9832, that gives distance and azimuth from one origin point. The
 * constructor reads the origin latitude, origin longitude, false easting and false northing by
 * position, and takes the unit from the false northing. Forward and Reverse lazily call the
 * virtual ComputeZoneConstants, which caches e, a, sin and cos of the origin latitude and v0. The
 * distance from the origin comes from truncated series. AzimuthalEquidistantGuam reuses these
 * parameters and this constructor but overrides the conversions.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{
    public class AzimuthalEquidistant : MapProjection
    {
        #region Public Fields
            /// <summary>
            /// Origin and false origin; falseNorthing's unit becomes the method's UoM.
            /// </summary>
            public Latitude  originLat;
            public Longitude originLon;
            public Length    falseNorthing;
            public Length    falseEasting;
        #endregion
        #region Private Properities
            /// <summary>
            /// Cached by ComputeZoneConstants; v0 is the prime-vertical radius at the origin
            /// latitude.
            /// </summary>
            private Boolean zoneConstantsComputed = false;
            private double a;
            private double e;
            private double v0;
            private double sinPhi0;
            private double cosPhi0;
        #endregion

        #region Constructors
        public AzimuthalEquidistant()
        {
            base.coord_op_method_name = "Azimuthal Equidistant";
            base.UoM = LengthUnits.GetUnit(LengthUnit.Metre);
            base.coord_op_method_code = 9832;
        }
        public AzimuthalEquidistant(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            
            base.coord_op_method_code = 9832;
            this.originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            this.originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            this.falseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            this.falseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            base.UoM = LengthUnits.GetUnit(this.falseNorthing.Units);
        }
        #endregion

        #region Public Properties
        public override List<string> ParameterStringList
        {
            get
            {
                List<string> result = new List<string>
                                          {
                                              String.Format("{0} {1}", ParameterList[0].parameter_name, originLat.ToString()),
                                              String.Format("{0} {1}", ParameterList[1].parameter_name, originLon.ToString()),
                                              String.Format("{0} {1}", ParameterList[2].parameter_name, falseEasting.ToString()),
                                              String.Format("{0} {1}", ParameterList[3].parameter_name, falseNorthing.ToString())
                                          };
                return result;
            }
        }
        #endregion

        #region Forward and Reverse Coordiname Conversion
        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D geographic2D = value as Geographic2D;

            double lam = geographic2D.Lon.Radians;

            if (!zoneConstantsComputed)
                ComputeZoneConstants();

            double sPhi = Math.Sin(geographic2D.Lat.Radians);
            double cPhi = Math.Cos(geographic2D.Lat.Radians);
            
            //Compute radius of the prime vertical
            double v = a / (Math.Sqrt(1 - e * e * sPhi * sPhi));
            
            // phic is the latitude corrected relative to the origin's normal; at the origin
            // latitude the correction terms reduce it to φ0 itself.
            double phic = Math.Atan((1 - e * e) * Math.Tan(geographic2D.Lat.Radians) + e*e*v0*sinPhi0/(v * cPhi));
            // zeta is the azimuth from the origin; Math.Atan returns only values between −π/2 and
            // π/2.
            double p1 = Math.Sin(lam - originLon.Radians) / (cosPhi0 * Math.Tan(phic) - sinPhi0*Math.Cos(lam-originLon.Radians));
            double zeta = Math.Atan(p1);
            // q1 and q2 are the parameters of the distance series; both are 0 when e is 0.
            double q1 = e * sinPhi0/Math.Sqrt(1 - e*e);
            double q2 = e * cosPhi0 * Math.Cos(zeta)/Math.Sqrt(1 - e*e);
            double kp;
            // If sin(zeta) is exactly 0, the general form would divide by zero, so the angle comes
            // from sin(phic − φ0), signed by cos(zeta). Example: a point due north on the origin
            // meridian gives zeta = 0 and kp = asin(sin(phic − φ0)), and easting stays FE.
            if (Math.Sin(zeta) == 0)
            {
                 kp = Math.Asin(cosPhi0 * Math.Sin(phic) - sinPhi0 * Math.Cos(phic)) * Math.Sign(Math.Cos(zeta));
            }
            else
            {
                kp = Math.Asin(Math.Sin(lam - originLon.Radians) * Math.Cos(phic)/Math.Sin(zeta));
            }
            
            // rho, the distance from the origin in metres, is v0·kp corrected by a series in kp up
            // to the fifth power.
            double rho = v0 * kp * (1 - kp * kp * q2 * q2 * (1 - q2 * q2)/6 +
                                    (kp * kp * kp / 8) * q1 * q2 * (1 - 2 * q2 * q2) +
                                    (Math.Pow(kp, 4)/120) * (q2 * q2 * (4 - 7 * q2 * q2) - 3 * q1 * q1 * (1 - 7 * q2 * q2)) -
                                    (Math.Pow(kp, 5)/48) * q1 * q2 );

            // The polar pair (rho, zeta) is added to the false origin in metres and then converted
            // to each false-origin unit.
            Length northing = Length.FromMetres(falseNorthing.ToMeters().Value + (rho * Math.Cos(zeta)));
            Length easting = Length.FromMetres(falseEasting.ToMeters().Value + (rho * Math.Sin(zeta)));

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

            double rho;
            double zeta;
            double A;
            double B;
            double kp;
            double phi;
            double phic;
            double lam;
            
            Length p1 = projected2D.Northing - falseNorthing;
            p1 = p1.ToMeters();
            var fn = p1.Value;
            p1 = projected2D.Easting - falseEasting;
            p1 = p1.ToMeters();
            var fe = p1.Value;
            // rho is the distance from the false origin in metres.
            rho = Math.Sqrt((fe*fe) + (fn*fn));
            // The azimuth takes its quadrant from the signs of both offsets; both offsets
            // 0 give an azimuth of 0.
            zeta = Math.Atan2(fe, fn);
            // A and B are correction terms that depend on the azimuth; cp = rho/v0 is the angular
            // distance on a sphere of radius v0, refined into kp and the factor pr.
            A = -e * e * cosPhi0 * cosPhi0 * Math.Pow(Math.Cos(zeta), 2) / (1 - e * e);
            B = 3 * e * e * (1 - A) * sinPhi0 * cosPhi0 * Math.Cos(zeta) / (1 - e * e);
            
            double cp = rho / v0;
            kp = cp - (A * (1 + A) * cp * cp * cp) / 6 - (B * ((1 + 3 * A) * Math.Pow(cp, 4) / 24));
            double pr = 1 - (A * kp * kp) / 2 - (B * kp * kp * kp) / 6;

            // phi is an intermediate latitude and phic the returned one. At the false origin rho,
            // cp and kp are 0 and pr is 1, so phi = φ0, phic reduces to atan(tan φ0) = φ0 when φ0
            // is not 0, and longitude is originLon.
            phi = Math.Asin(sinPhi0 * Math.Cos(kp) + cosPhi0 * Math.Sin(kp) * Math.Cos(zeta));
            phic = Math.Atan((1 - (e * e) * pr * sinPhi0 / Math.Sin(phi)) * (Math.Tan(phi) / (1 - (e * e))));
            lam = originLon.Radians + Math.Asin(Math.Sin(zeta) * Math.Sin((kp))/ Math.Cos(phi));
            return new Geographic2D
            {
                Lat = Latitude.FromRadians(phic),
                Lon = Longitude.FromRadians(lam),
            };
            }
        #endregion
        #region Compute Zone Constants
        /// <summary>
        /// Virtual so the subclass can fill its own cache; it uses only the ellipsoid and the
        /// origin latitude.
        /// </summary>
        public virtual void ComputeZoneConstants()
        {
            this.e = Math.Sqrt(this.Ellipsoid.ESquared);
            this.a = this.Ellipsoid.SemiMajorAxis.Metres;
            this.sinPhi0 = Math.Sin(this.originLat.Radians);
            this.cosPhi0 = Math.Cos(this.originLat.Radians);
            this.v0 = a / Math.Sqrt(1 - e * e * sinPhi0 * sinPhi0);
            this.zoneConstantsComputed = true;
        }
        #endregion

    }
    
}
