using System.Collections.Generic;
using System.Windows;
using ElleVo.Maps;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Clips lines to a rectangle with the Cohen-Sutherland algorithm, segment by segment; the
    /// parts inside come back as a multi-line string (empty when nothing is inside). Each segment
    /// is clipped by the map's CohenSutherland.LineClip.
    /// </summary>
    internal class CohenSutherlandLineClipping
    {
        private readonly Rect _rect;

        public CohenSutherlandLineClipping(double xMin, double yMin, double xMax, double yMax)
        {
            _rect = new Rect(new Point(xMin, yMin), new Point(xMax, yMax));
        }

        public Geometry ClipLineString(LineString line)
        {
            var parts = new List<LineString>();
            Clip(line, 0, parts);
            return line.Factory.CreateMultiLineString(parts.ToArray());
        }

        /// <summary>
        /// Lines shorter than cullLength are left out before clipping.
        /// </summary>
        public Geometry ClipLineString(MultiLineString lines, double cullLength = 0)
        {
            var parts = new List<LineString>();
            foreach (var geometry in lines.Geometries)
            {
                if (geometry is LineString line && line.Length >= cullLength)
                    Clip(line, cullLength, parts);
            }
            return lines.Factory.CreateMultiLineString(parts.ToArray());
        }

        private void Clip(LineString line, double cullLength, List<LineString> parts)
        {
            var current = new List<Coordinate>();
            var coordinates = line.Coordinates;
            for (int i = 1; i < coordinates.Length; i++)
            {
                var p0 = new Point(coordinates[i - 1].X, coordinates[i - 1].Y);
                var p1 = new Point(coordinates[i].X, coordinates[i].Y);
                if (!CohenSutherland.LineClip(_rect, ref p0, ref p1))
                {
                    Flush(line.Factory, current, parts);
                    continue;
                }

                var start = new Coordinate(p0.X, p0.Y);
                // A segment that starts where the last kept one ended continues the same part.
                if (current.Count == 0 || !current[current.Count - 1].Equals2D(start))
                {
                    Flush(line.Factory, current, parts);
                    current.Add(start);
                }
                current.Add(new Coordinate(p1.X, p1.Y));

                // The part ends where the segment leaves the rectangle.
                if (p1.X != coordinates[i].X || p1.Y != coordinates[i].Y)
                    Flush(line.Factory, current, parts);
            }
            Flush(line.Factory, current, parts);
        }

        private static void Flush(GeometryFactory factory, List<Coordinate> current, List<LineString> parts)
        {
            if (current.Count > 1)
                parts.Add(factory.CreateLineString(current.ToArray()));
            current.Clear();
        }
    }
}
