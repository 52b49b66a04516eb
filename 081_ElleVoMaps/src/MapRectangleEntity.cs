/*
 * Draws an axis-aligned rectangle between two map corners with an optional fill and dashed
 * outline. Each corner setter rebuilds the world rectangle from both corners and re-runs culling,
 * so culling stays in step with the corners. Render converts both corners to view coordinates and
 * draws only when visible, not culled and at or above the minimum scale.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    public class MapRectangleEntity : MapEntity
    {
        public MapRectangleEntity(Map map, Helpers loadHelper = null, object tag = null) : base(map, tag)
        {
            Stroke= Brushes.Red;
            Thickness = 1;
        }

        /// <summary>
        /// A rectangle between two map corners; a corner left null stays at its default until
        /// MapCorner1 or MapCorner2 is set.
        /// </summary>
        public MapRectangleEntity(Map map, Point? topLeft, Point? bottomRight, object tag = null) : this(map, null, tag)
        {
            // Corners are set one after another, so after the first assignment WorldRect briefly
            // spans from that corner to the other corner's current value until the second one is
            // applied.
            if (topLeft.HasValue)
                MapCorner1 = topLeft.Value;
            if (bottomRight.HasValue)
                MapCorner2 = bottomRight.Value;
        }

        public SolidColorBrush Fill { get; set; }

        public SolidColorBrush Stroke { get; set; }

        public DashStyle DashStyle { get; set; }

        public double Thickness { get; set; }

        private Point mapCorner1;
        public Point MapCorner1
        {
            get =>  mapCorner1;
            set
            {
                // Reassigning an equal point skips the rebuild and the culling pass.
                if (mapCorner1 != value)
                {
                    mapCorner1 = value;
                    // Rect orders the coordinates itself, so either corner may be the upper-left
                    // one.
                    WorldRect = new Rect(mapCorner1, mapCorner2);
                    Cull(CullRect);
                }
            }
        }

        private Point mapCorner2;
        public Point MapCorner2
        {
            get => mapCorner2;
            set
            {
                if (mapCorner2 != value)
                {
                    mapCorner2 = value;
                    WorldRect = new Rect(mapCorner1, mapCorner2);
                    Cull(CullRect);
                }
            }
        }

        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale)
            {
                using (RenderOpen()) { }
                return;
            }

            // Thickness 1 at scale 4 gives a pen 0.25 drawing units wide.
            var thickness = Thickness / scale;
            var pen = new Pen(Stroke, thickness);
            if (DashStyle != null)
                pen.DashStyle = DashStyle;

            using (DrawingContext dc = RenderOpen())
            {
                var p1 = MapToView(mapCorner1);
                var p2 = MapToView(mapCorner2);
                // A null Fill leaves the inside unpainted and only the outline is drawn.
                dc.DrawRectangle(Fill, pen, new Rect(p1, p2));
            }
        }
    }
}
