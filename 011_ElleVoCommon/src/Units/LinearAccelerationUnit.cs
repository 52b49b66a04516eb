using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Acceleration in metres or centimetres per second squared.
    /// </summary>
    public enum LinearAccelerationUnit
    {
        M_PER_S2,
        CM_PER_S2,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        MetersPerSecondSquared = M_PER_S2,
        CentimetersPerSecondSquared = CM_PER_S2
    }
}
