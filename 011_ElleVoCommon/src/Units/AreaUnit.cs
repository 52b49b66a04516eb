using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// The set of area units that can be selected.
    /// </summary>
    public enum AreaUnit
    {
        M2,
        ACRE,
        BARN,
        SQ_CM,
        SQ_FT,
        HECTARE,
        IN2,
        KM2,
        MI2,
        USMI2,
        MM2,
        YD2,
        UM2,

        /// <summary>
        /// Alias of <see cref="M2"/>.
        /// </summary>
        SquareMetres = M2,

        /// <summary>
        /// Alias of <see cref="SQ_FT"/>.
        /// </summary>
        SquareInternationalFeet = SQ_FT
    }
}
