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
        Kip,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        NEWTON = N,
        KILONEWTON = KN,
        KILOGRAM_FORCE = KGF,
        POUND_FORCE = LBF,
        TONNE_FORCE = T,
        DYNE = D,
        KILOGRAM_MEGAGRAM = MGF,
        MEGANEWTON = MegaNewton,
        KIP = Kip,
        /// <summary>
        /// Names the ROV drivers (058) use: Pound for pound-force, Kilogram for kilogram-force,
        /// Kilonewton for kilonewtons.
        /// </summary>
        Pound = LBF,
        Kilogram = KGF,
        Kilonewton = KN
    }
}
