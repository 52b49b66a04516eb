/*
 * Converts geodetic latitude and longitude to easting and northing, and back, with the Laborde
 * oblique Mercator formulas on the base class's ellipsoid. The constructor reads six parameters
 * from ParameterList in a fixed order and converts each one from its EPSG unit.
 * ProjectionConstants fills the shared fields e, eSquared, a, B, phiS, R and C. Forward and
 * Reverse call it on first use through the zoneConstantsComputed flag and then reuse the cached
 * values. Forward maps the point onto a conformal sphere, rotates that sphere about the projection
 * centre, and applies a complex cubic correction set by the azimuth. Reverse undoes each step,
 * iterating where no closed-form inverse exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using System.Data.Entity;

using System.Numerics;

namespace ElleVo.Geodetics.Conversions
{
     public class LabordeObliqueMercator : MapProjection
     {
          // epsg_parameter[0]  Latitude of projection centre, formerly Latitude of false origin, [degree]
          // epsg_parameter[1]  Longitude of projection centre, formerly Longitude of false origin, [degree]
          // epsg_parameter[2]  Azimuth of initial line, formerly Latitude of element 1, [degree]
          // epsg_parameter[3]  Scale factor on initial line, [unity]
          // epsg_parameter[4]  Easting at view point, formerly Easting at false origin, [metre]
          // epsg_parameter[5]  Northing at view point, formerly Northing at false origin, [metre]
          private Latitude centerLat;
          private Longitude centerLonFromPrimeMeridian;
          private Angle initialLineAzimuth;
          private Scale scaleFactor;
          private Length centerEasting;
          private Length centerNorthing;

          /// <summary>
          /// Constants derived by ProjectionConstants and shared by Forward and Reverse; once
          /// zoneConstantsComputed is true, those two methods do not recompute them.
          /// </summary>
          private double e, eSquared, a, B, phiS, R, C;
          private bool zoneConstantsComputed;
          private double PI;

          /// <summary>
          /// Parameters are read by position, so ParameterList must hold the six entries in the
          /// order listed above, each with a value and a unit code.
          /// </summary>
          public LabordeObliqueMercator(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
          {
               // Sets the method code this instance reports, after the base constructor has run.
               coord_op_method_code = 9813;

               centerLat = Latitude.FromEpsgUom(this.ParameterList[0].parameter_value.Value, this.ParameterList[0].uom_code.Value);
               centerLonFromPrimeMeridian = Longitude.FromEpsgUom(this.ParameterList[1].parameter_value.Value, this.ParameterList[1].uom_code.Value);
               initialLineAzimuth = Angle.FromEpsgUom(this.ParameterList[2].parameter_value.Value, this.ParameterList[2].uom_code.Value);
               scaleFactor = Scale.FromEpsgUom(this.ParameterList[3].parameter_value.Value, this.ParameterList[3].uom_code.Value);
               centerEasting = Length.FromEpsgUom(this.ParameterList[4].parameter_value.Value, this.ParameterList[4].uom_code.Value);
               centerNorthing = Length.FromEpsgUom(this.ParameterList[5].parameter_value.Value, this.ParameterList[5].uom_code.Value);
          }

          /// <summary>
          /// Pairs each parameter name with the text of its converted value, in the same order the
          /// constructor reads them.
          /// </summary>
          public override List<string> ParameterStringList
          {
               get
               {
                    return new List<string>
               {
                    $"{this.ParameterList[0].parameter_name} {centerLat.ToString()}",
                    $"{this.ParameterList[1].parameter_name} {centerLonFromPrimeMeridian.ToString()}",
                    $"{this.ParameterList[2].parameter_name} {initialLineAzimuth.ToString()}",
                    $"{this.ParameterList[3].parameter_name} {scaleFactor.ToString()}",
                    $"{this.ParameterList[4].parameter_name} {centerEasting.ToString()}",
                    $"{this.ParameterList[5].parameter_name} {centerNorthing.ToString()}"
               };
               }
          }

          // Function to calculate projection constants from the projection parameters
          // The resulting projection constants are stored as class variables
          public void ProjectionConstants()
          {
               // e is taken as the root of the ellipsoid's e², and eSquared is then recomputed
               // from it.
               e = Math.Sqrt(this.Ellipsoid.ESquared);
               eSquared = e * e;
               a = this.Ellipsoid.SemiMajorAxis.Metres;
               PI = Math.PI;

               double sinLat = Math.Sin(centerLat.Radians);
               double cosLat = Math.Cos(centerLat.Radians);
               // B stretches longitude onto the conformal sphere. At a centre latitude of 0 it is
               // 1/sqrt(1 − e²), about 1.0034 for e² = 0.0067; at a pole it is exactly 1.
               B = Math.Sqrt(1 + (eSquared * Math.Pow(cosLat, 4)) / (1 - eSquared));
               // phiS is the centre latitude on the sphere; since B ≥ 1, the argument of Asin
               // stays within [−1, 1].
               phiS = Math.Asin(sinLat / B);
               // R is the geometric mean of the meridian and prime-vertical radii at the centre
               // latitude, times the scale factor, and it sizes every easting and northing.
               R = a * scaleFactor.Value * (Math.Sqrt(1 - eSquared) / (1 - eSquared * sinLat * sinLat));
               // C offsets the isometric latitude so that the centre latitude lands exactly on
               // phiS: in Forward, lat = centerLat gives psi = ln tan(π/4 + phiS/2).
               C = Math.Log(Math.Tan(Math.PI / 4 + phiS / 2)) - B * Math.Log(Math.Tan(Math.PI / 4 + centerLat.Radians / 2) * Math.Pow((1 - e * sinLat) / (1 + e * sinLat), e / 2));

               // Set last, so the flag is only true once every constant above has a value.
               zoneConstantsComputed = true;
          }

          public override Coordinate Forward(Coordinate value)
          {
               // Callers must pass a Geographic2D; any other type leaves gdz null, and the Lat
               // access below throws.
               Geographic2D gdz = value as Geographic2D;
               if (!zoneConstantsComputed)
               {
                    ProjectionConstants();
               }

               double lat = gdz.Lat.Radians;
               double lon = gdz.Lon.Radians;

               double sinLat = Math.Sin(lat);

               // Longitude from the centre, stretched by B onto the sphere.
               double lambda = B * (lon - centerLonFromPrimeMeridian.Radians);

               double psi = C + B * Math.Log(Math.Tan(Math.PI / 4 + lat / 2) * Math.Pow((1 - e * sinLat) / (1 + e * sinLat), e / 2));

               // Inverse of the isometric-latitude map, giving the latitude on the conformal
               // sphere.
               double psib = 2 * Math.Atan(Math.Pow(Math.E, psi)) - Math.PI / 2;
               // psib1 to psib3 are the point's direction cosines after the sphere is rotated by
               // phiS about the east axis. At the centre itself, psib = phiS and lambda = 0, so
               // psib1 = 1 and psib2 = psib3 = 0. That later gives eta = 0, and east and north
               // equal to the centre offsets.
               double psib1 = Math.Cos(psib) * Math.Cos(lambda) * Math.Cos(phiS) + Math.Sin(psib) * Math.Sin(phiS);
               double psib2 = Math.Cos(psib) * Math.Cos(lambda) * Math.Sin(phiS) - Math.Sin(psib) * Math.Cos(phiS);
               double psib3 = Math.Cos(psib) * Math.Sin(lambda);

               double pzeta = Math.Sqrt(Math.Pow(psib1, 2) + Math.Pow(psib2, 2));
               double pzetaBar = 0;
               double psiBar = 0;

               // pzeta is zero only when the point sits on the rotated sphere's pole, where the
               // half-angle formula would divide 0 by 0. The longitude is then taken as 0 and the
               // latitude as ±π/2 by the sign of psib3, or 0 if psib3 is also 0.
               if (pzeta != 0)
               {
                    // Half-angle form of the angle of (psib1, psib2), which needs no separate
                    // quadrant test.
                    pzetaBar = 2 * Math.Atan(psib2 / (psib1 + pzeta));
                    psiBar = Math.Atan(psib3 / pzeta);
               }
               else
               {
                    pzetaBar = 0;
                    psiBar = (Math.PI / 2) * Math.Sign(psib3);
               }

               // Complex Mercator coordinate on the rotated sphere: the real part is the negated
               // oblique longitude and the imaginary part is the isometric latitude of psiBar.
               Complex eta = new Complex(-pzetaBar, Math.Log(Math.Tan(Math.PI / 4 + psiBar / 2)));
               // U carries the azimuth: at 0° it is 0, so uv = eta; at 90° it is 1/6 with no
               // imaginary part.
               Complex U = new Complex((1 - Math.Cos(2 * initialLineAzimuth.Radians)) / 12, Math.Sin(2 * initialLineAzimuth.Radians) / 12);
               Complex uv = eta + (U * Complex.Pow(eta, 3));
               // The imaginary part becomes easting and the real part northing, both scaled by R
               // and shifted by the centre offsets.
               double east = R * uv.Imaginary + centerEasting.Metres;
               double north = R * uv.Real + centerNorthing.Metres;

               Length e_0 = Length.FromMetres(east);
               Length n_0 = Length.FromMetres(north);

               // Each output takes the unit of its matching centre parameter.
               return new Projected2D
               {
                    Northing = n_0.ToUnitType(centerNorthing.Units),
                    Easting = e_0.ToUnitType(centerEasting.Units)
               };
          }

          public override Coordinate Reverse(Coordinate value)
          {
               // Requires a Projected2D; any other type leaves pz null.
               Projected2D pz = value as Projected2D;
               if (!zoneConstantsComputed)
               {
                    ProjectionConstants();
               }

               double easting = (pz.Easting - centerEasting).Metres;
               double northing = (pz.Northing - centerNorthing).Metres;

               double PI = Math.PI;

               Complex U = new Complex((1 - Math.Cos(2 * initialLineAzimuth.Radians)) / 12, Math.Sin(2 * initialLineAzimuth.Radians) / 12);
               // Mirrors Forward: northing/R is the real part and easting/R the imaginary part.
               Complex uv = new Complex(northing / R, easting / R);

               ///use Newton-Ralphson method to converge the value of zeta(wt + i x), 
               ///which must be done iteratively because of the lack of an inverse to zetac.

               Complex eta = uv == Complex.Zero ? uv : uv / (uv + U * Complex.Pow(uv, 3));
               Complex diff = new Complex();
               do
               {
                    // Newton step for f(eta) = eta + U·eta³ − uv, since eta − f/f′ simplifies to
                    // (uv + 2U·eta³)/(1 + 3U·eta²). A zero uv starts at eta = 0 and stays there.
                    eta = (uv + 2 * U * Complex.Pow(eta, 3)) / (3 * U * eta * eta + 1);
                    // Residual of the forward cubic; the loop has no iteration cap and ends only
                    // when the residual's real part is at most 1e-11.
                    diff = uv - eta - U * Complex.Pow(eta, 3);
               }
               while (Math.Abs(diff.Real) > 0.00000000001);

               // pzeta removes the sign flip Forward put on the real part, and psiBar inverts the
               // isometric latitude.
               double pzeta = -1 * eta.Real;
               double psiBar = 2 * Math.Atan(Math.Pow(Math.E, eta.Imaginary)) - PI / 2;

               // Direction cosines back on the unrotated sphere. At uv = 0 they are (cos phiS, 0,
               // sin phiS), which gives pzetaBar = 0 and psiBarBar = phiS.
               double psib1 = Math.Cos(psiBar) * Math.Cos(pzeta) * Math.Cos(phiS) + Math.Cos(psiBar) * Math.Sin(pzeta) * Math.Sin(phiS);
               double psib2 = Math.Sin(psiBar);
               double psib3 = Math.Cos(psiBar) * Math.Cos(pzeta) * Math.Sin(phiS) - Math.Cos(psiBar) * Math.Sin(pzeta) * Math.Cos(phiS);
               double npzeta = Math.Sqrt(Math.Pow(psib1, 2) + Math.Pow(psib2, 2));
               double pzetaBar = 0.0;
               double psiBarBar = 0.0;
               // Same pole guard as in Forward.
               if (npzeta != 0)
               {
                    pzetaBar = 2 * Math.Atan(psib2 / (psib1 + npzeta));
                    psiBarBar = Math.Atan(psib3 / npzeta);
               }
               else
               {
                    pzetaBar = 0;
                    psiBarBar = PI / 2 * Math.Sign(psib3);
               }

               // Dividing by B undoes the longitude stretch applied in Forward.
               double lambda = centerLonFromPrimeMeridian.Radians + pzetaBar / B;
               // Removes C and the B scaling to recover the ellipsoid's isometric latitude.
               double psi = ((Math.Log(Math.Tan(PI / 4 + psiBarBar / 2))) - C) / B;

               // Spherical first guess, refined below.
               double psib = 2 * Math.Atan(Math.Pow(Math.E, psi)) - PI / 2;
               double latTemp = psib;

               // Fixed-point iteration lat = 2·atan(((1 + e sin lat)/(1 − e sin lat))^(e/2)·e^psi)
               // − π/2. It stops when a step changes lat by at most 1e-11 rad, and at uv = 0 it
               // settles on centerLat.
               do
               {
                    latTemp = psib;
                    psib = 2 * Math.Atan(
                              Math.Pow((1 + e * Math.Sin(latTemp)) / (1 - e * Math.Sin(latTemp)), e / 2)
                              * Math.Pow(Math.E, psi)) - PI / 2;
               } while (Math.Abs(psib - latTemp) > 0.00000000001);

               return new Geographic2D
               {
                    Lat = Latitude.FromRadians(psib),
                    Lon = Longitude.FromRadians(lambda)
               };
          }
     }
}
