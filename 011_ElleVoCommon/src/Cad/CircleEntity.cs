/*
 * Represents a circle by its centre and radius. Its bounds are the enclosing square, and its
 * geometry is drawn as two half-circle arcs shifted by the layer origin.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class  CircleEntity:AutoCadEntity
    {
        public static CircleEntity Create(double x, double y,double r)
        {
            var io = new CircleEntity
            {
                Center = new Point(x, y),
                Thickness=1,
                Radius=r
            };
            // A centre of (3, 4) with radius 2 gives bounds from (1, 2) to (5, 6).
            io.Bounds=new Rect(new Point(io.Center.X-io.Radius,io.Center.Y-io.Radius),new Point(io.Center.X+io.Radius,io.Center.Y+io.Radius));
            return io;
        }

        public Point Center { get; set; }
        public double Radius { get; set; }
        public double Thickness { get; set; }

        public override Geometry GetGeometry(Point layerOrigin)
        {
            var streamGeometry = new StreamGeometry();

            using (var context = streamGeometry.Open())
            {
                var ptStart = GetOffsetPoint(Center, layerOrigin);
                var left = new Point(ptStart.X-Radius,ptStart.Y);
                var right = new Point(ptStart.X+Radius,ptStart.Y);
                // A single arc cannot end on its own start point, so the outline is two clockwise
                // semicircles, from left to right and back again. The figure is neither filled nor
                // closed.
                context.BeginFigure(left, false, false);
                context.ArcTo(right, new Size(Radius,Radius), 0, true, SweepDirection.Clockwise,true, false);
                context.ArcTo(left, new Size(Radius, Radius), 0, false, SweepDirection.Clockwise, true, false);
            }
            return streamGeometry;
        }
    }
}
