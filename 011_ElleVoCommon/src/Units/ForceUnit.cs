using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// The set of force units that can be selected.
    /// </summary>
    public enum ForceUnit
    {
        N,
        KN,
        KGF,
        LBF,
        T,
        D,
        MGF,
        MegaNewton,
        Kip
    }
}
