/*
 * Creates the configuration view, status view and explorer entry for one LeverArmCalculation, and
 * each is bound to the instance given at construction.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.RelativeLeverArm.ViewModels;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using System;

namespace ElleVo.Calculations.RelativeLeverArm.Models
{
    internal class LeverArmCalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly LeverArmCalculation calculation;

        /// <summary>
        /// Rejects null, since every view model created here needs the calculation.
        /// </summary>
        public LeverArmCalculationViewModelFactory(LeverArmCalculation calculation)
        {
            if (calculation == null)
            {
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureLeverArmCalculationViewModel(calculation, dialogButtons);
        }

        public Common.ViewModel.RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // Returned without calling Start, unlike the explorer item's view model below.
            return new LeverArmCalculationStatusViewModel(calculation);
        }

        /// <summary>
        /// Uses the calculation's name at creation time. Its first delegate builds and starts a new
        /// status view model on each call, and its second disposes the object passed to it when
        /// that object is a LeverArmCalculationStatusViewModel.
        /// </summary>
        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(calculation.Name, () =>
            {
                var statusViewModel = new LeverArmCalculationStatusViewModel(calculation);
                statusViewModel.Start();
                return statusViewModel;
            }, o =>
            {
                (o as LeverArmCalculationStatusViewModel)?.Dispose();
            });
        }
    }
}
