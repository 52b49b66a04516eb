/*
 * Draws a 2-pixel outline of a rectangle onto a frame as a closed five-point path. The frame
 * returned by DrawFrame replaces the input.
 */
using ElleVo.Common;
using MFORMATSLib;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ElleVo.Video
{
    internal static class ShapeDrawer
    {
        public static MFFrame DrawRectangle(MFFrame input, Rectangle shape, System.Drawing.Color color)
        {
            var points = GetPoints(shape);
            var curveDraw = new CurveDraw(new List<CurveLine>
                {
                    new CurveLine
                    {
                        PenColor = color,
                        PenPath = points,
                        PenSize = 2
                    }
                });
            var t = curveDraw.DrawFrame(input);
            // The input COM frame is released here, so callers must use only the returned frame
            // afterwards.
            Marshal.ReleaseComObject(input);
            input = t;
            return input;
        }

        /// <summary>
        /// Starts at top-left and runs clockwise back to it; e.g. (10,20,30,40) gives
        /// (10,20),(40,20),(40,60),(10,60),(10,20).
        /// </summary>
        static List<Point> GetPoints(Rectangle rect)
        {
            var points = new List<Point>();
            var point1 = new Point(rect.Left, rect.Top);
            points.Add(point1);
            points.Add(new Point(rect.Right, rect.Top));
            points.Add(new Point(rect.Right, rect.Bottom));
            points.Add(new Point(rect.Left, rect.Bottom));
            points.Add(point1);
            return points;
        }
    }
}
