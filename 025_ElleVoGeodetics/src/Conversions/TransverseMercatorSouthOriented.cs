/*
 * Projects latitude and longitude to a Transverse Mercator grid whose axes run west and south, and
 * back. It reuses the ellipsoid, scale factor, origin latitude, central meridian and false origin
 * held by the TransverseMercator base. Forward evaluates the usual series for x and y, then
 * subtracts both from the false easting and northing. Reverse undoes this by negating the easting
 * offset and subtracting the scaled northing offset from the meridian arc to the origin.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{
    public class TransverseMercatorSouthOriented : TransverseMercator
    {
        public TransverseMercatorSouthOriented(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9808;
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D wgsCoord = value as Geographic2D;

            double a = Ellipsoid.SemiMajorAxis.Metres;
            double eSquared = Ellipsoid.ESquared;
            double ePrimeSquared = Ellipsoid.EPrimeSquared;
            // Despite its name, longPrime holds the input latitude in radians. It is reused for
            // the origin latitude further down.
            double longPrime = wgsCoord.Lat.Radians;
            // v is the prime-vertical radius of curvature at the point's latitude.
            double v = a / Math.Sqrt(1 - eSquared * Math.Sin(wgsCoord.Lat.Radians) * Math.Sin(wgsCoord.Lat.Radians));
            // t2 is tan²φ and n2 is e'²cos²φ, the terms the series below expand in.
            double t2 = Math.Tan(longPrime) * Math.Tan(longPrime);
            double n2 = ePrimeSquared * Math.Cos(longPrime) * Math.Cos(longPrime);

            // Longitude difference from the central meridian in radians, scaled by cos φ.
            double lambda = Math.Cos(longPrime) * (wgsCoord.Lon - CentralMeridian).Radians;

            // Easting offset as a fifth-order series, scaled by the scale factor as a plain ratio.
            Length x = Length.FromMetres((ScaleFactor.ToUnity()).Value * v * (lambda + (1 - t2 + n2) * lambda * lambda * lambda / 6.0 + (5 - 18 * t2 + t2 * t2 + 72 * n2 - 58 * ePrimeSquared) * lambda * lambda * lambda * lambda * lambda / 120.0));

            // Meridian arc length from the equator to the point's latitude, using a series up to
            // e⁶.
            double roshMe = a * ((1 - eSquared / 4.0 - 3 * eSquared * eSquared / 64.0 - 5 * eSquared * eSquared * eSquared / 256.0) * longPrime -
                    (3 * eSquared / 8.0 + 3 * eSquared * eSquared / 32.0 + 45 * eSquared * eSquared * eSquared / 1024.0) * Math.Sin(2 * longPrime) +
                    (15 * eSquared * eSquared / 256.0 + 45 * eSquared * eSquared * eSquared / 1024.0) * Math.Sin(4 * longPrime) -
                    (35 * eSquared * eSquared * eSquared / 3072.0) * Math.Sin(6 * longPrime));
            // The same arc series is evaluated again at the origin latitude, so roshMe −
            // roshMeZero is the arc from the origin to the point.
            longPrime = OriginLat.Radians;
            double roshMeZero = a * ((1 - eSquared / 4.0 - 3 * eSquared * eSquared / 64.0 - 5 * eSquared * eSquared * eSquared / 256.0) * longPrime -
                    (3 * eSquared / 8.0 + 3 * eSquared * eSquared / 32.0 + 45 * eSquared * eSquared * eSquared / 1024.0) * Math.Sin(2 * longPrime) +
                    (15 * eSquared * eSquared / 256.0 + 45 * eSquared * eSquared * eSquared / 1024.0) * Math.Sin(4 * longPrime) -
                    (35 * eSquared * eSquared * eSquared / 3072.0) * Math.Sin(6 * longPrime));

            
            // Northing offset: the arc difference plus a sixth-order series in lambda, all times
            // the scale factor.
            Length y = Length.FromMetres((ScaleFactor.ToUnity()).Value * (roshMe - roshMeZero + v * Math.Tan(wgsCoord.Lat.Radians) * (lambda * lambda / 2.0 + (5 - t2 + 9 * n2 + 4 * n2 * n2) * lambda * lambda * lambda * lambda / 24.0 + (61 - 58 * t2 + t2 * t2 + 600 * n2 - 330 * ePrimeSquared) * lambda * lambda * lambda * lambda * lambda * lambda / 720.0)));

            // Subtracting makes easting grow westward and northing grow southward. For example, a
            // point 1000 m east of the central meridian with a false easting of 0 gets an Easting
            // of −1000 m. x and y are converted to the false values' units before subtracting.
            return new Projected2D
            {
                Northing = FalseNorthing - y.ToUnitType(FalseNorthing.Units),
                Easting = FalseEasting - x.ToUnitType(FalseEasting.Units),
            };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D utmCoord = value as Projected2D;

            // Offsets from the false origin in the grid's own directions.
            Length deltaX = utmCoord.Easting - FalseEasting;
            Length deltaY = utmCoord.Northing - FalseNorthing;
            double a = Ellipsoid.SemiMajorAxis.Metres;
            double eSquared = Ellipsoid.ESquared;
            double ePrimeSquared = Ellipsoid.EPrimeSquared;
            // n is the eccentricity term used by the footpoint-latitude series below.
            double n = (1 - Math.Sqrt(1 - eSquared)) / (1 + Math.Sqrt(1 - eSquared));
            double latPrime = OriginLat.Radians;

            // Moh is the meridian arc from the equator to the origin latitude, the same series
            // Forward uses.
            double Moh = a * ((1 - eSquared / 4 - 3 * eSquared * eSquared / 64 - 5 * eSquared * eSquared * eSquared / 256) * latPrime - (3 * eSquared / 8 + 3 * eSquared * eSquared / 32 + 45 * eSquared * eSquared * eSquared / 1024) * Math.Sin(2 * latPrime) + (15 * eSquared * eSquared / 256 + 45 * eSquared * eSquared * eSquared / 1024) * Math.Sin(4 * latPrime) - (35 * eSquared * eSquared * eSquared / 3072) * Math.Sin(6 * latPrime));
            // Northing grows southward, so the point's arc is the origin's arc minus the unscaled
            // northing offset.
            double M = Moh - deltaY.Metres / (ScaleFactor.ToUnity()).Value;
            // mu is the rectifying latitude of that arc.
            double mu = M / (a * (1 - eSquared / 4 - 3 * eSquared * eSquared / 64 - 5 * eSquared * eSquared * eSquared / 256));
            // latPhi1 is the footpoint latitude, where the arc length equals M.
            double latPhi1 = mu + (3 * n / 2 - 27 * n * n * n / 32) * Math.Sin(2 * mu) + (21 * n * n / 16 - 55 * n * n * n * n / 32) * Math.Sin(4 * mu) + (151 * n * n * n / 96) * Math.Sin(6 * mu);
            double Rho1 = a / Math.Sqrt(1 - eSquared * Math.Sin(latPhi1) * Math.Sin(latPhi1));
            double t1 = Math.Tan(latPhi1) * Math.Tan(latPhi1);
            double n1 = ePrimeSquared * Math.Cos(latPhi1) * Math.Cos(latPhi1);
            // r1 is the meridian radius of curvature at the footpoint. Rho1 above is the
            // prime-vertical radius there.
            double r1 = a * (1 - eSquared) / Math.Pow((1 - eSquared * Math.Sin(latPhi1) * Math.Sin(latPhi1)), 1.5);
            // Easting grows westward, so the offset is negated to get an eastward distance.
            double myDx = -deltaX.Metres;
            double dy = Rho1;
            // myD is the eastward distance divided by Rho1 and the scale factor, the variable the
            // inverse series expand in.
            double myD = myDx / (dy * (ScaleFactor.ToUnity()).Value);
            // The footpoint latitude is corrected by even powers of myD up to the sixth.
            double latPhiX = latPhi1 - (Rho1 * Math.Tan(latPhi1) / r1) * ((myD * myD / 2.0) - (5 + 3 * t1 + 10 * n1 - 4 * n1 * n1 - 9 * ePrimeSquared) * myD * myD * myD * myD / 24.0 + (61 + 90 * t1 + 298 * n1 + 45 * t1 * t1 - 252 * ePrimeSquared - 3 * n1 * n1) * myD * myD * myD * myD * myD * myD / 720.0);
            // The longitude offset uses odd powers of myD divided by cos φ1, and is then added to
            // the central meridian.
            double lambdaY = (myD - (1 + 2 * t1 + n1) * myD * myD * myD / 6.0 + (5 - 2 * n1 + 28 * t1 - 3 * n1 * n1 + 8 * ePrimeSquared + 24 * t1 * t1) * myD * myD * myD * myD * myD / 120.0) / Math.Cos(latPhi1);

            return new Geographic2D
            {
                Lat = Latitude.FromRadians(latPhiX),
                Lon = Longitude.FromRadians(lambdaY) + CentralMeridian
            };
        }
    }
}
