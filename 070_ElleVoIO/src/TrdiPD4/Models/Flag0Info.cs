/*
 * Reads the flag-0 line, which IsMe identifies by its leading '0'. The ensemble number is at field
 * 1, and year through second occupy fields 2 to 7.
 */
using System;

namespace ElleVo.IO.TrdiPD4.Models
{
    public static class Flag0Info
    {
        /// <summary>
        /// Member values are the field indices, 0 to 7 in declaration order.
        /// </summary>
        private enum Flag0Fields
        {
            Flag = 0,

            EnsembleNumber,

            Year,

            Month,

            Day,

            Hour,

            Minute,

            Second
        }

        public static DateTime GetFlag0Time(this string[] split)
        {
            var year = split.GetInt((int) Flag0Fields.Year);
            var month = split.GetInt((int) Flag0Fields.Month);
            var day = split.GetInt((int) Flag0Fields.Day);
            var hour = split.GetInt((int) Flag0Fields.Hour);
            var minute = split.GetInt((int) Flag0Fields.Minute);
            var second = split.GetInt((int) Flag0Fields.Second);

            // The DateTime constructor throws if any part is out of range, e.g. month 13.
            var time = new DateTime(year, month, day, hour, minute, second);

            // Labels the value as UTC without shifting it.
            return DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }

        public static int GetFlag0EnsembleNumber(this string[] split)
        {
            var ensembleNumber = split.GetInt((int) Flag0Fields.EnsembleNumber);
            return ensembleNumber;
        }

        public static bool IsMe(string line)
        {
            return line[0] == '0';
        }
    }
}
