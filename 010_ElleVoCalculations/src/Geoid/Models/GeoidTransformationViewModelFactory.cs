/*
 * Creates the configuration screen, the live status view model and the explorer entry, all bound
 * to one GeoidTransformation.
 */
using System;
using ElleVo.Calculations.Geoid.ViewModels;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.Geoid.Models
{
    internal class GeoidTransformationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly GeoidTransformation calculation;

        public GeoidTransformationViewModelFactory(GeoidTransformation calculation)
        {
            // A null calculation throws at once, so the factory methods never see null.
            this.calculation = calculation ?? throw new ArgumentNullException();
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureGeoidTransformationViewModel(calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new GeoidTransformationStatusViewModel(calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            // The explorer item's open delegate starts a new status view model on each call. Its
            // close delegate disposes only GeoidTransformationStatusViewModel instances and
            // ignores anything else.
            return new ExplorerItem(calculation.Name, () =>
            {
                var viewModel = CreateStatusViewModel();
                viewModel.Start();
                return viewModel;
            }, o => (o as GeoidTransformationStatusViewModel)?.Dispose());
        }
    }
}
