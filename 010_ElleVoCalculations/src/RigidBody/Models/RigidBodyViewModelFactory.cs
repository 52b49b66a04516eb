/*
 * Supplies the configuration dialog and status view models for one rigid body calculation. No
 * explorer item is provided, so CreateExplorerItem returns null.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.RigidBody.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.RigidBody.Models
{
    class RigidBodyViewModelFactory : ICalculationViewModelFactory
    {
        readonly RigidBodyCalculation _calculation;
        public RigidBodyViewModelFactory(RigidBodyCalculation calculation)
        {
            // A null calculation throws here, at construction, not later when a view model is
            // first built.
            _calculation = calculation ?? throw new ArgumentNullException();
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureRigidBodySaveableViewModel(_calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new RigidBodyStatusViewModel(_calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return null;
        }
    }
}
