using System;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    ///     Represents a long navigation message combined with system tie tag
    /// </summary>
    internal class LongNavigationDataSystemTime : LongNavigationData
    {
        /// <summary>
        /// Adds nothing to the base parse; the time tag is exposed as device system time rather
        /// than UTC.
        /// </summary>
        public LongNavigationDataSystemTime(TimeSpan sysTime, byte[] buffer, int offset, int count, int crsCode,
            IReprojectObservations reprojector)
            : base(sysTime, buffer, offset, count, crsCode, reprojector)
        {
        }

        /// <summary>
        ///  The Ixmebex system time of the measurement.
        /// </summary>
        public TimeSpan SonSystemTime => TimeTag;
    }
}
