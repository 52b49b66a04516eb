/*
 * Computes a gravity value for a given latitude, using whichever equation the implementation
 * chooses.
 */
using System.ComponentModel.Composition;
using ElleVo.Common.Units;

namespace ElleVo.Common.SeaWaterCalcs
{
    public interface IGravityEquation
    {
        double CalculateGravity(Latitude latitude);
    }
}
