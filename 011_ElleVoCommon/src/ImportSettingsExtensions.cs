using System;

namespace ElleVo.Common
{
    public static class ImportSettingsExtensions
    {
        /// <summary>
        /// Gives the DateTimeKind stamped on imported times. Only the three known options map; any
        /// other value throws ArgumentOutOfRangeException naming that value.
        /// </summary>
        public static DateTimeKind GetDateTimeKind(this CustomDateTimeKindOption item)
        {
            switch (item)
            {
                case CustomDateTimeKindOption.Utc:
                    return DateTimeKind.Utc;
                case CustomDateTimeKindOption.Local:
                    return DateTimeKind.Local;
                // Custom Option means the end user entered an offset. The number we receive back will be in UTC time so we use this to get to UTC
                // Offset will be accounted for separately.
                case CustomDateTimeKindOption.Custom:
                    return DateTimeKind.Utc;
                default:
                    throw new ArgumentOutOfRangeException(nameof(item), item, null);
            }
        }
    }
}
