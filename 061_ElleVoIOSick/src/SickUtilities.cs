/*
 * Conversion helpers for the SICK protocol: byte-order swaps, angle scaling by 10000, and
 * conversion between polar and Cartesian coordinates in degrees. The byte-order functions swap
 * unconditionally, so they give correct results only on a little-endian host, as the comment below
 * assumes.
 */
using System;
using System.Windows;

namespace ElleVo.IO.Sick
{
    static class SickUtilities
    {
        public static uint ReverseBytes(uint value)
        {
            // Reverses all four bytes; for example 0x12345678 becomes 0x78563412.
            return (value & 0x000000FF) << 24 | (value & 0x0000FF00) << 8 |
                (value & 0x00FF0000) >> 8 | (value & 0xFF000000) >> 24;
        }

        public static ushort ReverseBytes(ushort value)
        {
            return (ushort)(((value & 0x00FF) << 8) |
                         ((value & 0xFF00) >> 8));
        }

        // LMS supplies multi-byte values in big-endian (network) format.  These
        // functions convert between that and the little-endian host order.
        public static ushort HostToSickByteOrder(ushort value)
        {
            // Both directions use the same swap, because reversing twice restores the original
            // value.
            return ReverseBytes(value);
        }

        public static uint HostToSickByteOrder(uint value)
        {
            return ReverseBytes(value);
        }

        public static ushort SickToHostByteOrder(ushort value)
        {
            return ReverseBytes(value);
        }

        public static uint SickToHostByteOrder(uint value)
        {
            return ReverseBytes(value);
        }

        public static int FromSickAngle(int value)
        {
            // Integer division truncates toward zero: 1234567 gives 123, and -5000 gives 0;
            // FromSickAngleDouble keeps the fraction, giving 123.4567.
            return value / 10000;
        }

        public static double FromSickAngleDouble(int value)
        {
            return value / 10000.0;
        }

        public static int ToSickAngle(int value)
        {
            // In the default unchecked context, values beyond about 214748 wrap silently.
            return value * 10000;
        }

        public static Point PolarToCartesian(double radius, double theta)
        {
            // Theta is in degrees, with 0 along +X and angles increasing toward +Y; for example
            // radius 2 at 90 degrees gives roughly (0, 2).
            var y = Math.Sin((theta / 180) * Math.PI);
            var x = Math.Cos((theta / 180) * Math.PI);
            return new Point(radius * x, radius * y);
        }

        public static void CartesianToPolar(Point point, out double radius, out double theta)
        {
            radius = Math.Sqrt(point.X * point.X + point.Y * point.Y);
            // Atan2 returns -180 to 180 degrees, so a point built at 270 degrees comes back as
            // -90.
            theta = Math.Atan2(point.Y, point.X) * 180.0 / Math.PI;
        }
    }
}
