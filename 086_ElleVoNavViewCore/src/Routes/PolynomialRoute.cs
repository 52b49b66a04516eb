/*
 * Fits a separate least-squares polynomial in station (metres) to the latitude, longitude,
 * elevation and payout of a set of fit nodes, then evaluates all four at any station to build a
 * QueryResult. The constructor does all the fitting. It also records the fitted station range, the
 * CRS code of the first node, and an R-squared score per channel comparing fitted with observed
 * values. After construction the object only reads its coefficient arrays.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using MathNet.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Routes
{
    public class PolynomialRoute<T> where T : IRouteFitNode
    {
        /// <summary>
        /// Coefficients are in ascending power, as EvaluateFunction reads them: element i
        /// multiplies station^i.
        /// </summary>
        private readonly double[] p_lat;
        private readonly double[] p_lon;
        private readonly double[] p_elev;
        private readonly double[] p_payout;

        private readonly Guid asLaidId;
        private readonly int crs;

        double minStation;
        double maxStation;

        public PolynomialRoute(IEnumerable<T> items, ushort degree = 3)
        {
            if (degree < 1) { throw new ArgumentException("Polynomial Degree must be greater than 0"); }

            var len = items.Count();

            if (len < 2) { throw new InvalidOperationException("Cannot fit polynomial route to less than 2 points"); }

            // With 2 points the degree drops to 1, and with 3 points it drops to 2, so two or
            // three points are not asked for more coefficients than they can fix.
            if (len == 2)
                degree = 1;

            if (len == 3)
                degree = 2;

           crs = items.First().CrsCode;

            var arrSta = items.Select(s => s.Station.Metres).ToArray();
            minStation = arrSta.Min();
            maxStation = arrSta.Max();

            var arrLat = items.Select(s => s.Lat.DecimalDegrees).ToArray();
            var arrLon = items.Select(s => s.Lon.DecimalDegrees).ToArray();
            var arrEle = items.Select(s => s.Elevation.Metres).ToArray();
            var arrPayout = items.Select(s => s.Payout.Metres).ToArray();

            p_lat = Fit.Polynomial(x: arrSta, y: arrLat, order: degree);
             p_lon = Fit.Polynomial(x: arrSta, arrLon,degree);
             p_elev = Fit.Polynomial(x: arrSta, arrEle, degree);
             p_payout = Fit.Polynomial(arrSta, arrPayout, degree);

            GoodnessOfFitLat = GoodnessOfFit.RSquared(arrSta.Select(s => EvaluateFunction(p_lat, s)), arrLat);
            GoodnessOfFitLon = GoodnessOfFit.RSquared(arrSta.Select(s => EvaluateFunction(p_lon, s)), arrLon);
            GoodnessOfFitElevation = GoodnessOfFit.RSquared(arrSta.Select(s => EvaluateFunction(p_elev, s)), arrEle);
            GoodnessOfFitPayout = GoodnessOfFit.RSquared(arrSta.Select(s => EvaluateFunction(p_payout, s)), arrPayout);
        }

        public double GoodnessOfFitLat { get; }
        public double GoodnessOfFitLon { get; }
        public double GoodnessOfFitElevation { get; }
        public double GoodnessOfFitPayout { get; }

        public QueryResult Query(Length station, bool checkRange = true)
        {
            if (checkRange)
            {
                // The bounds are the smallest and largest fitted stations; with checkRange false
                // the polynomials are extrapolated instead.
                if (station.Metres < minStation || station.Metres > maxStation)
                {
                    throw new ArgumentException("Requested station outside the range of valid values");
                };
            }

            var lat = Latitude.FromDegrees(EvaluateFunction(p_lat, station.Metres));
            var lon = Longitude.FromDegrees(EvaluateFunction(p_lon, station.Metres));
            var ele = Length.FromMetres(EvaluateFunction(p_elev, station.Metres));

            var payout = Length.FromMetres(EvaluateFunction(p_payout, station.Metres));

            return new QueryResult()
            {
                Elevation = ele,
                Geographic2D = new Geographic2D(lat, lon, crs),
                Payout = payout,
                Station = station
            };
        }

        /// <summary>
        /// Example: coefficients [1, 2, 3] at 2 give 1 + 2·2 + 3·4 = 17.
        /// </summary>
        private double EvaluateFunction(double[] parameters, double value)
        {
            var output = 0d;
            for (int i = 0; i < parameters.Length; i++)
            {
                output += parameters[i] * Math.Pow(value, i);
            }
            return output;
        }

        /// <summary>
        /// Steps from minValue by (max-min)/numberOfPoints while not past maxValue, with no range
        /// check. From 0 to 100 m with 20 points this gives stations 0, 5, …, 100, which is 21
        /// results when rounding lets the last step reach maxValue.
        /// </summary>
        public IEnumerable<QueryResult> GetData(Length minValue, Length maxValue, int numberOfPoints = 20)
        {
            var interval = (maxValue - minValue).Divide(numberOfPoints);
            var station = minValue;


            while (station <= maxValue)
            {
                yield return Query(station, false);
                station = station + interval;
            }
        }
    }
}
