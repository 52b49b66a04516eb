/*
 * Declares a guidance object whose base is given the fixed name "Calculations".
 */
using ElleVo.Calculations.ViewModels;
using ElleVo.Guidance.Models;

namespace ElleVo.Calculations.Models
{
        internal class CalculationGuidance : GuidanceObject
        {
                public CalculationGuidance() : base("Calculations")
                {
                }
        }
}
