using System;
using System.Windows;
using ElleVo.Common.Units;

namespace ElleVo.Common.Extensions
{
    /// <summary>
    /// Vectors in a plane whose X axis points east and whose Y axis points north.
    /// </summary>
    public static partial class VectorExtensions
    {
        /// <summary>
        /// The bearing of the vector: clockwise from north (+Y), from 0 up to 360 degrees.
        /// </summary>
        public static Angle GetBearing(this Vector vector)
        {
            var degrees = Math.Atan2(vector.X, vector.Y) * 180.0 / Math.PI;
            if (degrees < 0.0)
            {
                degrees += 360.0;
            }

            return new Angle(degrees);
        }

        /// <summary>
        /// The vector turned by angleRadians about the origin; a positive angle turns it
        /// counter-clockwise (from +X towards +Y).
        /// </summary>
        public static Vector Rotate(this Vector vector, double angleRadians)
        {
            var cos = Math.Cos(angleRadians);
            var sin = Math.Sin(angleRadians);
            return new Vector(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }
    }
}
