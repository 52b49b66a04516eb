using System.Collections.Generic;
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Clips lines to a rectangle with the Cohen-Sutherland algorithm, segment by segment; the
    /// parts inside come back as a multi-line string (empty when nothing is inside).
    /// </summary>
    internal class CohenSutherlandLineClipping
    {
        private const int Inside = 0, Left = 1, Right = 2, Bottom = 4, Top = 8;

        private readonly double _xMin, _yMin, _xMax, _yMax;

        public CohenSutherlandLineClipping(double xMin, double yMin, double xMax, double yMax)
        {
            _xMin = xMin;
            _yMin = yMin;
            _xMax = xMax;
            _yMax = yMax;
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
                double x0 = coordinates[i - 1].X, y0 = coordinates[i - 1].Y, x1 = coordinates[i].X, y1 = coordinates[i].Y;
                if (!ClipSegment(ref x0, ref y0, ref x1, ref y1))
                {
                    Flush(line.Factory, current, parts);
                    continue;
                }

                var start = new Coordinate(x0, y0);
                // A segment that starts where the last kept one ended continues the same part.
                if (current.Count == 0 || !current[current.Count - 1].Equals2D(start))
                {
                    Flush(line.Factory, current, parts);
                    current.Add(start);
                }
                current.Add(new Coordinate(x1, y1));

                // The part ends where the segment leaves the rectangle.
                if (x1 != coordinates[i].X || y1 != coordinates[i].Y)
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

        private int OutCode(double x, double y)
        {
            int code = Inside;
            if (x < _xMin) code |= Left;
            else if (x > _xMax) code |= Right;
            if (y < _yMin) code |= Bottom;
            else if (y > _yMax) code |= Top;
            return code;
        }

        /// <summary>
        /// Moves the ends of the segment onto the rectangle; false when no part of it is inside.
        /// </summary>
        private bool ClipSegment(ref double x0, ref double y0, ref double x1, ref double y1)
        {
            int code0 = OutCode(x0, y0), code1 = OutCode(x1, y1);
            while (true)
            {
                if ((code0 | code1) == 0)
                    return true;
                if ((code0 & code1) != 0)
                    return false;

                int codeOut = code0 != 0 ? code0 : code1;
                double x, y;
                if ((codeOut & Top) != 0)
                {
                    x = x0 + (x1 - x0) * (_yMax - y0) / (y1 - y0);
                    y = _yMax;
                }
                else if ((codeOut & Bottom) != 0)
                {
                    x = x0 + (x1 - x0) * (_yMin - y0) / (y1 - y0);
                    y = _yMin;
                }
                else if ((codeOut & Right) != 0)
                {
                    y = y0 + (y1 - y0) * (_xMax - x0) / (x1 - x0);
                    x = _xMax;
                }
                else
                {
                    y = y0 + (y1 - y0) * (_xMin - x0) / (x1 - x0);
                    x = _xMin;
                }

                if (codeOut == code0)
                {
                    x0 = x;
                    y0 = y;
                    code0 = OutCode(x0, y0);
                }
                else
                {
                    x1 = x;
                    y1 = y;
                    code1 = OutCode(x1, y1);
                }
            }
        }
    }
}
