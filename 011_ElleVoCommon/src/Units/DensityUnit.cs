/*
 * Units in which a density value can be expressed. KGM3 is the zero default.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum DensityUnit
    {
        KGM3,
        TenMGM3,
        GCM3,
        GDM3,
        GM3,
        GL,
        GGalUS,
        GGalUK
    }
}
