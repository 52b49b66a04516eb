/*
 * Rotates horizontal velocity pairs by an angle. The instance form takes a fixed angle in degrees
 * and computes its sine and cosine once. The static form rotates by the difference between a
 * desired angle and a data angle.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    class CellRotation
    {
        readonly double rotationSin;
        readonly double rotationCos;

        public CellRotation(double rotationAngleDegrees)
        {
            var theta = rotationAngleDegrees * Math.PI / 180.0;
            rotationSin = Math.Sin(theta);
            rotationCos = Math.Cos(theta);
        }

        public ProcessingVelocity RotateCell(DepthCell cell, bool accepted)
        {
            // Vel1 acts as x and Vel2 as y. At 90 degrees, sine is 1 and cosine is 0, so x becomes
            // Vel2 and y becomes -Vel1.
            var x = cell.Vel2 * rotationSin + cell.Vel1 * rotationCos;
            var y = cell.Vel2 * rotationCos - cell.Vel1 * rotationSin;

            return new ProcessingVelocity(x, y, cell.Vel3, cell.Vel4, accepted);
        }

        public static ProcessingVelocity RotateCell(Angle dataAngle, Angle desiredAngle, double x, double y, bool accepted)
        {
            var theta = desiredAngle - dataAngle;
            var rotationSin = Math.Sin(theta.Radians);
            var rotationCos = Math.Cos(theta.Radians);
            var rotatedX = y * rotationSin + x * rotationCos;
            var rotatedY = y * rotationCos - x * rotationSin;

            // Vertical and error components are zero because only x and y are passed in.
            return new ProcessingVelocity(rotatedX, rotatedY, 0, 0, accepted);
        }
    }
}
