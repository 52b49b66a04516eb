using System;

namespace ElleVo.Common.Units
{
    public partial struct Latitude
    {
        /// <summary>
        /// Creates a latitude from decimal degrees in a hemisphere. With a hemisphere the degrees
        /// are taken as a magnitude (South gives a negative latitude); with
        /// <see cref="LatitudeHemisphere.None"/> the sign of the degrees is used.
        /// </summary>
        public Latitude(double decimalDegrees, LatitudeHemisphere hemisphere)
        {
            switch (hemisphere)
            {
                case LatitudeHemisphere.North:
                    this.value = Math.Abs(decimalDegrees);
                    break;
                case LatitudeHemisphere.South:
                    this.value = -Math.Abs(decimalDegrees);
                    break;
                default:
                    this.value = decimalDegrees;
                    break;
            }
        }
    }
}
