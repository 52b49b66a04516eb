/*
 * Converts a spherical position into X, Y and Z lengths. The azimuth is measured from the Y axis
 * toward the X axis and the zenith from the Z axis. SphericalCoordinate.FromCartesian does the
 * reverse.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.Simulation.Models
{
    internal class CartesianCoordinate
    {
        public static CartesianCoordinate FromSpherical(SphericalCoordinate value)
        {
            double azimuthRadians = value.Azimuth.Radians;
            double zenithRadians = value.Zenith.Radians;
            // Example: radius 10 m, zenith 90° and azimuth 90° give x = 10 m, y ≈ 0 and z ≈ 0.
            var x = value.Radius * Math.Sin(zenithRadians) * Math.Sin(azimuthRadians);
            var y = value.Radius * Math.Sin(zenithRadians) * Math.Cos(azimuthRadians);
            var z = value.Radius * Math.Cos(zenithRadians);
            return new CartesianCoordinate(x, y, z);
        }

        public CartesianCoordinate(Length x, Length y, Length z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static CartesianCoordinate Invalid = new CartesianCoordinate(Length.Invalid, Length.Invalid, Length.Invalid);

        public Length X { get; private set; }
        public Length Y { get; private set; }
        public Length Z { get; private set; }
    }
}
