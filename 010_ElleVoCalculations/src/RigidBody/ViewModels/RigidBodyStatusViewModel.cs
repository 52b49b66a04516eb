/*
 * Status view model bound to a rigid body calculation whose UpdateData override does nothing.
 */
namespace ElleVo.Calculations.RigidBody.ViewModels;

using System;
using Common.ViewModel;
using Models;

internal class RigidBodyStatusViewModel : RealTimeUIViewModelBase
{
    private readonly RigidBodyCalculation _calculation;

    public RigidBodyStatusViewModel(RigidBodyCalculation calculation)
    {
        // A null calculation throws ArgumentNullException.
        _calculation = calculation ?? throw new ArgumentNullException();
    }

    protected override void UpdateData()
    {
    }
}
