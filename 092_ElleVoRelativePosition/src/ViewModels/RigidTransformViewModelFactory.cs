/*
 * Creates the user interface objects for a rigid transform calculation: a configuration view
 * model, an unstarted status view model, and an explorer entry whose status view model is started
 * on creation and disposed by the item's cleanup delegate.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RelativePosition.Models;
using System;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RigidTransformViewModelFactory : ICalculationViewModelFactory
    {
        private readonly RigidTransform calculation;

        public RigidTransformViewModelFactory(RigidTransform calculation)
        {
            if (calculation == null)
            {
                // A null calculation is refused here, so the other methods can use it directly.
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureRigidTransformViewModel(this.calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new RigidTransformStatusViewModel(calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(calculation.Name, () =>
            {
                var vm = new RigidTransformStatusViewModel(calculation);
                // Started before it is returned, unlike the instance from CreateStatusViewModel.
                vm.Start();
                return vm;
            }, o => (o as RigidTransformStatusViewModel)?.Dispose());
        }
    }
}
