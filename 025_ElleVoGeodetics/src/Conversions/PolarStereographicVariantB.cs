/*
 * Converts between geographic coordinates and easting and northing on a polar stereographic
 * projection about the pole on the same side as the origin latitude. The scale factor k0 is
 * derived from that latitude instead of being supplied. The constructor reads origin latitude,
 * origin longitude, false easting and false northing from ParameterList slots 0 to 3. Forward and
 * Reverse call ComputeZoneConstants on first use, which caches e, a, latF and k0. Forward works in
 * closed form, while Reverse recovers conformal latitude and then geodetic latitude through a
 * series in e.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;

namespace ElleVo.Geodetics.Conversions
{
    public class PolarStereographicVariantB : MapProjection
    {
        /// <summary>
        /// Needs at least four slots, each with a value and a unit code; otherwise indexing or
        /// Nullable.Value throws.
        /// </summary>
        public PolarStereographicVariantB(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9829;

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
            double rho = 0;//EPSGM: R.C.R. (3-1): 
            Length easting;
            Length northing = Length.FromMetres(0);

            // A negative origin latitude selects the south pole. At the pole itself t is 0, so rho
            // is 0 and the point lands on the false easting and northing.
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

            // rho is the distance from the pole. With k0 from ComputeZoneConstants, the 2t and
            // square-root factors cancel at the origin latitude, so rho there equals a·m.
            rho = 2 * a * t * k0 / Math.Sqrt(Math.Pow(1 + e, 1 + e) * Math.Pow(1 - e, 1 - e));

            // The cosine term is added about the south pole and subtracted about the north pole.
            // As a result, the origin meridian runs up from the south pole and down from the north
            // pole.
            if (latF < 0)
            {
                //South pole
                northing = Length.FromMetres(falseNorthing.Metres + rho * Math.Cos(lam - originLon.Radians));
            }
            else
            {
                //North pole
                northing = Length.FromMetres(falseNorthing.Metres - rho * Math.Cos(lam - originLon.Radians));
            }

            // The easting offset is rho·sin of the longitude difference for both poles; both
            // outputs are in metres.
            easting = Length.FromMetres(falseEasting.Metres + rho * Math.Sin(lam - originLon.Radians));

            return new Projected2D { Northing = northing, Easting = easting };
        }


        /// <summary>
        /// Any input other than a Projected2D becomes null and throws NullReferenceException.
        /// </summary>
        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D proj2D = value as Projected2D;

            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }

            double deltaE = (proj2D.Easting - falseEasting).Metres;
            double deltaN = (proj2D.Northing - falseNorthing).Metres;

            // Despite its name, rho here is Forward's t, recovered from the planar distance by
            // undoing the 2·a·k0 scale.
            double rho = Math.Sqrt(deltaE * deltaE + deltaN * deltaN) * Math.Sqrt(Math.Pow(1 + e, 1 + e) * Math.Pow(1 - e, 1 - e)) / (2 * a * k0); //EPSGM:B.R.C. (35-1)
            double chi = 0;
            double phi = 0;
            double lambda = 0;

            // The pole is chosen by the sign of the origin latitude, and chi is the conformal
            // latitude obtained from t through 2·atan(t).
            if (originLat < 0)
            {
                //South pole
                chi = 2 * Math.Atan(rho) - Math.PI / 2;
            }
            else
            {
                //North pole
                chi = Math.PI / 2 - 2 * Math.Atan(rho);
            }

            // A point with no easting offset takes the origin longitude, or the meridian opposite it
            // when it lies beyond the pole, without calling Atan2.
            if (proj2D.Easting == falseEasting)
            {
                // Example for the north pole: deltaN = −1000 gives −deltaN = 1000, which is not
                // negative, so lambda is the origin longitude. deltaN = +1000 adds π, giving the
                // opposite meridian.
                lambda = originLon.Radians + (((originLat < 0) ? deltaN : -deltaN) < 0 ? Math.PI : 0);
            }
            else if (originLat < 0)
            {
                lambda = originLon.Radians + Math.Atan2(deltaE, deltaN);
            }
            else
            {
                // For the north pole the northing difference is reversed (FN − N) to match
                // Forward's subtraction.
                lambda = originLon.Radians + Math.Atan2(deltaE, (falseNorthing - proj2D.Northing).Metres);
            }

            // A series in even powers of e, up to e⁸, turns conformal latitude into geodetic
            // latitude; with e = 0, phi equals chi.
            phi = chi + ((Math.Pow(e, 2) / 2 + 5 * Math.Pow(e, 4) / 24 + Math.Pow(e, 6) / 12 + 13 * Math.Pow(e, 8) / 360) * Math.Sin(2 * chi))
            + ((7 * Math.Pow(e, 4) / 48 + 29 * Math.Pow(e, 6) / 240 + 811 * Math.Pow(e, 8) / 11520) * Math.Sin(4 * chi))
            + ((7 * Math.Pow(e, 6) / 120 + 81 * Math.Pow(e, 8) / 1120) * Math.Sin(6 * chi))
            + (4279 * Math.Pow(e, 8) / 161280) * Math.Sin(8 * chi);

            return new Geographic2D { Lat = Latitude.FromRadians(phi), Lon = Longitude.FromRadians(lambda) };
        }

        /// <summary>
        /// Caches the ellipsoid terms and derives k0 = m·sqrt((1+e)^(1+e)·(1−e)^(1−e))/(2t) at the
        /// origin latitude.
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            a = Ellipsoid.SemiMajorAxis.Metres;
            latF = originLat.Radians;

            double t = 0;

            if (latF < 0)
            {
                //South pole
                t = Math.Tan(Math.PI / 4 + latF / 2) / Math.Pow((1 + e * Math.Sin(latF)) / (1 - e * Math.Sin(latF)), e / 2);
            }
            else
            {
                //North pole
                t = Math.Tan(Math.PI / 4 - latF / 2) * Math.Pow((1 + e * Math.Sin(latF)) / (1 - e * Math.Sin(latF)), e / 2);
            }

            double m = Math.Cos(latF) / Math.Sqrt(1 - e * e * Math.Pow(Math.Sin(latF), 2));//EPSGM: R.C.R. (15-1)

            k0 = m * Math.Sqrt(Math.Pow(1 + e, 1 + e) * Math.Pow(1 - e, 1 - e)) / (2 * t); //EPSGM: R.C.R. (15-2):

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
        double k0;
        double e;
        double a;

        double latF;
    }
}
