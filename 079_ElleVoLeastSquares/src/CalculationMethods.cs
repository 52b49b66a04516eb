using ElleVo.Common.Units;
using MathNet.Numerics.Distributions;
using System;

namespace ElleVo.LeastSquares
{
    /// <summary>
    /// Observation equations of the adjustment: calculated values between two stations and their
    /// partial derivatives with respect to the coordinates of the to-station. The derivatives with
    /// respect to the from-station are the negatives of these.
    /// </summary>
    public static class CalculationMethods
    {
        /// <summary>
        /// Baarda's non-centrality parameter lambda0 = (z(1 - alpha/2) + z(1 - beta))^2 of the
        /// two-sided data snooping test with significance alpha and probability beta of missing a
        /// blunder. For example alpha 0.001 and beta 0.2 give (3.291 + 0.842)^2 = 17.08.
        /// </summary>
        public static double NonCentralityParameter(double significanceLevel, double probabilityFalseDetection)
        {
            double alphaQuantile = Normal.InvCDF(0.0, 1.0, 1.0 - significanceLevel / 2.0);
            double betaQuantile = Normal.InvCDF(0.0, 1.0, 1.0 - probabilityFalseDetection);
            return Math.Pow(alphaQuantile + betaQuantile, 2);
        }

        /// <summary>
        /// Slope distance between the two stations.
        /// </summary>
        public static Length Range(IStationCoords from, IStationCoords to)
        {
            double dx = to.X.Metres - from.X.Metres;
            double dy = to.Y.Metres - from.Y.Metres;
            double dz = to.Z.Metres - from.Z.Metres;
            return Length.FromMetres(Math.Sqrt(dx * dx + dy * dy + dz * dz));
        }

        /// <summary>
        /// Horizontal (X, Y) distance between the two stations.
        /// </summary>
        public static Length RangeHorizontal(IStationCoords from, IStationCoords to)
        {
            double dx = to.X.Metres - from.X.Metres;
            double dy = to.Y.Metres - from.Y.Metres;
            return Length.FromMetres(Math.Sqrt(dx * dx + dy * dy));
        }

        /// <summary>
        /// Height difference, to-station minus from-station.
        /// </summary>
        public static Length RangeVertical(IStationCoords from, IStationCoords to)
        {
            return Length.FromMetres(to.Z.Metres - from.Z.Metres);
        }

        /// <summary>
        /// d(range)/d(to.X) = (to.X - from.X) / range.
        /// </summary>
        public static double RangeDiffX(IStationCoords from, IStationCoords to, Length range)
        {
            return (to.X.Metres - from.X.Metres) / range.Metres;
        }

        /// <summary>
        /// d(range)/d(to.Y) = (to.Y - from.Y) / range.
        /// </summary>
        public static double RangeDiffY(IStationCoords from, IStationCoords to, Length range)
        {
            return (to.Y.Metres - from.Y.Metres) / range.Metres;
        }

        /// <summary>
        /// d(range)/d(to.Z) = (to.Z - from.Z) / range.
        /// </summary>
        public static double RangeDiffZ(IStationCoords from, IStationCoords to, Length range)
        {
            return (to.Z.Metres - from.Z.Metres) / range.Metres;
        }

        /// <summary>
        /// Grid bearing from the from-station to the to-station, clockwise from +Y, 0 to 360.
        /// </summary>
        public static Angle Bearing(IStationCoords from, IStationCoords to)
        {
            return Angle.Bearing(Length.FromMetres(to.X.Metres - from.X.Metres), Length.FromMetres(to.Y.Metres - from.Y.Metres));
        }

        /// <summary>
        /// d(bearing)/d(to.X) in radians per metre: with bearing = atan2(dx, dy), this is
        /// dy / (dx^2 + dy^2).
        /// </summary>
        public static double BearingDiffX(IStationCoords from, IStationCoords to)
        {
            double dx = to.X.Metres - from.X.Metres;
            double dy = to.Y.Metres - from.Y.Metres;
            return dy / (dx * dx + dy * dy);
        }

        /// <summary>
        /// d(bearing)/d(to.Y) in radians per metre: -dx / (dx^2 + dy^2).
        /// </summary>
        public static double BearingDiffY(IStationCoords from, IStationCoords to)
        {
            double dx = to.X.Metres - from.X.Metres;
            double dy = to.Y.Metres - from.Y.Metres;
            return -dx / (dx * dx + dy * dy);
        }
    }
}
