/*
 * Turns decimal hours into a TimeSpan, so 1.5 gives ninety minutes.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;

    internal static class LicenseExtensions
    {
        public static TimeSpan ToTimeSpanFromHours(this decimal value)
        {
            return TimeSpan.FromHours((double)value);
        }
    }
}
