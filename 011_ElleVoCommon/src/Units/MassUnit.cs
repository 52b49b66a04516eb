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
        USTon,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        MetricTon = Tonne,
        ImperialTon = UKTon,
        UsTon = USTon
    }
}
