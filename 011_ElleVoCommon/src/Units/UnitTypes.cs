/*
 * A flags enum in which Both is Metric|Imperial (3), so HasFlag(Metric) is true for Both.
 */
using System;
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    [Flags]
    public enum UnitTypes
    {
        Metric =1,
        Imperial=2,
        Both=Metric|Imperial
    }
}
