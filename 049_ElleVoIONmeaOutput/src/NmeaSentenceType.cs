using System;

namespace ElleVo.IO.NmeaOutput
{
    /// <summary>
    /// The NMEA sentences the output writes, as flags so that several can be chosen at once.
    /// NotSet (no flag) means no sentence has been chosen.
    /// </summary>
    [Flags]
    public enum NmeaSentenceType
    {
        NotSet = 0,
        GGA = 1 << 0,
        GLL = 1 << 1,
        HDT = 1 << 2,
        ZDA = 1 << 3,
        TSS1 = 1 << 4,
        DBT = 1 << 5,
        VBW = 1 << 6,
        VTG = 1 << 7
    }
}
