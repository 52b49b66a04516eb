/*
 * Creates the configuration dialog, the status view and the explorer entry for one DTM elevation
 * calculation, each bound to that same calculation instance.
 */
using ElleVo.Calculations.DtmElevationCalculation.ViewModels;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.DtmElevationCalculation.Models
{
    internal class DtmElevationCalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly DtmElevationCalculation calculation;

        public DtmElevationCalculationViewModelFactory(DtmElevationCalculation calculation)
        {
            // A null calculation throws here, so every view model built later has a calculation.
            if (calculation == null)
                throw new System.ArgumentNullException();
            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureDtmElevationCalculationViewModel(calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new DtmElevationCalculationStatusViewModel(calculation);
        }

        /// <summary>
        /// The name is read once when the item is built, so a later rename does not change it here.
        /// The first delegate builds and starts a new status view on each call; the second disposes
        /// whatever it is given if that is a status view.
        /// </summary>
        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem
            (
                calculation.Name,
                () =>
                {
                    var viewModel = new DtmElevationCalculationStatusViewModel(calculation);
                    viewModel.Start();
                    return viewModel;
                },
                o =>
                {
                    (o as DtmElevationCalculationStatusViewModel)?.Dispose();
                }
            );
        }


    }
}
