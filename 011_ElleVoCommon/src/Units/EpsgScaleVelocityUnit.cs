/*
 * Scale-change rate units with explicit EPSG unit codes as their values, unlike the zero-based
 * ScaleVelocityUnit.
 */
using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.Common.Units
{
    // Partial list from https://www.hdfgroup.org/HDF5/api/H5.format.html#UoM
    public enum EpsgScaleVelocityUnit
    {
        PpbPerYear = 1030,
        UnityPerSecond = 1036,
        PpmPerYear = 1041,
    }
}
