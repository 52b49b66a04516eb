/*
 * Holds one true-wind calculation: the reference position, heading and velocity, the measured wind
 * and its frame, and the east and north true-wind components. WithEnvironmental sets the
 * components and prepares speed and direction, which are computed on first read and then cached
 * until the next call. Local calculation fills every input, while states rebuilt from network
 * messages carry only the components, position, heading and time.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.Environmental.Models
{
    class CalculationState
    {
        /// <summary>
        /// Both are assigned only in WithEnvironmental, so TrueWindSpeed and the direction
        /// properties can be read only after that call.
        /// </summary>
        Lazy<Speed> lazyTrueWindSpeed;
        Lazy<Angle> lazyTrueWindDirection;

        public DateTimeOffset LastModified { get; set; }

        public Geographic2D ReferenceGeographic2D { get; set; } = Geographic2D.Invalid;

        public Angle ReferenceHeading { get; set; } = Angle.Invalid;

        public LinearVelocity3D ReferenceLinearVelocity3D { get; set; } = LinearVelocity3D.Invalid;

        public LinearVelocity3D WindLinearVelocity3D { get; set; } = LinearVelocity3D.Invalid;

        public ReferenceFrame WindReferenceFrame { get; set; } = ReferenceFrame.Surface;

        public Angle WindCMinusO { get; set; } = Angle.Zero;

        public Speed TrueWindSpeedEast { get; private set; } = Speed.Invalid;

        public Speed TrueWindSpeedNorth { get; private set; } = Speed.Invalid;

        public Speed TrueWindSpeed => lazyTrueWindSpeed.Value;

        public Angle TrueWindDirectionTo => lazyTrueWindDirection.Value;

        public Angle TrueWindDirectionFrom => lazyTrueWindDirection.Value.Reverse();

        Speed CalculateEnvironmentalSpeed()
        {
            var xValue = TrueWindSpeedEast.MetresPerSecond;
            var yValue = TrueWindSpeedNorth.MetresPerSecond;
            // Magnitude of the east and north components; for example east 3 m/s and north 4 m/s
            // give 5 m/s.
            var speed = Speed.FromMetersPerSecond(Math.Sqrt(xValue * xValue + yValue * yValue));
            return speed;
        }

        Angle CalculateEnvironmentalDirection()
        {
            var angEastNorth = Angle.Bearing(TrueWindSpeedEast, TrueWindSpeedNorth).NormalizePositive();
            return angEastNorth;
        }

        public CalculationState WithEnvironmental(Speed trueWindSpeedEast, Speed trueWindSpeedNorth)
        {
            TrueWindSpeedEast = trueWindSpeedEast;
            TrueWindSpeedNorth = trueWindSpeedNorth;

            lazyTrueWindSpeed = new Lazy<Speed>(CalculateEnvironmentalSpeed);
            lazyTrueWindDirection = new Lazy<Angle>(CalculateEnvironmentalDirection);

            return this;
        }

        public static CalculationState Invalid { get; } = new CalculationState();
    }
}
