/*
 * Tests the turn direction of three points using the 2D cross product of the vectors from the
 * middle point to the two outer points.
 */
using System.Windows;

namespace ElleVo.Gis.Tiles
{
    internal static class VectorExtensions
    {
        public static double CrossProduct(this Vector v1, Vector v2)
        {
            return Vector.CrossProduct(v1, v2);
        }

        public static bool IsClockwise(Point pt1, Point pt2, Point pt3)
        {
            Vector v1 = pt1 - pt2;
            var v2 = pt3 - pt2;
            // Negative counts as clockwise and positive as counter-clockwise. Collinear points
            // give zero and pass neither test.
            return v1.CrossProduct(v2) < 0;
        }

        public static bool IsCCW(Point pt1, Point pt2, Point pt3)
        {
            var v1 = pt1 - pt2;
            var v2 = pt3 - pt2;
            return v1.CrossProduct(v2) > 0;
        }
    }
}
