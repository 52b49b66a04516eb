using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// The set of torque units that can be selected.
    /// </summary>
    public enum TorqueUnit
    {
        Nm,
        kNm,
        dNm,
        daNm,
        ftlbf,
        kftlbf,
        kgfm,
        lbfin,
        tonfUSft
    }
}
