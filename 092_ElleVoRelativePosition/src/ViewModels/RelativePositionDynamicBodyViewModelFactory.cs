/*
 * Creates the user interface objects for a dynamic-body relative-position calculation. It provides
 * a configuration view model, no status view, and an explorer entry that opens the configuration
 * view model with Apply and Cancel buttons.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Common.ViewModel;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RelativePosition.Models;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RelativePositionDynamicBodyViewModelFactory : ICalculationViewModelFactory
    {
        private readonly RelativePositionDynamicBody calculation;

        public RelativePositionDynamicBodyViewModelFactory(RelativePositionDynamicBody calculation)
        {
            if (calculation == null)
            {
                // Null is refused at construction, so every create method can use the calculation
                // without checking it.
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureRelativePositionDynamicBodyViewModel(this.calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // This calculation has no status view, so callers receive null.
            return null;
        }

        public ExplorerItem CreateExplorerItem()
        {
            // The name is read once, when the item is made. The delegate builds a fresh view model
            // each time it runs.
            return new ExplorerItem(calculation.Name, () => new ConfigureRelativePositionDynamicBodyViewModel(calculation, DialogButtons.Apply | DialogButtons.Cancel));
        }
    }
}
