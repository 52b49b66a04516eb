using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// A map entity that stores a single point.
    /// </summary>
    /// <seealso cref="ElleVo.Maps.MapEntity" />
    /// <remarks>
    /// This entity does not use its container, it always inherits from the parent container (ultimately the map) for its
    /// transformations.
    /// </remarks>
    public class MapPointEntity : MapEntity
    {
        public MapPointEntity(Map map, object tag = null)
            : base(map, tag)
        {
            Stroke = Brushes.Red;
            MinimumScale = 0.001;
        }

        public SolidColorBrush Stroke { get; set; }

        public override Rect WorldRect => new Rect(Origin, new Vector(1.0, 1.0));

        /// <summary>
        /// Static, so it is shared by every MapPointEntity, but separate from the pen cache of the
        /// collection entity.
        /// </summary>
        private static Pen prevPen = new Pen(Brushes.Red, 1);

        public override void Render(double scale)
        {
            if ((Visibility != Visibility.Visible) || IsCulled || (scale < MinimumScale))
            {
                using (RenderOpen())
                {
                }

                return;
            }

            // Example: at scale 4 the dot is 1.0 across.
            var thickness = 4.0 / scale;
            Pen pen;

            // Brushes are compared by reference. A new brush with the same colour still creates a
            // new pen.
            if (prevPen.Thickness != thickness || prevPen.Brush != Stroke)
            {
                pen = new Pen(Stroke, thickness) {EndLineCap = PenLineCap.Round};
                prevPen = pen;
            }
            else
            {
                pen = prevPen;
            }

            var point = MapToView(Origin);

            using (var dc = RenderOpen())
            {
                // A zero-length line with a round end cap draws the point as a dot.
                dc.DrawLine(pen, point, point);
            }
        }
    }
}
