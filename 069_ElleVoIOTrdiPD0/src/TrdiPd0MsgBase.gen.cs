using System;

namespace ElleVo.IO.TrdiPd0
{
    /// <summary>
    /// This class represents the time structure in a TeldyneRdi ADCP recording
    /// </summary>
    public class TimeType
    {
        /// <summary>Minutes since : (0,59) min</summary>
        public byte Minute;
        /// <summary>Seconds since : (0,59) s</summary>
        public byte Second;
        /// <summary>Hundredth of a second : (0-99) 1/100 s</summary>
        public byte Sec100;
    }

    /// <summary>
    /// This class represents the DateTimeType structure in a TeldyneRdi ADCP
    /// </summary>
    public class DateTimeType
    {
        /// <summary>Year</summary>
        public byte Year;
        /// <summary>Month</summary>
        public byte Month;
        /// <summary>Day</summary>
        public byte Day;
        /// <summary>Hour</summary>
        public byte Hour;
        /// <summary>minutes</summary>
        public byte Minute;
        /// <summary>Seconds</summary>
        public byte Second;
        /// <summary>Hundredth of seconds</summary>
        public byte Sec100;
        /// <summary>DateTime represenation</summary>
        public DateTime DateTime
        {
            // The year byte is offset by 2000. Sec100 is not carried into the result, so the value
            // has whole-second resolution. The DateTime constructor throws
            // ArgumentOutOfRangeException when Month or Day is 0 or any field is out of range.
            get { return new DateTime(Year + 2000, Month, Day, Hour, Minute, Second); }
        }
    }

    /// <summary>
    /// This class represents a Version number structure in a TeldyneRdi ADCP
    /// </summary>
    public class VersionType
    {
        /// <summary>Version</summary>
        public byte Version;
        /// <summary>Revision</summary>
        public byte Revision;
    }

    /// <summary>
    /// This structure represents a File Message Header in a TeledyneRdi ADCP
    /// </summary>
    public class HeaderType
    {
        /// <summary>This will always be 7f,7f.</summary>
        public byte ID;
        /// <summary>This is a 2 byte checksum minus the Start ID.</summary>
        public short CheckSumOffset;
        /// <summary>Unused.</summary>
        public byte Spate;
        /// <summary>The number of data types that will follow.</summary>
        public byte NDataTypes;
        /// <summary>This will be the value of N from the Data Type</summary>
        public UInt16[] Offset;
    }
}
