using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum AngularVelocityUnit
    {
        RAD_PER_S,
        RAD_PER_M,
        RAD_PER_H,

        DEG_PER_S,
        DEG_PER_M,
        DEG_PER_H,

        REV_PER_S,
        REV_PER_M,
        REV_PER_H,

        /// <summary>
        /// Seconds per Arc unit.
        /// </summary>
        SEC_PER_A,
        MSEC_PER_A,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        RadiansPerSecond = RAD_PER_S,
        RadiansPerMinute = RAD_PER_M,
        RadiansPerHour = RAD_PER_H,
        DegreesPerSecond = DEG_PER_S,
        DegreesPerMinute = DEG_PER_M,
        DegreesPerHour = DEG_PER_H,
        RevolutionsPerSecond = REV_PER_S,
        RevolutionsPerMinute = REV_PER_M,
        RevolutionsPerHour = REV_PER_H,
        ArcsecondsPerYear = SEC_PER_A,
        MilliarcsecondsPerYear = MSEC_PER_A
    }

    /// <summary>
    /// These values line up with the codes of the same name in AngleUoMCode.
    /// </summary>
    public enum AngularVelocityUoMCode
    {
        MilliArcSecondsPerYear = 1032,
        ArcSecondsPerYear = 1043,
        RadiansPerSecond = 1035
    }
}
