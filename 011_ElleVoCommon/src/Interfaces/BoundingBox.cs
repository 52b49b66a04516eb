/*
 * Plain mutable holder pairing a projected 2D location and an elevation with a 3D center point and
 * bounding box. All four are given to the constructor and can be replaced afterwards.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System.Windows.Media.Media3D;

namespace ElleVo.Common.Interfaces
{
    public class BoundingBox
    {
        public BoundingBox(Projected2D location, Length elevation, Point3D center, Rect3D bounds)
        {
            Location = location;
            Elevation = elevation;
            Center = center;
            Bounds = bounds;
        }

        public Projected2D Location { get; set; }

        public Length Elevation { get; set; }

        public Point3D Center { get; set; }

        public Rect3D Bounds { get; set; }
    }
}
