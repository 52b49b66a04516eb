/*
 * Angular acceleration units in three groups, radian, degree and revolution, each per second,
 * minute and hour squared.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum AngularAccelerationUnit
    {
        RAD_PER_S2,
        RAD_PER_M2,
        RAD_PER_H2,

        DEG_PER_S2,
        DEG_PER_M2,
        DEG_PER_H2,

        REV_PER_S2,
        REV_PER_M2,
        REV_PER_H2
    }
}
