using System.Windows;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    /// <summary>
    /// Vector helpers used by the map entities.
    /// </summary>
    internal static class VectorExtensions
    {
        /// <summary>
        /// Return the perpendicular vector to this vector in the clockwise direction.
        /// </summary>
        public static Vector PerpendicularClockwise(this Vector vector)
        {
            // In a y-up frame, (1,0) becomes (0,-1).
            return new Vector(vector.Y, -vector.X);
        }

        /// <summary>
        /// Return the perpendicular vector to this vector in the counter clockwise direction.
        /// </summary>
        public static Vector PerpendicularCounterClockwise(this Vector vector)
        {
            // In a y-up frame, (1,0) becomes (0,1).
            return new Vector(-vector.Y, vector.X);
        }

        public static bool IsValid(this Vector vector)
        {
            return vector.X.IsValid() && vector.Y.IsValid();
        }
    }
}
