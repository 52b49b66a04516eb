/*
 * Creates the configuration and status view models for a Calculation and provides no explorer item
 * for it.
 */
using ElleVo.Calculations.GeoRefLeverArm.ViewModels;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    internal class CalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly Calculation calculation;

        public CalculationViewModelFactory(Calculation calculation)
        {
            // A null calculation is rejected here, so the view models created later always get an
            // instance.
            this.calculation = calculation ?? throw new System.ArgumentNullException();
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new CalculationViewModel(calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new CalculationStatusViewModel(calculation);
        }

        /// <summary>
        /// This calculation has no explorer item, and callers receive null.
        /// </summary>
        public ExplorerItem CreateExplorerItem()
        {
            return null;
        }
    }
}
