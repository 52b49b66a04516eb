/*
 * Holds a calculation for a real-time status view; its UpdateData override is empty, so no data is
 * refreshed.
 */
using ElleVo.Calculations.GeoRefLeverArm.Models;
using ElleVo.Common.ViewModel;

namespace ElleVo.Calculations.GeoRefLeverArm.ViewModels
{
    internal class CalculationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly Calculation _calculation;

        public CalculationStatusViewModel(Calculation calculation)
        {
            _calculation = calculation;
        }

        protected override void UpdateData()
        {

        }
    }
}
