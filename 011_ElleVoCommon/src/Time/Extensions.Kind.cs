using System;

namespace ElleVo.Common.Time
{
    public static partial class Extensions
    {
        /// <summary>
        /// The same instant's ticks with the given kind, as DateTime.SpecifyKind; nothing is
        /// converted.
        /// </summary>
        public static DateTime SpecifyKind(this DateTime dateTime, DateTimeKind kind)
        {
            return DateTime.SpecifyKind(dateTime, kind);
        }
    }
}
