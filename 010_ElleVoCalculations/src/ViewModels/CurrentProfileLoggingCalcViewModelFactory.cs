/*
 * Builds the view models for one current-profile logging calculation: an edit screen that gets the
 * caller's dialog buttons, and a status view. Both are bound to the calculation passed at
 * construction. The explorer item method returns null, so this factory supplies none.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.ViewModels
{
    internal class CurrentProfileLoggingCalcViewModelFactory : ICalculationViewModelFactory
    {
        CurrentProfileLoggingCalc calculation;
        public CurrentProfileLoggingCalcViewModelFactory(CurrentProfileLoggingCalc calculation)
        {
            // A null calculation is refused here, so every view model created later is built
            // around a real calculation.
            if (calculation == null) throw new System.ArgumentNullException();
            this.calculation = calculation;
        }
       
        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            var viewModel = new EditCurrentProfileLoggingCalcViewModel(calculation);
            viewModel.DialogButtons = dialogButtons;
            return viewModel;
        }
        
        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new StatusCurrentProfileLoggingCalculationViewModel(calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return null;
        }
     
    }
}
