/*
 * Creates the user interface objects for a local rigid transform calculation. These are a
 * configuration view model, an unstarted status view model, and an explorer entry that builds,
 * starts and later disposes its own status view model.
 */
using System.Windows;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Common.ViewModel;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RelativePosition.Models;
using ElleVo.Guidance.Models;
using Caliburn.Micro;
using ElleVo.NavViewCore.Guidance;
using System;
using ElleVo.Common.Commands;
using Application = System.Windows.Application;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RigidTransformLocalViewModelFactory : ICalculationViewModelFactory
    {
        private readonly RigidTransformLocal calculation;

        public RigidTransformLocalViewModelFactory(RigidTransformLocal calculation)
        {
            if (calculation == null)
            {
                // Null is refused at construction, so the create methods never need to check it.
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureRigidTransformLocalViewModel(this.calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // The view model is returned without being started.
            return new RigidTransformLocalStatusViewModel(calculation);
        }
        
        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(calculation.Name, () =>
            {
                var vm = new RigidTransformLocalStatusViewModel(calculation);
                // This one is started before it is returned, unlike the one from
                // CreateStatusViewModel.
                vm.Start();
                return vm;
            }, o => (o as IDisposable)?.Dispose());
        }
    }
}
