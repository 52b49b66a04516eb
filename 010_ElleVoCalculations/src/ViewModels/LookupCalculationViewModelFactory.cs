/*
 * Creates the lookup calculation's edit screen with the given dialog buttons. It returns null for
 * both the status view and the explorer item.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.ViewModels
{
    internal class LookupCalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly LookupCalculation calculation;

        public LookupCalculationViewModelFactory(LookupCalculation calculation)
        {
            // A null calculation is refused at construction, so the edit screen is always built
            // around one.
            if (calculation == null) throw new ArgumentNullException();
            this.calculation = calculation;
        }
        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new LookupCalculationViewModel(calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return null;
        }

        public ExplorerItem CreateExplorerItem()
        {
            return null;
        }
    }
}
