/*
 * Carries a ParticleFilterConfig as event data. The implicit conversion wraps a config by calling
 * the constructor, which throws ArgumentNullException on null, and the explicit conversion reads
 * the property back, throwing NullReferenceException if the args instance itself is null.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class ParticleFilterConfigEventArgs : EventArgs
    {
        public static implicit operator ParticleFilterConfigEventArgs(ParticleFilterConfig value)
        {
            return new ParticleFilterConfigEventArgs(value);
        }

        public static explicit operator ParticleFilterConfig(ParticleFilterConfigEventArgs e)
        {
            return e.ParticleFilterConfig;
        }

        public ParticleFilterConfigEventArgs(ParticleFilterConfig value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            this.ParticleFilterConfig = value;
        }

        public ParticleFilterConfig ParticleFilterConfig { get; private set; }
    }
}
