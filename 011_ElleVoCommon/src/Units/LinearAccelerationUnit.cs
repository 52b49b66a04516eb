using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Acceleration in metres or centimetres per second squared.
    /// </summary>
    public enum LinearAccelerationUnit
    {
        M_PER_S2,
        CM_PER_S2
    }
}
