/*
 * Solves the direct and inverse geodesic problems with Vincenty's iterative series, on an
 * ellipsoid given by its semi-major axis and inverse flattening. Direct follows a range along a
 * starting bearing from a point and returns the end point. Inverse returns the range and starting
 * bearing between two points. Both map latitudes onto the auxiliary sphere, iterate one angle
 * until it converges, then use series coefficients A and B to convert between arc and metres.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Models
{
    public static class Vincenty
    {
        public static Geographic2D Direct(Geographic2D geoIn, Length range, Angle bearing, double inverseFlattening, Length semiMajorAxis)
        {
            var lat1 = geoIn.Lat.DecimalDegrees;
            var sAlpha12 = range.Metres;
            var alpha12 = bearing.DecimalDegrees;

            // b is the semi-minor axis in metres; for example, a = 6378137 with inverse flattening
            // 298.257223563 gives about 6356752.314.
            var f = 1.0 / inverseFlattening;
            var b = semiMajorAxis.Metres * (1 - f);
            var cosAlpha1 = Math.Cos(alpha12 * Math.PI / 180); // alpha1
            var sinAlpha1 = Math.Sin(alpha12 * Math.PI / 180);
            // u1 is the reduced latitude, meaning the latitude on the auxiliary sphere.
            var u1 = Math.Atan((1 - f) * Math.Tan(lat1 * Math.PI / 180));
            var sinU1 = Math.Sin(u1);
            var cosU1 = Math.Cos(u1);
            var tanU1 = Math.Tan(u1);
            var sinAlpha = cosU1 * sinAlpha1;    // alpha
            // This holds cos(alpha) itself, and every use below squares it.
            var cosSqAlpha = Math.Cos(Math.Asin(sinAlpha));
            // u² is (a² - b²) / b² × cos²(alpha), and it feeds the series for A and B.
            var uSq = (semiMajorAxis.Metres * semiMajorAxis.Metres - b * b) / (b * b) * cosSqAlpha * cosSqAlpha;
            var A = 1 + uSq * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq))) / 16384;
            var B = uSq * (256 + uSq * (-128 + uSq * (74 - 47 * uSq))) / 1024;

            var sigma1 = Math.Atan(tanU1 / cosAlpha1);
            // First guess of the arc length in radians, which the loop refines.
            var sigma = sAlpha12 / (b * A);

            double cosTwoSigmaM = 0, sinSigma = 0, cosSigma = 0;
            var delta = 1.0;
            var iter = 0;
            // Stops once sigma changes by 2e-12 radians or less, or after 10 passes, whichever
            // comes first.
            while (delta > 0.000000000002
                   && iter++ < 10)
            {
                // These terms are computed from sigma before it is updated, so after the loop they
                // belong to the second-last sigma.
                cosTwoSigmaM = Math.Cos(2 * sigma1 + sigma);
                sinSigma = Math.Sin(sigma);
                cosSigma = Math.Cos(sigma);
                var deltaSigmaNext =
                    B * sinSigma * (cosTwoSigmaM + B * 0.25 * (cosSigma * (-1 + 2 * cosTwoSigmaM * cosTwoSigmaM) - 1.0 / 6 * B * cosTwoSigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cosTwoSigmaM * cosTwoSigmaM)));

                var sigmaCalcNext = sAlpha12 / (b * A) + deltaSigmaNext;

                delta = Math.Abs(sigmaCalcNext - sigma);

                sigma = sigmaCalcNext;
            }
            // Atan keeps the result within plus or minus 90 degrees, because the denominator is
            // never negative.
            var lat2 = Latitude.FromRadians(Math.Atan((sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1) / ((1 - f) * Math.Sqrt((sinAlpha * sinAlpha) + Math.Pow(sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1, 2)))));
            // lamda is the longitude difference on the auxiliary sphere, and atan2 keeps its
            // quadrant.
            var lamda = Math.Atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);

            var c = f / 16 * cosSqAlpha * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha * cosSqAlpha));
            // Corrects the sphere's longitude difference to the ellipsoid before it is added to
            // the start longitude in radians.
            var lamda2 = lamda - (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cosTwoSigmaM + c * cosSigma * (-1 + 2 * cosTwoSigmaM * cosTwoSigmaM)));
            var lon2 = Longitude.FromRadians(geoIn.Lon.Radians + lamda2);
            // The end point keeps the input coordinate reference system code.
            return new Geographic2D { Lat = lat2, Lon = lon2, CrsCode = geoIn.CrsCode };
        }

        public static RangeBearing Inverse(Geographic2D geoIn1, Geographic2D geoIn2, double inverseFlattening, Length semiMajorAxis)
        {
            var returnValue = new RangeBearing();
            var lat1 = geoIn1.Lat.DecimalDegrees;
            var lon1 = geoIn1.Lon.DecimalDegrees;
            var lat2 = geoIn2.Lat.DecimalDegrees;
            var lon2 = geoIn2.Lon.DecimalDegrees;

            // Identical points return the newly created RangeBearing as it is, without running the
            // iteration.
            if (lat1 - lat2 == 0.0 && lon1 - lon2 == 0.0) return returnValue;

            var f = 1.0 / inverseFlattening;
            var b = semiMajorAxis.Metres * (1 - f);
            // l is the longitude difference in radians and also the first guess for lamda.
            var l = (lon2 - lon1) * Math.PI / 180;
            var u1 = Math.Atan((1 - f) * Math.Tan(lat1 * Math.PI / 180));
            var sinU1 = Math.Sin(u1);
            var cosU1 = Math.Cos(u1);
            var u2 = Math.Atan((1 - f) * Math.Tan(lat2 * Math.PI / 180));
            var sinU2 = Math.Sin(u2);
            var cosU2 = Math.Cos(u2);

            var lamda = l;
            var sinLamda = Math.Sin(l);
            var cosLamda = Math.Cos(l);

            double sinSigma = 0, cosSigma = 0, sigma = 0, cosSqAlpha = 0, cosTwoSigmaM = 0;
            var delta = 1.0;
            // The loop has no pass limit and runs until lamda changes by 1e-12 or less.
            while (delta > 1e-12)
            {
                sinSigma =
                    Math.Sqrt(Math.Pow(
                                  cosU2 * sinLamda, 2)
                              + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLamda, 2));
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLamda;

                sigma = Math.Atan2(sinSigma, cosSigma);

                var sinAlpha = cosU1 * cosU2 * sinLamda / sinSigma;

                cosSqAlpha = Math.Sqrt(1.0 - sinAlpha * sinAlpha);

                // cos(alpha) of zero means an equatorial line; cos(2 sigma_m) is taken as zero there,
                // which avoids dividing by zero.
                if (cosSqAlpha == 0) cosTwoSigmaM = 0;
                else cosTwoSigmaM = cosSigma - 2 * sinU1 * sinU2 / (cosSqAlpha * cosSqAlpha);

                var c = f / 16 * cosSqAlpha * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha * cosSqAlpha));
                var lamdaNext = l + (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cosTwoSigmaM + c * cosSigma * (-1 + 2 * cosTwoSigmaM * cosTwoSigmaM)));

                delta = Math.Abs(lamdaNext - lamda);

                lamda = lamdaNext;
                sinLamda = Math.Sin(lamda);
                cosLamda = Math.Cos(lamda);
            }

            // Uses the sigma terms and cos(alpha) from the final loop pass.
            var uSq = (semiMajorAxis.Metres * semiMajorAxis.Metres - b * b) / (b * b) * cosSqAlpha * cosSqAlpha;
            var A = 1 + uSq * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq))) / 16384;
            var B = uSq * (256 + uSq * (-128 + uSq * (74 - 47 * uSq))) / 1024;
            var deltaSigma = B * sinSigma * (cosTwoSigmaM + B / 4 * (cosSigma * (-1 + 2 * cosTwoSigmaM * cosTwoSigmaM) - 1.0 / 6 * B * cosTwoSigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cosTwoSigmaM * cosTwoSigmaM)));

            // The range in metres is b × A × (sigma - deltaSigma).
            returnValue.Range = Length.FromMetres(b * A * (sigma - deltaSigma));

            // Forward bearing at the first point, taken from atan2, which spans minus pi to pi
            // before NormalizePositive is applied.
            returnValue.Bearing = Angle.FromRadians(Math.Atan2(cosU2 * sinLamda, cosU1 * sinU2 - sinU1 * cosU2 * cosLamda));
            returnValue.Bearing = returnValue.Bearing.NormalizePositive();

            return returnValue;
        }
    }
}
