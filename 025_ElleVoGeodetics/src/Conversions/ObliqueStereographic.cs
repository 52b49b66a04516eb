/*
 * Converts between geodetic coordinates and an oblique stereographic grid. It first maps the
 * ellipsoid conformally onto a sphere, then projects that sphere stereographically about the
 * origin. The constructor reads five parameters by position: origin latitude and longitude, scale
 * factor, false easting and false northing. Forward and Reverse each rebuild the sphere constants
 * R, n, c and chi0 from the ellipsoid and keep no shared state beyond the stored parameters.
 * Reverse inverts the stereographic step in closed form and reaches geodetic latitude by
 * iteration.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using System.Data.Entity;

namespace ElleVo.Geodetics.Conversions
{
     public class ObliqueStereographic : MapProjection
     {
          private Latitude originLat;
          private Longitude originLon;
          private Scale scaleFactor;
          private Length falseEasting;
          private Length falseNorthing;


          public ObliqueStereographic(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
          {
               // Method code this instance reports.
               coord_op_method_code = 9809;

               originLat = Latitude.FromEpsgUom(this.ParameterList[0].parameter_value.Value, this.ParameterList[0].uom_code.Value);
               originLon = Longitude.FromEpsgUom(this.ParameterList[1].parameter_value.Value, this.ParameterList[1].uom_code.Value);
               scaleFactor = Scale.FromEpsgUom(this.ParameterList[2].parameter_value.Value, this.ParameterList[2].uom_code.Value);
               falseEasting = Length.FromEpsgUom(this.ParameterList[3].parameter_value.Value, this.ParameterList[3].uom_code.Value);
               falseNorthing = Length.FromEpsgUom(this.ParameterList[4].parameter_value.Value, this.ParameterList[4].uom_code.Value);
          }

          public override Coordinate Forward(Coordinate value)
          {
               // Requires a Geographic2D; any other type leaves gdz null, and the Lat access below
               // throws.
               Geographic2D gdz = value as Geographic2D;

               double lat = gdz.Lat.Radians;
               double lon = gdz.Lon.Radians;

               double e = Math.Sqrt(this.Ellipsoid.ESquared);
               double eSquared = e * e;
               double a = this.Ellipsoid.SemiMajorAxis.Metres;
               // rho0 and nu0 are the meridian and prime-vertical radii at the origin, and R is
               // their geometric mean, the radius of the conformal sphere.
               double rho0 = a * (1 - eSquared) / Math.Sqrt(Math.Pow(1 - eSquared * Math.Pow(Math.Sin(originLat.Radians), 2), 3));
               double nu0 = a / Math.Sqrt(1 - eSquared * Math.Pow(Math.Sin(originLat.Radians), 2));
               double R = Math.Sqrt(rho0 * nu0);
               // n stretches longitude onto the sphere; it is 1 at a pole.
               double n = Math.Sqrt(1 + ((eSquared * Math.Pow(Math.Cos(originLat.Radians), 4)) / (1 - eSquared)));
               double s1 = (1 + Math.Sin(originLat.Radians)) / (1 - Math.Sin(originLat.Radians));
               double s2 = (1 - e * Math.Sin(originLat.Radians)) / (1 + e * Math.Sin(originLat.Radians));
               double w1 = Math.Pow(s1 * Math.Pow(s2, e), n);
               double sinXi0 = (w1 - 1) / (w1 + 1);
               // c rescales w1 into w2, from which chi0, the origin's latitude on the sphere,
               // follows.
               double c = (n + Math.Sin(originLat.Radians)) * (1 - sinXi0) / ((n - Math.Sin(originLat.Radians)) * (1 + sinXi0));
               double w2 = c * w1;
               double chi0 = Math.Asin((w2 - 1) / (w2 + 1));
               double latTemp = lat;
               double lonTemp = lon;
               // The same steps for the input point, now with c applied: at the origin, w1p equals
               // w2, so chi equals chi0.
               double s1p = (1 + Math.Sin(latTemp)) / (1 - Math.Sin(latTemp));
               double s2p = (1 - e * Math.Sin(latTemp)) / (1 + e * Math.Sin(latTemp));
               double w1p = c * Math.Pow(s1p * Math.Pow(s2p, e), n);
               double sinXip = (w1p - 1) / (w1p + 1);
               double lambda0 = originLon.Radians;
               double deltaLambda = lonTemp - lambda0;
               // lambda − lambda0 equals n·deltaLambda, the longitude difference on the sphere.
               double lambda = n * deltaLambda + lambda0;
               double chi = Math.Asin(sinXip);
               // B is 1 plus the cosine of the angle between the point and the origin on the
               // sphere: 2 at the origin and 0 at its antipode, where east and north are
               // undefined.
               double B = 1 + (Math.Sin(chi) * Math.Sin(chi0)) + (Math.Cos(chi) * Math.Cos(chi0) * Math.Cos(lambda - lambda0));
               // At the origin, deltaLambda is 0 and B is 2, so east and north both come out 0 and
               // only the false offsets remain.
               double east = 2 * R * scaleFactor.Value * Math.Cos(chi) * Math.Sin(lambda - lambda0) / B;
               double north = 2 * R * scaleFactor.Value * ((Math.Sin(chi) * Math.Cos(chi0)) - (Math.Cos(chi) * Math.Sin(chi0) * Math.Cos(lambda - lambda0))) / B;

               // The offsets are added as Length values, then converted to the false offsets'
               // units.
               Length e_0 = Length.FromMetres(east) + falseEasting;
               Length n_0 = Length.FromMetres(north) + falseNorthing;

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

               double easting = (pz.Easting - falseEasting).Metres;
               double northing = (pz.Northing - falseNorthing).Metres;
               // Sphere constants rebuilt exactly as in Forward.
               double e = Math.Sqrt(this.Ellipsoid.ESquared);
               double eSquared = e * e;
               double a = this.Ellipsoid.SemiMajorAxis.Metres;

               double rho0 = a * (1 - eSquared) / Math.Sqrt(Math.Pow(1 - eSquared * Math.Pow(Math.Sin(originLat.Radians), 2), 3));
               double nu0 = a / Math.Sqrt(1 - eSquared * Math.Pow(Math.Sin(originLat.Radians), 2));
               double R = Math.Sqrt(rho0 * nu0);
               double n = Math.Sqrt(1 + ((eSquared * Math.Pow(Math.Cos(originLat.Radians), 4)) / (1 - eSquared)));
               double s1 = (1 + Math.Sin(originLat.Radians)) / (1 - Math.Sin(originLat.Radians));//S1
               double s2 = (1 - e * Math.Sin(originLat.Radians)) / (1 + e * Math.Sin(originLat.Radians));//S2
               double w1 = Math.Pow(s1 * Math.Pow(s2, e), n);
               double sinXi0 = (w1 - 1) / (w1 + 1);
               double c = (n + Math.Sin(originLat.Radians)) * (1 - sinXi0) / ((n - Math.Sin(originLat.Radians)) * (1 + sinXi0));
               double w2 = c * w1;//W2
               double chi0 = Math.Asin((w2 - 1) / (w2 + 1));
               // g and h feed the angles i and j. At easting = northing = 0, both i and j are 0,
               // which gives chi = chi0 and lambda equal to the origin longitude.
               double g = 2 * R * scaleFactor.Value * Math.Tan(Math.PI / 4 - chi0 / 2);//G
               double h = 4 * R * scaleFactor.Value * Math.Tan(chi0) + g;//H
               double i = Math.Atan(easting / (h + northing));
               double j = Math.Atan(easting / (g - northing)) - i;
               double chi = chi0 + 2 * Math.Atan((northing - easting * Math.Tan(j / 2)) / (2 * R * scaleFactor.Value));
               // The two origin-longitude terms in the bracket cancel, so lambda = (j + 2i)/n +
               // origin longitude.
               double lambda = (j + 2 * i + originLon.Radians - originLon.Radians) / n + originLon.Radians;
               // psi is the isometric latitude for chi with the c factor removed and the n stretch
               // undone; the next line turns it into a spherical first guess.
               double psi = 0.5 * Math.Log((1 + Math.Sin(chi)) / (c * (1 - Math.Sin(chi)))) / n;
               double latTemp = 2 * Math.Atan(Math.Pow(Math.E, psi)) - Math.PI / 2;
               int sign = 0;
               double lat = 0.0;
               // Newton-style refinement of latitude against psi. The first pass starts from the
               // first guess and later passes from the previous result. The loop ends when a step
               // moves lat by at most 2e-10 rad, with no iteration cap.
               do
               {
                    if (sign != 0)
                         latTemp = lat;
                    lat = latTemp - (Math.Log(Math.Tan(latTemp / 2 + Math.PI / 4) * Math.Pow((1 - e * Math.Sin(latTemp)) / (1 + e * Math.Sin(latTemp)), e / 2)) - psi) * (Math.Cos(latTemp) * (1 - (eSquared * Math.Pow(Math.Sin(latTemp), 2))) / (1 - eSquared));
                    sign = 1;
               } while (Math.Abs(lat - latTemp) > 0.0000000002);

               return new Geographic2D
               {
                    Lat = Latitude.FromRadians(lat),
                    Lon = Longitude.FromRadians(lambda)
               };
          }
     }
}
