/*
 * Creates the configuration view, the status view and the explorer entry for one tide calculation.
 */
using System;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Tide.Models;

namespace ElleVo.Calculations.Tide.ViewModels
{
    #region TideCalculationViewModelFactory

    internal class TideCalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly TideCalculation calculation;
        public TideCalculationViewModelFactory(TideCalculation calculation)
        {
            // A null calculation is rejected, so every view created here has one.
            if (calculation == null)
                throw new ArgumentNullException();

            this.calculation = calculation;
        }
        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureCalculationViewModel(this.calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new CalculationStatusViewModel(this.calculation);
        }

        /// <summary>
        /// The explorer item takes the name once, at creation time. Its first callback builds and
        /// starts a new status view model each time it is invoked, and the second disposes the
        /// object it is given if that is a CalculationStatusViewModel.
        /// </summary>
        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(calculation.Name,
                () =>
                {
                    var viewModel = new CalculationStatusViewModel(calculation);
                    viewModel.Start();
                    return viewModel;
                },
                (o) => (o as CalculationStatusViewModel)?.Dispose());
        }
    }

    #endregion
}
