/*
 * Represents a straight segment between two points. Create sets a default thickness of 1 and
 * bounds that span both ends, and GetGeometry draws one stroked segment shifted by the layer
 * origin.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class LineEntity:AutoCadEntity
    {
        public static LineEntity Create(double x1, double y1, double x2, double y2)
        {
            var io = new LineEntity
            {
                StartPoint = new Point(x1, y1),
                EndPoint = new Point(x2, y2),
                Thickness = 1.0
            };
            // The two-point Rect constructor accepts any pair of opposite corners, so (5, 1) and
            // (1, 3) give X 1, Y 1, width 4 and height 2.
            io.Bounds=new Rect(io.StartPoint,io.EndPoint);
            return io;
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public double Thickness { get; set; }

        public override Geometry GetGeometry(Point layerOrigin)
        {
            var streamGeometry = new StreamGeometry();

            using (var context = streamGeometry.Open())
            {

                    context.BeginFigure(GetOffsetPoint(StartPoint, layerOrigin), false, false);
                    context.LineTo(GetOffsetPoint(EndPoint, layerOrigin), true, false);
            }
            return streamGeometry;
        }

        public PolylineEntity ToPolylineEntity()
        {
            return new PolylineEntity(new[] {StartPoint, EndPoint},false);
        }
    }
}
