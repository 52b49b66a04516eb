/*
 * Converts between geodetic coordinates and a stereographic grid centred on a pole. It uses the
 * south-pole formulas when the origin latitude is negative and the north-pole formulas otherwise.
 * The constructor reads five parameters by position into the origin, the scale factor and the
 * false offsets. Forward returns easting and northing in metres. Reverse inverts the radial
 * distance to a conformal latitude and converts it to geodetic latitude with a series, so neither
 * direction iterates.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using System.Data.Entity;

namespace ElleVo.Geodetics.Conversions
{
     public class PolarStereographicVariantA : MapProjection
     {
          private Latitude originLat;
          private Longitude originLon;
          private Scale scaleFactor;
          private Length falseEasting;
          private Length falseNorthing;
          public PolarStereographicVariantA(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
          {
               // Method code this instance reports.
               coord_op_method_code = 9810;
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
               double a = this.Ellipsoid.SemiMajorAxis.Metres;
               double t = 0.0;
               double rho = 0.0;

               Length N = Length.FromMetres(0);
               // t falls to 0 at the pole the grid is centred on, so that pole maps exactly to the
               // false origin.
               if (originLat < 0)
               {
                    t = Math.Tan(Math.PI / 4 + lat / 2) / Math.Pow((1 + e * Math.Sin(lat)) / (1 - e * Math.Sin(lat)), e / 2);
               }
               else
               {
                    t = Math.Tan(Math.PI / 4 - lat / 2) * Math.Pow((1 + e * Math.Sin(lat)) / (1 - e * Math.Sin(lat)), e / 2);
               }

               // rho is the grid distance from the pole and is proportional to t.
               rho = (2 * a * t * scaleFactor.Value) / Math.Sqrt(Math.Pow(1 + e, 1 + e) * Math.Pow(1 - e, 1 - e));

               // On the origin meridian, a north-case point lies at falseNorthing − rho and a
               // south-case point at falseNorthing + rho.
               if (originLat < 0)
               {
                    N = Length.FromMetres(falseNorthing.Metres + rho * Math.Cos(lon - originLon.Radians));
               }
               else
               {
                    N = Length.FromMetres(falseNorthing.Metres - rho * Math.Cos(lon - originLon.Radians));
               }

               // The false easting is converted to metres, and the Length is returned in metres.
               Length E = Length.FromMetres(falseEasting.Metres + rho * Math.Sin(lon - originLon.Radians));

               return new Projected2D
               {
                    Northing = N,
                    Easting = E
               };
          }

          public override Coordinate Reverse(Coordinate value)
          {
               // Requires a Projected2D; any other type leaves pz null.
               Projected2D pz = value as Projected2D;

               double easting = (pz.Easting - falseEasting).Metres;
               double northing = (pz.Northing - falseNorthing).Metres;
               double e = Math.Sqrt(this.Ellipsoid.ESquared);
               double eSquared = e * e;
               double a = this.Ellipsoid.SemiMajorAxis.Metres;

               // t is recovered from the radial distance sqrt(easting² + northing²) by inverting
               // Forward's rho.
               double t = (Math.Sqrt(easting * easting + northing * northing) * Math.Sqrt(Math.Pow(1 + e, 1 + e) * Math.Pow(1 - e, 1 - e))) / (2 * a * scaleFactor.Value);

               double latTemp = 0.0;
               double chi = 0.0;
               double lonTemp = 0.0;
               // chi is the conformal latitude; t = 0 gives π/2 in the north case and −π/2 in the
               // south case.
               if (originLat < 0)
               {
                    chi = 2 * Math.Atan(t) - Math.PI / 2;
               }
               else
               {
                    chi = Math.PI / 2 - 2 * Math.Atan(t);
               }

               // On the central meridian Atan2 returns +/-pi when the point lies past the pole in
               // the north case, so the longitude is set directly from the side of the pole.
               if (pz.Easting == falseEasting)
               {
                    lonTemp = originLon.Radians;
                    // Exact equality selects this branch only when the easting matches the false
                    // easting exactly. A point beyond the pole (positive northing in the north
                    // case, negative in the south) gets the origin longitude plus π.
                    if (originLat < 0 ? northing < 0 : northing > 0)
                    {
                         lonTemp = originLon.Radians + Math.PI;
                    }
               }
               else
               {
                    if (originLat < 0)
                    {
                         lonTemp = originLon.Radians + Math.Atan2(easting, northing);
                    }
                    else
                    {
                         // The north case measures the angle against falseNorthing minus the
                         // northing, the direction opposite to the south case.
                         lonTemp = originLon.Radians + Math.Atan2(easting, (falseNorthing - pz.Northing).Metres);
                    }
               }

               // A series in e² through e⁸ converts conformal latitude to geodetic latitude. At
               // chi = ±π/2 every sine term vanishes, so the pole returns ±π/2.
               latTemp = chi + (eSquared / 2 + 5 * Math.Pow(e, 4) / 24 + Math.Pow(e, 6) / 12 +
                        13 * Math.Pow(e, 8) / 360) * Math.Sin(2 * chi) + (7 * Math.Pow(e, 4) / 48 + 29 * Math.Pow(e, 6) / 240 +
                        811 * Math.Pow(e, 8) / 11520) * Math.Sin(4 * chi) + (7 * Math.Pow(e, 6) / 120 + 81 * Math.Pow(e, 8) / 1120) *
                        Math.Sin(6 * chi) + (4279 * Math.Pow(e, 8) / 161280) * Math.Sin(8 * chi);

               return new Geographic2D
               {
                    Lat = Latitude.FromRadians(latTemp),
                    Lon = Longitude.FromRadians(lonTemp)
               };
          }
     }
}
