/*
 * Builds the configuration screens and explorer entry for one angular-acceleration calculation,
 * which must be given at construction.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RemoteMotion.Models;
using ElleVo.Common.ViewModel;

namespace ElleVo.RemoteMotion.ViewModels
{
    class AngularAccelerationCalculationViewModelFactory : ICalculationViewModelFactory
    {
        AngularAccelerationCalculation calculation;
        public AngularAccelerationCalculationViewModelFactory(AngularAccelerationCalculation calculation)
        {
            if (calculation == null)
            {
                throw new ArgumentNullException();
            }
            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // Dialog buttons are set only on this path; screens made by the explorer item are
            // built without them.
            return new ConfigureAngularAccelerationCalculationViewModel(calculation) { DialogButtons = dialogButtons };
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // This calculation provides no status view.
            return null;
        }

        public ExplorerItem CreateExplorerItem()
        {
            // The name is read once when the item is built, while the lambda builds a new
            // configuration screen every time it runs.
            return new ExplorerItem(calculation.Name, () => { return new ConfigureAngularAccelerationCalculationViewModel(calculation); }, null);
        }
    }
}
