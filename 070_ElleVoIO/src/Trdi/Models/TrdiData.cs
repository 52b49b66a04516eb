/*
 * Plain byte holders for PD0 timestamps, durations, firmware versions and ensemble headers, filled
 * field by field by the section parsers.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    #region Common Data structures

    public class TimeType
    {
        public byte Minute;
        public byte Second;
        public byte Sec100;
    }

    public class DateTimeType
    {
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;
        public byte Sec100;

        /// <summary>
        /// Year is counted from 2000 and Sec100 is dropped. Out-of-range bytes such as month 0 make
        /// the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public DateTime DateTime => new DateTime(Year + 2000, Month, Day, Hour, Minute, Second);
    }

    public class VersionType
    {
        public byte Version;
        public byte Revision;
    }

    public class HeaderType
    {
        public byte ID;
        public Int16 CheckSumOffset;
        public byte Spate;
        public byte NDataTypes;
        public UInt16[] Offset;
    }

    #endregion
}
