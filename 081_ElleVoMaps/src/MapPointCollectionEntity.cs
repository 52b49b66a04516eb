/*
 * Draws a round-capped dot for each point in Points. Dots are coloured from Weights through a
 * colour map when the two line up, and with Stroke otherwise. WorldRect is the points' bounding
 * box, which culling relies on.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common;

namespace ElleVo.Maps
{
    /// <summary>
    /// A map entity that stores a collection of points.
    /// </summary>
    /// <seealso cref="ElleVo.Maps.MapEntity" />
    /// <remarks>
    /// This entity does not use its container, it always inherits from the parent container (ultimately the map) for its
    /// transformations.
    /// </remarks>
    public class MapPointCollectionEntity : MapEntity
    {
        public MapPointCollectionEntity(Map map, object tag = null, ColormapBrushType brushType = ColormapBrushType.BlackBodyExtended)
            : base(map, tag)
        {
            Stroke = Brushes.Red;
            MinimumScale = 0.001;
            ColorMapBrush = ColormapBrush.Create(brushType, 0, 1.0);
        }

        public SolidColorBrush Stroke { get; set; }

        /// <summary>
        /// With no points, the result is a 1 by 1 box at Origin. Otherwise it is the box from the
        /// smallest to the largest X and Y; points (2, 5) and (4, 1) give (2, 1) to (4, 5).
        /// </summary>
        public override Rect WorldRect => Points == null || Points.Count == 0
            ? new Rect(Origin, new Vector(1.0, 1.0))
            : new Rect(new Point(Points.Min(p => p.X), Points.Min(p => p.Y)), new Point(Points.Max(p => p.X), Points.Max(p => p.Y)));

        public List<Point> Points { get; set; }
        public double[] Weights { get; set; }
        public ColormapBrush ColorMapBrush { get; set; }

        /// <summary>
        /// Static, so every instance shares the last pen used. A new Pen is made only when the
        /// thickness or the brush reference differs from the previous point's.
        /// </summary>
        private static Pen prevPen = new Pen(Brushes.Red, 1);

        public override void Render(double scale)
        {
            // Empty data opens and closes an empty render context, which clears the last drawing,
            // as the hidden case below does.
            if (Points == null || !Points.Any())
            {
                using (RenderOpen())
                {
                }

                return;
            }

            if ((Visibility != Visibility.Visible) || IsCulled || (scale < MinimumScale))
            {
                using (RenderOpen())
                {
                }

                return;
            }

            // Dividing by scale keeps the dot width steady as the map zooms; at scale 2 the width
            // is 4 / 2 = 2.
            var thickness = 4.0 / scale;

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // Weights are used only when their count equals the number of points. Any other length
            // colours every point with Stroke.
            var hasWeights = Weights != null && Weights.Length == Points.Count;

            using (var dc = RenderOpen())
            {
                var i = 0;
                foreach (var point in Points)
                {
                    var brush = hasWeights ? ColorMapBrush.GetBrush(Weights[i]) : Stroke;
                    Pen pen;

                    if (prevPen.Thickness != thickness || prevPen.Brush != brush)
                    {
                        pen = new Pen(brush, thickness) { EndLineCap = PenLineCap.Round };
                        prevPen = pen;
                    }
                    else
                    {
                        pen = prevPen;
                    }

                    var point2 = MapToView(point);

                    dc.DrawLine(pen, point2, point2);
                    ++i;
                }
            }

            stopWatch.Stop();
        }
    }
}
