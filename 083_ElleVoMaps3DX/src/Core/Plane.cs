using System;

namespace ElleVo.Maps3DX.Core
{
    /// <summary>
    /// A plane A·x + B·y + C·z + D = 0; points with a positive value lie in its inner halfspace.
    /// </summary>
    public class Plane
    {
        /// <summary>
        /// Normalises (a, b, c) to unit length so SignedDistanceTo returns a true signed distance; a
        /// zero normal gives NaN coefficients.
        /// </summary>
        public Plane(double a, double b, double c, double d)
        {
            var n = Math.Sqrt(a * a + b * b + c * c);
            A = a / n;
            B = b / n;
            C = c / n;
            D = d / n;
        }

        public double A { get; private set; }

        public double B { get; private set; }

        public double C { get; private set; }

        public double D { get; private set; }
    }
}
