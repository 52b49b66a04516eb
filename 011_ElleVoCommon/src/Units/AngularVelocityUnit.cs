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
        MSEC_PER_A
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
