using System;

namespace ElleVo.Common.Las.Core
{
    /// <summary>
    /// The Global Encoding is a 16 bit value
    /// </summary>
    [Flags]
    // ReSharper disable once InconsistentNaming
    public enum GlobalEncoding : ushort
    {
        /// <summary>
        /// Bits combine, e.g. AdjustedStandardGpsTime | Wkt is 17. Bit 1 is still declared but
        /// marked Obsolete, so using it raises a compiler warning.
        /// </summary>
        None = 0,

        // The only place to decide the interpretation of GPS Time Type
        // Clear (GPS Time is Week Time)
        // Set  (GPS Time is Standard Time)
        AdjustedStandardGpsTime = 1 << 0,

        // Waveform Data Packets internal:  No Longer supported by format version 1.3
        [Obsolete]
        WaveformDataPacketsInternal = 1 << 1,

        // Waveform Data Packets external:  (Stored in record that supports this feature)
        WaveformDataPacketsExternal = 1 << 2,

        // Return Numbers have been synthetically generated
        ReturnNumbersSynthetic = 1 << 3,

        // WKT is preferred type, and WKT is in use in the Variable Length Records
        Wkt = 1 << 4
    }
}
