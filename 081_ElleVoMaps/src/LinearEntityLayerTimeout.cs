/*
 * Fades opacity in a straight line to zero at TimeoutAge, rounded to one decimal. With a 60 s
 * timeout, initial opacity 1 and an age of 45 s, the value 0.25 rounds to even and gives 0.2.
 */
using System;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    public class LinearEntityLayerTimeout : EntityLayerTimeoutStrategy
    {
        private TimeSpan timeoutAge = TimeSpan.FromSeconds(60.0);

        public LinearEntityLayerTimeout(MapEntityLayer entityLayer) : base(entityLayer)
        {
        }

        public TimeSpan TimeoutAge
        {
            get => timeoutAge;
            set => timeoutAge = MathHelpers.Clamp(value,  TimeSpan.FromSeconds(5.0), TimeSpan.MaxValue);
        }

        protected override double CalculateOpacity(TimeSpan age) => age >= timeoutAge ? 0.0 : Math.Round(InitialOpacity - (InitialOpacity * age.Ticks / timeoutAge.Ticks), 1);
    }
}
