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
        tonfUSft,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        lbfinch = lbfin,
        lfus = tonfUSft
    }
}
