/*
 * Converts between WPF rectangles and points and NetTopologySuite envelopes and coordinates, as
 * extension methods.
 */
using NetTopologySuite.Geometries;
using System.Windows;
using Point = System.Windows.Point;

namespace ElleVo.Gis.Core
{
    internal static class GeoAPIExtensions
    {
        public static Envelope ToEnvelope(this Rect rect)
        {
            // Envelope takes x1, x2, y1, y2, so Left/Right give the X range and Top/Bottom the Y
            // range.
            return new Envelope(rect.Left, rect.Right, rect.Top, rect.Bottom);
        }

        public static Rect ToRect(this Envelope envelope)
        {
            return envelope.IsNull
                ? Rect.Empty
                : new Rect(envelope.MinX, envelope.MinY, envelope.Width, envelope.Height);
        }

        public static Point ToPoint(this Coordinate coordinate)
        {
            return new Point(coordinate.X, coordinate.Y);
        }
    }
}
