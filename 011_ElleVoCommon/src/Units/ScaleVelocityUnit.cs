/*
 * Scale-change rate units, numbered from 0. EpsgScaleVelocityUnit carries EPSG codes for the same
 * rates.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum ScaleVelocityUnit
    {
        UnityPerSecond,
        PpmPerYear,
        PpbPerYear
    }
}
