/*
 * Extends the long navigation message with a UTC reading of its time tag. When requested, it also
 * replaces the latency with the gap between the UTC form of the local system time and that message
 * time.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.IO.Lodestar.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    ///     Represents a long navigation message combined with a UTC time tag
    /// </summary>
    internal class LongNavigationDataUtc : LongNavigationData
    {
        public LongNavigationDataUtc(TimeSpan sysTime, byte[] buffer, int offset, int count, int crsCode,
            bool useMessageTime, IReprojectObservations reprojector)
            : base(sysTime, buffer, offset, count, crsCode, reprojector)
        {
            if (useMessageTime)
            {
                // The latency is positive when the message time is earlier than the converted
                // system time. Without useMessageTime, this constructor leaves the base-class
                // latency untouched.
                Latency = LatencyFromMessageTime(sysTime, MessageTimeUtc);
            }
        }

        /// <summary>
        ///  Message Time of Measurement, UTC
        /// </summary>
        public DateTime MessageTimeUtc => (TimeTag.TotalSeconds * 10).UnixTimestampToDateTime();

        private static TimeSpan LatencyFromMessageTime(TimeSpan systemTime, DateTime utcDateTime)
        {
            var systemTimeAsUtc = TimeController.UtcFromSystem(systemTime);
            return systemTimeAsUtc - utcDateTime;
        }

        public override DataSentenceViewModel ViewModel => new LongNavigationDataUtcViewModel(this);
    }
}
