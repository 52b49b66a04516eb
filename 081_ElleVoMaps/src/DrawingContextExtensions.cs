/*
 * Extension methods draw an elliptical arc on a WPF DrawingContext. The angle-based overloads turn
 * degree angles on an ellipse centred at position into start and end points and pass them to the
 * point-based overload. That overload builds a single-figure PathGeometry holding one ArcSegment
 * and draws it with the given brush and pen. The shortest overload fixes the sweep to
 * counterclockwise.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps {
    public static class DrawingContextExtensions {
        public static void DrawArc(
            this DrawingContext dc,
            Brush brush,
            Pen pen,
            Point start,
            Point end,
            SweepDirection direction,
            double radiusX,
            double radiusY) {

            var arc = new PathGeometry();

            var arcFig = new PathFigure();
            arc.Figures.Add(arcFig);
            arcFig.StartPoint = start;
            // The rotation angle is 0 and isLargeArc is false, so of the two arcs joining the
            // points, the shorter one is drawn; the final true makes the segment stroked by the
            // pen.
            arcFig.Segments.Add(new ArcSegment(end, new Size(radiusX, radiusY), 0, false, direction, true));

            dc.DrawGeometry(brush, pen, arc);
        }

        public static void DrawArc(
            this DrawingContext dc,
            Brush brush,
            Pen pen,
            Point position,
            double startAngle,
            double endAngle,
            SweepDirection direction,
            double radiusX,
            double radiusY) {

            var sa = startAngle / 180.0 * Math.PI;
            var ea = endAngle / 180.0 * Math.PI;
            // Y is negated because WPF's y axis points down, so angles grow counterclockwise on
            // screen; for example, startAngle 90 with radiusY 10 puts start 10 units above
            // position.
            var start = position + new Vector(Math.Cos(sa) * radiusX, -Math.Sin(sa) * radiusY);
            var end = position + new Vector (Math.Cos(ea) * radiusX, -Math.Sin(ea) * radiusY);

            DrawArc(dc, brush, pen, start, end, direction, radiusX, radiusY);
        }

        public static void DrawArc(
            this DrawingContext dc,
            Brush brush,
            Pen pen,
            Point position,
            double startAngle,
            double endAngle,
            double radiusX,
            double radiusY) {

            DrawArc(dc, brush, pen, position, startAngle, endAngle, SweepDirection.Counterclockwise, radiusX, radiusY);
        }
    }
}
