/*
 * Converts X, Y and Z lengths into azimuth, zenith and radius, the reverse of
 * CartesianCoordinate.FromSpherical.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.Simulation.Models
{
    internal class SphericalCoordinate
    {
        public static SphericalCoordinate FromCartesian(CartesianCoordinate value)
        {
            var radius = (value.X * value.X + value.Y * value.Y + value.Z * value.Z).SquareRoot();
            // Example: (0, 10 m, 0) gives radius 10 m, zenith acos(0) = 90° and azimuth atan2(0,
            // 10) = 0°. At the origin the division is 0/0, so the zenith is NaN.
            var zenith = Math.Acos(value.Z.Metres / radius.Metres);
            return new SphericalCoordinate(Angle.FromRadians(Math.Atan2(value.X.Metres, value.Y.Metres)), Angle.FromRadians(zenith), radius);
        }

        public SphericalCoordinate(Angle azimuth, Angle zenith, Length radius)
        {
            Azimuth = azimuth;
            Zenith = zenith;
            Radius = radius;
        }

        public static SphericalCoordinate Invalid = new SphericalCoordinate(Angle.Invalid, Angle.Invalid, Length.Invalid);

        public Angle Azimuth { get; set; }
        public Angle Zenith { get; set; }
        public Length Radius { get; set; }
    }
}
