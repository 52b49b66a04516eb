/*
 * An extension that rotates a 3-D offset by yaw, pitch and roll in degrees and returns a new
 * point.
 */
using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Geodetics.Extensions
{
    public static class Point3DExtensions
    {
        /// <summary>
        /// Rotates an offset by pitch, then roll, then yaw (all in degrees).
        /// </summary>
        public static Point3D Rotate3D(this Point3D offset, double yaw, double pitch, double roll)
        {
            double degreesToRadians = Math.PI / 180.0;

            // Pitch turns about the X axis, mixing Y and Z.
            double pitchedY = offset.Y * Math.Cos(pitch * degreesToRadians) - offset.Z * Math.Sin(pitch * degreesToRadians);
            double pitchedX = offset.X;
            double pitchedZ = offset.Y * Math.Sin(pitch * degreesToRadians) + offset.Z * Math.Cos(pitch * degreesToRadians);

            // Roll then turns about Y, mixing the pitched X and Z.
            double rolledX = pitchedX * Math.Cos(roll * degreesToRadians) + pitchedZ * Math.Sin(roll * degreesToRadians);
            double rolledZ = -pitchedX * Math.Sin(roll * degreesToRadians) + pitchedZ * Math.Cos(roll * degreesToRadians);

            // Yaw turns about Z last; positive yaw takes +Y toward +X, so (0, 1, 0) with yaw 90
            // becomes (1, 0, 0) up to rounding.
            double yawedX = rolledX * Math.Cos(yaw * degreesToRadians) + pitchedY * Math.Sin(yaw * degreesToRadians);
            double yawedY = -rolledX * Math.Sin(yaw * degreesToRadians) + pitchedY * Math.Cos(yaw * degreesToRadians);

            // Z after roll is final because yaw leaves it unchanged.
            return new Point3D(yawedX, yawedY, rolledZ);
        }
    }
}
