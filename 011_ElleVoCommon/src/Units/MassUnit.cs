using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// The set of mass units that can be selected.
    /// </summary>
    public enum MassUnit
    {
        Kilogram,
        Tonne,
        Pound,
        KiloPound,
        Slug,
        UKTon,
        USTon
    }
}
