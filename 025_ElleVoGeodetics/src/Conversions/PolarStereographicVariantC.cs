/*
 * Converts between geographic coordinates and easting and northing on a polar stereographic
 * projection. Here the false easting and northing sit where the origin meridian crosses the origin
 * latitude, not at the pole. The constructor reads origin latitude, origin longitude, false
 * easting and false northing from ParameterList slots 0 to 3. Forward and Reverse share rhoF, tF,
 * e, a and latF, which ComputeZoneConstants caches on first use. Reverse turns the planar distance
 * from the pole back into t, then into conformal latitude chi, then into latitude through a
 * series.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;

namespace ElleVo.Geodetics.Conversions
{
    public class PolarStereographicVariantC : MapProjection
    {
        /// <summary>
        /// Needs at least four slots, each with a value and a unit code; otherwise indexing or
        /// Nullable.Value throws.
        /// </summary>
        public PolarStereographicVariantC(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9830;

            originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            falseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            falseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
        }


        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D geogVal = value as Geographic2D;

            double phi = geogVal.Lat.Radians;
            double lam = geogVal.Lon.Radians;

            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }

            double t = 0;// EPSGM: R.C. (1-21):

            // A negative origin latitude selects the south-pole form of t.
            if (latF < 0)
            {
                //South pole
                t = Math.Tan(Math.PI / 4 + phi / 2) / Math.Pow((1 + e * Math.Sin(phi)) / (1 - e * Math.Sin(phi)), e / 2);
            }
            else
            {
                //North pole
                t = Math.Tan(Math.PI / 4 - phi / 2) * Math.Pow((1 + e * Math.Sin(phi)) / (1 - e * Math.Sin(phi)), e / 2);
            }

            // Scales rhoF by t/tF, so rho equals rhoF at the origin latitude and 0 at the pole,
            // where t is 0.
            double rho = rhoF * t / tF;

            Length easting = Length.FromMetres(falseEasting.Metres + rho * Math.Sin(lam - originLon.Radians));
            Length northing;

            // The pole lies rhoF from the false northing: at FN + rhoF for the north pole and FN −
            // rhoF for the south. Example: a northern point on the origin meridian at the origin
            // latitude gets FN + rhoF − rhoF = FN.
            if (latF < 0)
            {
                //South pole
                northing = Length.FromMetres((falseNorthing.Metres - rhoF) + rho * Math.Cos(lam - originLon.Radians));
            }
            else
            {
                //North pole
                northing = Length.FromMetres((falseNorthing.Metres + rhoF) - rho * Math.Cos(lam - originLon.Radians));
            }

            // Both outputs are in metres, whatever the false-origin units are.
            return new Projected2D { Northing = northing, Easting = easting };
        }


        public override Coordinate Reverse(Coordinate value)
        {
            // Any input other than a Projected2D becomes null and throws NullReferenceException.
            Projected2D proj2D = value as Projected2D;

            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }

            double deltaE = (proj2D.Easting - falseEasting).Metres;
            double deltaN = (proj2D.Northing - falseNorthing).Metres;

            double t_ = 0;
            double chi = 0;
            double phi = 0;
            double lambda = 0;

            // t_ is the distance to the pole point, which sits rhoF from the false northing,
            // scaled by tF/rhoF; this inverts Forward's rho = rhoF·t/tF.
            if (latF < 0)
            {
                //South pole
                t_ = Math.Sqrt(deltaE * deltaE + Math.Pow(deltaN + rhoF, 2)) * tF / rhoF;
                chi = 2 * Math.Atan(t_) - Math.PI / 2;
            }
            else
            {
                //North pole
                t_ = Math.Sqrt(deltaE * deltaE + Math.Pow(deltaN - rhoF, 2)) * tF / rhoF;
                chi = Math.PI / 2 - 2 * Math.Atan(t_);
            }

            // A point with no easting offset takes the origin longitude, or the meridian opposite it
            // when it lies beyond the pole, without calling Atan2.
            if (proj2D.Easting == falseEasting)
            {
                // With no easting offset, the sign of the northing offset from the pole picks the
                // origin longitude or the opposite meridian. Example: at the north pole with
                // deltaN = 0, rhoF − 0 is positive, so the origin longitude is used.
                lambda = originLon.Radians + (((originLat < 0) ? deltaN + rhoF : rhoF - deltaN) < 0 ? Math.PI : 0);
            }
            else if (originLat < 0)
            {
                lambda = originLon.Radians + Math.Atan2(deltaE, deltaN + rhoF);
            }
            else
            {
                // The north case measures the northing from the pole downward: (FN − N) + rhoF.
                lambda = originLon.Radians + Math.Atan2(deltaE, (falseNorthing - proj2D.Northing).Metres + rhoF);
            }

            // Uses the same conformal-to-geodetic latitude series as Variant B.
            phi = chi + ((Math.Pow(e, 2) / 2 + 5 * Math.Pow(e, 4) / 24 + Math.Pow(e, 6) / 12 + 13 * Math.Pow(e, 8) / 360) * Math.Sin(2 * chi))
            + ((7 * Math.Pow(e, 4) / 48 + 29 * Math.Pow(e, 6) / 240 + 811 * Math.Pow(e, 8) / 11520) * Math.Sin(4 * chi))
            + ((7 * Math.Pow(e, 6) / 120 + 81 * Math.Pow(e, 8) / 1120) * Math.Sin(6 * chi))
            + (4279 * Math.Pow(e, 8) / 161280) * Math.Sin(8 * chi);

            return new Geographic2D { Lat = Latitude.FromRadians(phi), Lon = Longitude.FromRadians(lambda) };
        }

        /// <summary>
        /// Caches e, a, latF and tF at the origin latitude, and sets rhoF = a·m, the distance from
        /// the pole to the origin latitude.
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            latF = originLat.Radians;

            tF = 0;

            if (latF < 0)
            {
                //South pole
                tF = Math.Tan(Math.PI / 4 + latF / 2) / Math.Pow((1 + e * Math.Sin(latF)) / (1 - e * Math.Sin(latF)), e / 2);
            }
            else
            {
                //North pole
                tF = Math.Tan(Math.PI / 4 - latF / 2) * Math.Pow((1 + e * Math.Sin(latF)) / (1 - e * Math.Sin(latF)), e / 2);
            }

            double m = Math.Cos(latF) / Math.Sqrt(1 - e * e * Math.Pow(Math.Sin(latF), 2));//EPSGM: R.C.R. (15-1)

            rhoF = m * a; //EPSGM: R.C.R. (21-1):

            zoneConstantsComputed = true;
        }

        Latitude originLat;
        Longitude originLon;
        Length falseEasting;
        Length falseNorthing;

        /// <summary>
        /// Set only by ComputeZoneConstants; nothing in this class clears it.
        /// </summary>
        bool zoneConstantsComputed = false;
        double rhoF;
        double tF;
        double e;
        double a;

        double latF;
    }
}
