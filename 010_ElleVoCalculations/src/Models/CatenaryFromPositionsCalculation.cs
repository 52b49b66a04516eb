/*
 * Declares an internal class whose only member is a parameterless constructor.
 */
using ElleVo.Common.Units;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    internal class CatenaryFromPositionsCalculation
    {
        public CatenaryFromPositionsCalculation() { }
    }
}
