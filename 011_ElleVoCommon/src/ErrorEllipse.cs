using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Common
{
    /// <summary>
    /// A horizontal error ellipse: semi-major and semi-minor axes and the azimuth of the major
    /// axis, clockwise from north. It converts both ways between the ellipse and the per-axis
    /// standard deviations (X east, Y north) with their covariance.
    /// </summary>
    public partial class ErrorEllipse
    {
        public ErrorEllipse(Length semiMajorAxis, Length semiMinorAxis, Angle azimuth)
            : this(semiMajorAxis, semiMinorAxis, azimuth, null)
        {
        }

        /// <summary>
        /// The centre is optional and may be null when only the shape is of interest.
        /// </summary>
        public ErrorEllipse(Length semiMajorAxis, Length semiMinorAxis, Angle azimuth, Projected2D centre)
        {
            SemiMajorAxis = semiMajorAxis;
            SemiMinorAxis = semiMinorAxis;
            Azimuth = azimuth;
            Centre = centre;
        }

        /// <summary>
        /// Builds the ellipse from the standard deviations in X (east) and Y (north) and their
        /// covariance, as Calculate does.
        /// </summary>
        public ErrorEllipse(Length sigmaX, Length sigmaY, Area covarianceXY)
        {
            Solve(sigmaX, sigmaY, covarianceXY, out var semiMajor, out var semiMinor, out var azimuth);
            SemiMajorAxis = semiMajor;
            SemiMinorAxis = semiMinor;
            Azimuth = azimuth;
        }

        public Length SemiMajorAxis { get; }

        public Length SemiMinorAxis { get; }

        /// <summary>
        /// Direction of the major axis, clockwise from north, in 0..180 degrees.
        /// </summary>
        public Angle Azimuth { get; }

        public Projected2D Centre { get; }

        /// <summary>
        /// The axes are the square roots of the eigenvalues of the covariance matrix
        /// [σx², σxy; σxy, σy²]. For example σx = σy = 1 m with no covariance gives a 1 m circle.
        /// The axes come back in the unit of sigmaX; an invalid input gives invalid axes.
        /// </summary>
        public static ErrorEllipse Calculate(Length sigmaX, Length sigmaY, Area covarianceXY)
        {
            return new ErrorEllipse(sigmaX, sigmaY, covarianceXY);
        }

        /// <summary>
        /// The inverse of Calculate: σx² = a²·sin²θ + b²·cos²θ, σy² = a²·cos²θ + b²·sin²θ and
        /// σxy = (a² − b²)·sinθ·cosθ, with θ the azimuth. The deviations come back in the unit of
        /// the semi-major axis and the covariance in square metres.
        /// </summary>
        public void ToStdDev(out Length sigmaX, out Length sigmaY, out Area covarianceXY)
        {
            var a = SemiMajorAxis.Metres;
            var b = SemiMinorAxis.Metres;
            var theta = Azimuth.Radians;

            var sin = Math.Sin(theta);
            var cos = Math.Cos(theta);
            var a2 = a * a;
            var b2 = b * b;

            var unit = SemiMajorAxis.Units;
            sigmaX = Length.FromMetres(Math.Sqrt(a2 * sin * sin + b2 * cos * cos)).ToUnitType(unit);
            sigmaY = Length.FromMetres(Math.Sqrt(a2 * cos * cos + b2 * sin * sin)).ToUnitType(unit);
            covarianceXY = Area.FromSquareMetres((a2 - b2) * sin * cos);
        }

        public override string ToString()
        {
            return $"a:{SemiMajorAxis}, b:{SemiMinorAxis}, az:{Azimuth}";
        }

        private static void Solve(Length sigmaX, Length sigmaY, Area covarianceXY, out Length semiMajor, out Length semiMinor, out Angle azimuth)
        {
            var sx2 = sigmaX.Metres * sigmaX.Metres;
            var sy2 = sigmaY.Metres * sigmaY.Metres;
            var sxy = covarianceXY.SquareMetres;

            var mean = 0.5 * (sx2 + sy2);
            var radius = Math.Sqrt(0.25 * (sx2 - sy2) * (sx2 - sy2) + sxy * sxy);

            var unit = sigmaX.Units;
            semiMajor = Length.FromMetres(Math.Sqrt(mean + radius)).ToUnitType(unit);
            // Rounding can leave the smaller eigenvalue a hair below zero for a degenerate ellipse.
            semiMinor = Length.FromMetres(Math.Sqrt(Math.Max(0.0, mean - radius))).ToUnitType(unit);

            // Measured from north (Y) towards east (X): a larger σy with no covariance gives 0, a
            // larger σx gives 90 degrees.
            var az = 0.5 * Math.Atan2(2.0 * sxy, sy2 - sx2);
            if (az < 0)
            {
                az += Math.PI;
            }

            azimuth = Angle.FromRadians(az);
        }
    }
}
