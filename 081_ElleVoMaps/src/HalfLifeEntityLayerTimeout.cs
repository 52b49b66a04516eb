/*
 * Fades opacity exponentially, halving it every HalfLife. With a 30 s half-life, an initial
 * opacity of 1 and an age of 60 s, the layer is at 0.25.
 */
using ElleVo.Common.Helpers;
using System;

namespace ElleVo.Maps
{
    public class HalfLifeEntityLayerTimeout : EntityLayerTimeoutStrategy
    {
        private TimeSpan halfLife = TimeSpan.FromSeconds(30.0);

        public HalfLifeEntityLayerTimeout(MapEntityLayer entityLayer) : base(entityLayer)
        {
        }

        public TimeSpan HalfLife
        {
            get => halfLife;
            // Half-lives below 5 seconds are raised to 5.
            set => halfLife = MathHelpers.Clamp(value, TimeSpan.FromSeconds(5.0), TimeSpan.MaxValue);
        }

        protected override double CalculateOpacity(TimeSpan age) => InitialOpacity * Math.Pow(2, -age.TotalSeconds / halfLife.TotalSeconds);
    }
}
