/*
 * Snapping helpers for the drawing tools; both snap functions return their input unchanged unless
 * a Ctrl key is down at the moment of the call.
 */
using System;
using Windows = System.Windows;
using System.Windows.Input;
using System.Windows;

namespace ElleVo.Maps.Tools
{
    public static class PointExtensions
    {
        /// <summary>
        /// Divides, rounds with Math.Round's default midpoint-to-even rule, and scales back: 12.4
        /// with multiple 5 gives 2.48, then 2, then 10; 12.5 gives 2.5, also rounded to 2, so 10.
        /// </summary>
        public static int RoundToNearestMultiple(this double number, int multiple) =>
            multiple * (int)Math.Round(number / multiple);

        public static Windows.Point SnapToMapUnit(this Windows.Point point, int snapUnit = 5) =>
            !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)
                ? point
                : new Windows.Point(RoundToNearestMultiple(point.X, snapUnit), RoundToNearestMultiple(point.Y, snapUnit));

        public static Windows.Point SnapToAngleAndLength(this Windows.Point start, Windows.Point end, int angleSnap = 5, int lengthSnap = 5)
        {
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                return end;

            var vector = end - start;
            // The angle is rounded in degrees and converted back to radians: vector (10, 9) is
            // about 42 degrees, which with angleSnap 5 becomes 40.
            var angle = RoundToNearestMultiple(Math.Atan2(vector.Y, vector.X) * 180.0 / Math.PI, angleSnap) * Math.PI / 180.0;
            // The same vector has length about 13.45, which with lengthSnap 5 becomes 15, so the
            // result lies 15 units from start at 40 degrees.
            var length = RoundToNearestMultiple(vector.Length, lengthSnap);

            return new Point(start.X + length * Math.Cos(angle), start.Y + length * Math.Sin(angle));
        }
    }
}
