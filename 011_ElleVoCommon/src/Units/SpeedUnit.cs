using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.Common.Units
{
    public enum SpeedUnit
    {
        MPS,
        CMPA,
        CMPS,
        DMPS,

        FTPD,
        FTPH,
        FTPMIN,
        FTPMS,
        FTPS,
        FTPUS,

        INPA,
        INPMIN,
        INPS,

        KFTPH,
        KFTPS,
        KMPH,
        KMPS,

        KNOT,

        MPD,
        MPH,
        MPMIN,
        MPMS,
        MIPH,
        MILPYR,
        MMPA,
        MMPS,

        NMPS,

        UMPS,

        /// <summary>
        /// Meter per Arc Unit.
        /// </summary>
        MPA,

        // Longer names for the same units, used by callers written against them. Each one has
        // the value of the short name, so it indexes the same row of SpeedUnits.Units.
        MetresPerSecond = MPS,
        MetersPerSecond = MPS,
        MeterPerSecond = MPS,
        CmPerSec = CMPS,
        FeetPerMinute = FTPMIN,
        Kph = KMPH,
        Knots = KNOT,
        MMPYR = MMPA,
        MPYR = MPA,
        MetresPerYear = MPA
    }

    // Partial list from https://www.hdfgroup.org/HDF5/api/H5.format.html#UoM
    public enum SpeedUomCode
    {
        /// <summary>
        /// Codes line up with the HDF5 UoM list mentioned above.
        /// </summary>
        MPS = 1026, // Meters Per Second

        MMPA = 1027, // Millimetres per year
        CMPA = 1034, // Centimetres per year

        MPA = 1042, // Metres per Second per Arc Unit
    }
}
