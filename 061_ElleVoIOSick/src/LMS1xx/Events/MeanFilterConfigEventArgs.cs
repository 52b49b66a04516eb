/*
 * Carries a MeanFilterConfig as event data, with an implicit conversion from the config and an
 * explicit one back to it. The constructor rejects null, so a null config cannot be raised through
 * this type.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class MeanFilterConfigEventArgs : EventArgs
    {
        public static implicit operator MeanFilterConfigEventArgs(MeanFilterConfig value)
        {
            return new MeanFilterConfigEventArgs(value);
        }

        public static explicit operator MeanFilterConfig(MeanFilterConfigEventArgs e)
        {
            return e.MeanFilterConfig;
        }

        public MeanFilterConfigEventArgs(MeanFilterConfig value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            this.MeanFilterConfig = value;
        }

        public MeanFilterConfig MeanFilterConfig { get; private set; }
    }
}
