/*
 * Converts between geodetic coordinates and a skewed oblique Mercator grid on the base class's
 * ellipsoid. The constructor reads seven parameters by position, including the angle that rotates
 * the rectified grid to the skew grid. Forward and Reverse each call ProjectionConstants on every
 * conversion and receive its results through out parameters, so no projection state is cached
 * between calls. Forward computes rectified coordinates u and v and shifts u by uC unless
 * coord_op_method_code is 9812. It then rotates by the skew angle and adds the false offsets.
 * Reverse applies these steps in the opposite order and finishes the latitude with a series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using System.Data.Entity;


namespace ElleVo.Geodetics.Conversions
{
     public class ObliqueMercator : MapProjection
     {
          // epsg_parameter[0]  Latitude of projection centre, formerly Latitude of false origin, [degree]
          // epsg_parameter[1]  Longitude of projection centre, formerly Longitude of false origin, [degree]
          // epsg_parameter[2]  Azimuth of initial line, formerly Latitude of element 1, [degree]
          // epsg_parameter[3]  Angle from Rectified to Skew Grid, formerly Latitude 2, [degree]
          // epsg_parameter[4]  Scale factor on initial line, [unity]
          // epsg_parameter[5]  Easting at false origin, [metre]
          // epsg_parameter[6]  Northing at false origin, [metre]
          private Latitude centerLat;
          private Longitude centerLon;
          private Angle initialLineAzimuth;
          private Angle gridToSkewAngle;
          private Scale scaleFactor;
          private Length falseEasting;
          private Length falseNorthing;

          /// <summary>
          /// Parameters are read by position and must follow the seven-entry order listed above.
          /// </summary>
          public ObliqueMercator(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
          {
               // This is the code that the 9812 tests in Forward and Reverse compare against.
               coord_op_method_code = 9815;
               
               centerLat = Latitude.FromEpsgUom(this.ParameterList[0].parameter_value.Value, this.ParameterList[0].uom_code.Value);
               centerLon = Longitude.FromEpsgUom(this.ParameterList[1].parameter_value.Value, this.ParameterList[1].uom_code.Value);
               initialLineAzimuth = Angle.FromEpsgUom(this.ParameterList[2].parameter_value.Value, this.ParameterList[2].uom_code.Value);
               gridToSkewAngle = Angle.FromEpsgUom(this.ParameterList[3].parameter_value.Value, this.ParameterList[3].uom_code.Value);
               scaleFactor = Scale.FromEpsgUom(this.ParameterList[4].parameter_value.Value, this.ParameterList[4].uom_code.Value);
               falseEasting = Length.FromEpsgUom(this.ParameterList[5].parameter_value.Value, this.ParameterList[5].uom_code.Value);
               falseNorthing = Length.FromEpsgUom(this.ParameterList[6].parameter_value.Value, this.ParameterList[6].uom_code.Value);
          }

          /// <summary>
          /// Lists each parameter name with its converted value, in constructor order.
          /// </summary>
          public override List<string> ParameterStringList
          {
               get
               {
                    return new List<string>
               {
                    $"{this.ParameterList[0].parameter_name} {centerLat.ToString()}",
                    $"{this.ParameterList[1].parameter_name} {centerLon.ToString()}",
                    $"{this.ParameterList[2].parameter_name} {initialLineAzimuth.ToString()}",
                    $"{this.ParameterList[3].parameter_name} {gridToSkewAngle.ToString()}",
                    $"{this.ParameterList[4].parameter_name} {scaleFactor.ToString()}",
                    $"{this.ParameterList[5].parameter_name} {falseEasting.ToString()}",
                    $"{this.ParameterList[6].parameter_name} {falseNorthing.ToString()}"
               };
               }
          }

          // Function to calculate projection constants from the projection parameters
          // The resulting projection constants are returned through the out parameters
          public void ProjectionConstants(out double e, out double eSquared, out double a, out double A, out double B,
                      out double H, out double g0, out double l0, out double uC)
          {
               // Derives every constant from the ellipsoid and the stored parameters on each call;
               // nothing is kept in fields.
               e = Math.Sqrt(this.Ellipsoid.ESquared);
               eSquared = this.Ellipsoid.ESquared;
               a = this.Ellipsoid.SemiMajorAxis.Metres;

               double sinLat = Math.Sin(centerLat.Radians);
               double cosLat = Math.Cos(centerLat.Radians);
               // B is the longitude stretch onto the sphere, and A is the scale in metres that
               // turns the sphere's angular measure into grid distance.
               B = Math.Sqrt(1 + (eSquared * Math.Pow(cosLat, 4)) / (1 - eSquared));
               A = (a * B * scaleFactor.Value * Math.Sqrt(1 - eSquared)) / (1 - eSquared * Math.Pow(sinLat, 2));
               // t0 is the centre latitude's tangent term, raised to B inside H.
               double t0 = Math.Tan(Math.PI / 4 - centerLat.Radians / 2) / Math.Pow((1 - e * sinLat) / (1 + e * sinLat), e / 2);
               double D = B * Math.Sqrt(1 - eSquared) / (cosLat * Math.Sqrt(1 - eSquared * Math.Pow(sinLat, 2)));
               // When D is below 1, arg is forced to 1, so sqrt(arg − 1) is 0 rather than NaN. At
               // a centre latitude of 0, B = 1/sqrt(1 − e²) makes D work out to 1, so Dp = 1 and L
               // = 0.
               double arg = (D < 1) ? 1 : (D * D);
               // The sign of the root follows the centre latitude; Math.Sign gives 0 at the
               // equator, which leaves Dp = D.
               double Dp = D + Math.Sqrt(arg - 1) * Math.Sign(centerLat.Radians);
               H = Dp * Math.Pow(t0, B);
               double L = (Dp - 1 / Dp) / 2;
               // g0 is the azimuth of the initial line on the sphere; Math.Asin returns NaN if
               // |sin azimuth| exceeds D.
               g0 = Math.Asin(Math.Sin(initialLineAzimuth.Radians) / D);
               // l0 is the longitude that Forward and Reverse measure B·(lon − l0) from; with L =
               // 0 it equals the centre longitude.
               l0 = centerLon.Radians - Math.Asin(L * Math.Tan(g0)) / B;

               // Exact comparison with 90 degrees: at that azimuth the cosine divisor in the other
               // branch is near zero, so uC comes from the longitude offset instead.
               if(initialLineAzimuth.DecimalDegrees == 90)
               {
                    uC = A * (centerLon.Radians - l0);
               }
               else
               {
                    // uC is 0 whenever D ≤ 1, because arg − 1 is then 0; its sign here follows the
                    // centre longitude.
                    uC = (A / B) * Math.Atan(Math.Sqrt(arg - 1) / Math.Cos(initialLineAzimuth.Radians)) * Math.Sign(centerLon.Radians);
               }
          }
     
          public override Coordinate Forward(Coordinate value)
          {
               // Requires a Geographic2D; any other type leaves gdz null, and the Lat access below
               // throws.
               Geographic2D gdz = value as Geographic2D;

               double e;
               double eSquared;
               double a;
               double A;
               double B;
               double H;
               double g0;
               double l0;
               double uC;

               // Constants are recomputed for every point.
               ProjectionConstants(out e, out eSquared, out a, out A, out B, out H,
                   out g0, out l0, out uC);

               double lat = gdz.Lat.Radians;
               double lon = gdz.Lon.Radians;

               // t is the point's tangent term, the same form as t0 for the centre.
               double t = Math.Tan(Math.PI / 4 - lat / 2) / Math.Pow((1 - e * Math.Sin(lat)) / (1 + e * Math.Sin(lat)), e / 2);
               double Q = H / (Math.Pow(t, B));
               // S and T are sinh and cosh of ln Q; V is the sine of the stretched longitude from
               // l0.
               double S = (Q - 1 / Q) / 2;
               double T = (Q + 1 / Q) / 2;
               double V = Math.Sin(B * (lon - l0));
               double U = (-V * Math.Cos(g0) + S * Math.Sin(g0)) / T;
               // v equals −(A/B)·atanh(U), so U = 0 gives v = 0.
               double v = (A * Math.Log((1 - U) / (1 + U)) / (2 * B));

               // u is the along-line coordinate. With code 9812 it is left as computed; every
               // other code subtracts |uC| times the sign of the centre latitude, whichever branch
               // the azimuth selects.
               double u = 0.0;
               if(this.coord_op_method_code == 9812)
               {
                    u = A * Math.Atan2(S * Math.Cos(g0) + V * Math.Sin(g0), Math.Cos(B * (lon - l0))) / B;
               }
               else if (initialLineAzimuth.DecimalDegrees != 90)
               {
                    u = A * Math.Atan2(S * Math.Cos(g0) + V * Math.Sin(g0), Math.Cos(B * (lon - l0))) / B
                       - Math.Abs(uC) * Math.Sign(centerLat.Radians);
               }
               else
               {
                    u = A * Math.Atan2(S * Math.Cos(g0) + V * Math.Sin(g0), Math.Cos(B * (lon - l0))) / B
                           - Math.Abs(uC) * Math.Sign(centerLat.Radians);
               }

               // Rotation by the skew angle into the grid, then the false offsets: at an angle of
               // 0, easting is falseEasting + v and northing is falseNorthing + u.
               Length e_0 = Length.FromMetres(falseEasting.Metres + v * Math.Cos(gridToSkewAngle.Radians) + u * Math.Sin(gridToSkewAngle.Radians));
               Length n_0 = Length.FromMetres(falseNorthing.Metres + u * Math.Cos(gridToSkewAngle.Radians) - v * Math.Sin(gridToSkewAngle.Radians));

               // The outputs take the units of the false easting and false northing.
               return new Projected2D
               {
                    Northing = n_0.ToUnitType(falseNorthing.Units),
                    Easting = e_0.ToUnitType(falseEasting.Units)
               };
          }

          public override Coordinate Reverse(Coordinate value)
          {
               // Requires a Projected2D; any other type leaves pz null.
               Projected2D pz = value as Projected2D;

               double e;
               double eSquared;
               double a;
               double A;
               double B;
               double H;
               double g0;
               double l0;
               double uC;

               ProjectionConstants(out e, out eSquared, out a, out A, out B, out H,
                   out g0, out l0, out uC);

               // Offsets are removed and the differences read in metres.
               double easting = (pz.Easting - falseEasting).Metres;
               double northing = (pz.Northing - falseNorthing).Metres;

               double v;
               double u;
               // Inverse of the Forward rotation; for codes other than 9812 the uC shift is added
               // back, so u matches Forward's value before its shift.
               if (this.coord_op_method_code == 9812)
               {
                    v = easting * Math.Cos(gridToSkewAngle.Radians) - northing * Math.Sin(gridToSkewAngle.Radians);
                    u = northing * Math.Cos(gridToSkewAngle.Radians) + easting * Math.Sin(gridToSkewAngle.Radians);
               }
               else
               {
                    v = easting * Math.Cos(gridToSkewAngle.Radians) - northing * Math.Sin(gridToSkewAngle.Radians);
                    u = northing * Math.Cos(gridToSkewAngle.Radians) + easting * Math.Sin(gridToSkewAngle.Radians) + Math.Abs(uC) * Math.Sign(centerLat.Radians);
               }
               // Q1, S1, T1, V1 and U1 mirror Forward's Q, S, T, V and U, rebuilt from v and u.
               double Q1 = Math.Pow(Math.E, (-1 * B * v) / A);
               double S1 = (Q1 - 1 / Q1) / 2;
               double T1 = (Q1 + 1 / Q1) / 2;
               double V1 = Math.Sin(B * u / A);
               double U1 = (V1 * Math.Cos(g0) + S1 * Math.Sin(g0)) / T1;
               // t1 recovers the tangent term, and chi is then the conformal latitude.
               double t1 = Math.Pow(H / Math.Sqrt((1 + U1) / (1 - U1)), 1 / B);
               double chi = Math.PI / 2 - 2 * Math.Atan(t1);
               // A series in e² up to its fourth power turns the conformal latitude into geodetic
               // latitude directly, with no iteration.
               double latTemp = chi + Math.Sin(2 * chi) *
                        (eSquared / 2 + 5 * Math.Pow(eSquared, 2) / 24
                        + Math.Pow(eSquared, 3) / 12 + 13 * Math.Pow(eSquared, 4) / 360)
                        + Math.Sin(4 * chi) *
                        (7 * Math.Pow(eSquared, 2) / 48 + 29 * Math.Pow(eSquared, 3) / 240
                        + 811 * Math.Pow(eSquared, 4) / 11520) + Math.Sin(6 * chi)
                        * (7 * Math.Pow(eSquared, 3) / 120
                        + 81 * Math.Pow(eSquared, 4) / 1120) + Math.Sin(8 * chi)
                        * (4279 * Math.Pow(eSquared, 4) / 161280);
               // Longitude is measured from l0, with Atan2 keeping the quadrant and the division
               // by B undoing the stretch.
               double lonTemp = l0 - Math.Atan2((S1 * Math.Cos(g0) - V1 * Math.Sin(g0)), Math.Cos(B * u / A)) / B;
               return new Geographic2D
               {
                    Lat = Latitude.FromRadians(latTemp),
                    Lon = Longitude.FromRadians(lonTemp)
               };
          }
     }
}
