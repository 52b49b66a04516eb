/*
 * Fades a map entity layer as its data ages. A dispatcher timer checks every 10 seconds how long
 * ago PetThDog was last called and asks the subclass for an opacity for that age. PetThDog makes
 * the layer fully opaque again and restarts the age.
 */
using System;
using System.Windows.Threading;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    public abstract class EntityLayerTimeoutStrategy : IDisposable
    {
        private readonly MapEntityLayer entityLayer;
        private DispatcherTimer timer;

        private double initialOpacity = 1.0;
        private double minOpacityThreshold = 0.2;
        /// <summary>
        /// Before the first PetThDog, the age is measured from DateTime.MinValue, so the first tick
        /// already sees a very large age.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.MinValue;

        protected EntityLayerTimeoutStrategy(MapEntityLayer entityLayer)
        {
            if (entityLayer is null)
            {
                throw new ArgumentNullException();
            }
            this.entityLayer = entityLayer;

            timer = new DispatcherTimer(
                TimeSpan.FromSeconds(10),
                DispatcherPriority.Background,
                OnTimerTick,
                entityLayer.Dispatcher);

            timer.Start();
        }

        public double InitialOpacity
        {
            get => initialOpacity;
            set => initialOpacity = MathHelpers.Clamp(value, 0, 1);
        }

        public double MinOpacityThreshold
        {
            get => minOpacityThreshold;
            set => minOpacityThreshold = MathHelpers.Clamp(value, 0, 1);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            TimeSpan age = DateTime.UtcNow - lastUpdateTime;
            // The tick is skipped when the clock reads at or before the last update.
            if (age > TimeSpan.Zero)
            {
                var opacity = CalculateOpacity(age);

                // Example with the half-life subclass, a 30 s half-life and initial opacity 1: at
                // 70 s the result is about 0.198, which is below the default 0.2 threshold, so the
                // layer is hidden.
                if (opacity < minOpacityThreshold)
                {
                    opacity = 0;
                }

                if (opacity != entityLayer.Opacity)
                {
                    entityLayer.Opacity = opacity;
                }
            }
        }

        protected abstract double CalculateOpacity(TimeSpan age);

        public void PetThDog()
        {
            // PetThDog sets 1.0 directly, not InitialOpacity.
            entityLayer.Opacity = 1.0;
            lastUpdateTime = DateTime.UtcNow;
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Tick -= OnTimerTick;
            timer = null;
        }
    }
}
