/*
 * Supplies the user interface objects for a static relative-position calculation. These are a
 * configuration view model, no status view, and an explorer entry that opens that configuration
 * with Apply and Cancel buttons.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Common.ViewModel;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RelativePosition.Models;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RelativePositionStaticViewModelFactory : ICalculationViewModelFactory
    {
        private readonly RelativePositionStatic calculation;

        public RelativePositionStaticViewModelFactory(RelativePositionStatic calculation)
        {
            if (calculation == null)
            {
                // Rejecting null up front lets the create methods dereference the calculation
                // freely.
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureRelativePositionStaticViewModel(this.calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // There is no status view for this calculation, so null is returned.
            return null;
        }

        public ExplorerItem CreateExplorerItem()
        {
            // The name is taken at creation time. Each call of the delegate yields a new
            // configuration view model.
            return new ExplorerItem(calculation.Name, () => new ConfigureRelativePositionStaticViewModel(calculation, DialogButtons.Apply | DialogButtons.Cancel));
        }
    }
}
