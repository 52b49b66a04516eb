/*
 * Carries a FogFilterConfig as event data, so a config can be passed directly where the args are
 * expected. The implicit conversion goes through the constructor, so a null config throws
 * ArgumentNullException instead of producing args.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class FogFilterConfigEventArgs : EventArgs
    {
        public static implicit operator FogFilterConfigEventArgs(FogFilterConfig value)
        {
            return new FogFilterConfigEventArgs(value);
        }

        public static explicit operator FogFilterConfig(FogFilterConfigEventArgs e)
        {
            return e.FogFilterConfig;
        }

        public FogFilterConfigEventArgs(FogFilterConfig value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            this.FogFilterConfig = value;
        }

        public FogFilterConfig FogFilterConfig { get; private set; }
    }
}
