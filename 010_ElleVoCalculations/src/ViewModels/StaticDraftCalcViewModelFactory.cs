/*
 * Builds the view models for a static draft calculation. Only a configuration screen is produced;
 * status view model and explorer item requests both yield null.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.ViewModels
{
    class StaticDraftCalcViewModelFactory : ICalculationViewModelFactory
    {
        private StaticDraftCalculation calculation;

        public StaticDraftCalcViewModelFactory(StaticDraftCalculation calculation)
        {
            // A null calculation is rejected at once, so each later Create call can pass it on
            // unchecked.
            if (calculation == null)
            {
                throw new ArgumentNullException();
            }
            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureStaticDraftCalculationViewModel(calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // Returns null because no status view exists for this calculation, so callers must
            // check before use.
            return null;
        }

        public ExplorerItem CreateExplorerItem()
        {
            return null;
        }
    }
}
