/*
 * Holds the result of LineSegment.Intersect: the computed crossing point and where it falls
 * relative to the segment.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System.Windows;

namespace ElleVo.NavViewCore.Routes
{
    public class IntersectionPoint
    {
        public Projected2D Projected2D { get; set; }
        public IntersectionType IntersectionType { get; set; }
    }
}
