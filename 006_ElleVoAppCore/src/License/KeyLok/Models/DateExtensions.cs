using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// Packs a date into one 16-bit key register the way the KEYLOK key stores its dates: bits 15-9
    /// hold the years since 1990, bits 8-5 the month and bits 4-0 the day. Zero means no date. For
    /// example 31 December 2030 is (40 &lt;&lt; 9) | (12 &lt;&lt; 5) | 31 = 0x519F.
    /// </summary>
    internal static class DateExtensions
    {
        private const int BaseYear = 1990;

        /// <summary>
        /// Null for zero. A value that is not a valid date throws, so a corrupt register is never
        /// read as "no date".
        /// </summary>
        public static DateTime? RegisterValueToDate(this ushort value)
        {
            if (value == 0)
                return null;

            var year = BaseYear + (value >> 9);
            var month = (value >> 5) & 0x0F;
            var day = value & 0x1F;

            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Zero for null; only the date part is kept. Dates outside 1990 to 2117 cannot be packed.
        /// </summary>
        public static ushort DateToRegisterValue(DateTime? date)
        {
            if (!date.HasValue)
                return 0;

            var years = date.Value.Year - BaseYear;
            if (years < 0 || years > 0x7F)
                throw new ArgumentOutOfRangeException(nameof(date), date, "The date cannot be stored in a key register.");

            return (ushort)((years << 9) | (date.Value.Month << 5) | date.Value.Day);
        }
    }
}
