/*
 * Creates the configuration screen for a heading-from-positions calculation and passes the dialog
 * buttons straight into that screen's constructor. It returns null for both the status view and
 * the explorer item.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.ViewModels
{
    internal class HeadingFromPositionsCalcViewModelFactory : ICalculationViewModelFactory
    {
        private HeadingFromPositionsCalculation calculation;

        public HeadingFromPositionsCalcViewModelFactory(HeadingFromPositionsCalculation calculation)
        {
            // A null calculation is refused at construction, so the configuration screen is never
            // built without one.
            if (calculation == null) throw new System.ArgumentNullException();
            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureHeadingFromPositionsCalculationViewModel(calculation, dialogButtons);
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
