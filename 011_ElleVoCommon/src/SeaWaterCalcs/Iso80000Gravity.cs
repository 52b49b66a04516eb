using System;
using ElleVo.Common.Units;

namespace ElleVo.Common.SeaWaterCalcs
{
    /// <summary>
    /// The standard acceleration of gravity of ISO 80000-3, the same at every latitude.
    /// </summary>
    public class Iso80000Gravity : SurfaceGravityEquationBase
    {
        public const double StandardGravity = 9.80665;

        public override Double CalculateGravity(Latitude latitude) => StandardGravity;
    }
}
