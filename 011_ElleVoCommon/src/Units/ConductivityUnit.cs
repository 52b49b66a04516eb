/*
 * Units in which a conductivity value can be expressed. SM is the zero default.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum ConductivityUnit
    {
        SM,
        MHOM,
        MMHOM,
        MSM
    }
}
