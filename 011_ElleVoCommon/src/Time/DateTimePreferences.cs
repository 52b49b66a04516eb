/*
 * Holds process-wide display settings for dates and times: a date format, a time format, the
 * combined date-time format built from them, and the DateTimeKind that values are converted to
 * before display. The combined format is cached in a static field and rebuilt by either format
 * setter, so it reads as the date format, a space, then the time format. Defaults are captured
 * once at type initialization. ToDisplayKind is an extension method that applies the chosen kind
 * to a DateTime.
 */
using System;
using System.Globalization;

namespace ElleVo.Common.Time
{
    public static class DateTimePreferences
    {
        private static readonly string defaultTimeDisplayFormat = "HH:mm:ss.f";
        /// <summary>
        /// Read once when the class is initialized, so later changes to CurrentCulture don't alter
        /// this default.
        /// </summary>
        private static readonly string defaultDateDisplayFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        private static readonly DateTimeKind defaultDateTimeKindDisplay = DateTimeKind.Utc;

        private static string displayTimeFormat = defaultTimeDisplayFormat;
        private static string displayDateFormat = defaultDateDisplayFormat;
        /// <summary>
        /// Static field initializers run in textual order, so both parts are already set here; e.g.
        /// "dd/MM/yyyy" and "HH:mm:ss.f" give "dd/MM/yyyy HH:mm:ss.f".
        /// </summary>
        private static string displayDateTimeFormat = displayDateFormat + " " + displayTimeFormat;
        private static DateTimeKind dateTimeKindDisplay = defaultDateTimeKindDisplay;

        public static string DisplayTimeFormat
        {
            get => displayTimeFormat;

            set
            {
                if (value != displayTimeFormat)
                {
                    displayTimeFormat = value;
                    displayDateTimeFormat = displayDateFormat + " " + displayTimeFormat;
                }
            }
        }

        public static string DisplayDateFormat
        {
            get => displayDateFormat;

            set
            {
                if (value != displayDateFormat)
                {
                    displayDateFormat = value;
                    displayDateTimeFormat = displayDateFormat + " " + displayTimeFormat;
                }
            }
        }

        public static string DisplayDateTimeFormat
        {
            get => displayDateTimeFormat;
        }


        public static DateTimeKind DateTimeKindDisplay
        {
            get => dateTimeKindDisplay;

            set
            {
                if (value != dateTimeKindDisplay)
                {
                    dateTimeKindDisplay = value;
                }
            }
        }

        public static DateTime ToDisplayKind(this DateTime dateTime)
        {
            // Local and Utc convert through ToLocalTime and ToUniversalTime, which treat an
            // Unspecified input as the opposite kind; any other setting returns the value
            // unchanged.
            return dateTimeKindDisplay switch
            {
                DateTimeKind.Local => dateTime.ToLocalTime(),
                DateTimeKind.Utc => dateTime.ToUniversalTime(),
                _ => dateTime,
            };
        }

        public static string DefaultTimeDisplayFormat
        {
            get => defaultTimeDisplayFormat;
        }

        public static string DefaultDateDisplayFormat
        {
            get => defaultDateDisplayFormat;
        }
        public static string DefaultDateTimeDisplayFormat
        {
            // Rebuilt from the defaults on each read, independent of the current cached combined
            // format.
            get => defaultDateDisplayFormat + " " + defaultTimeDisplayFormat;
        }

        public static DateTimeKind DefaultDateTimeKindDisplay
        {
            get => defaultDateTimeKindDisplay;
        }
    }
}
