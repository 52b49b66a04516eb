/*
 * Builds the user interface objects tied to one UsblCalculation: the configuration dialog view
 * model, a status view model, and the explorer tree entry.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Usbl.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using System;

namespace ElleVo.Calculations.Usbl.Models
{
    class UsblCalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly UsblCalculation calculation;

        public UsblCalculationViewModelFactory(UsblCalculation calculation)
        {
            // A null calculation is rejected here, so every view model created below receives a
            // non-null calculation.
            this.calculation = calculation ?? throw new ArgumentNullException();
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureUsblCalculationViewModel(calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new UsblCalculationStatusViewModel(calculation);
        }

        /// <summary>
        /// Each run of the item's factory delegate creates and starts a new status view model. The
        /// disposal delegate disposes only UsblCalculationStatusViewModel objects and ignores
        /// anything else. The label is the calculation's Name at the time the item is created.
        /// </summary>
        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(calculation.Name,
                () =>
                {
                    var vm = new UsblCalculationStatusViewModel(calculation);
                    vm.Start();
                    return vm;
                }, o => (o as UsblCalculationStatusViewModel)?.Dispose());
        }
    }
}
