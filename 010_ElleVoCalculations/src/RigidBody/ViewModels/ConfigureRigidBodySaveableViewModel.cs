/*
 * Hosts the rigid body configuration editor as a saveable screen. It edits a working
 * RigidBodyConfig built from the calculation's config and reports unsaved changes by comparing the
 * two. On save it hands the working config to the calculation.
 */
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Framework;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureRigidBodySaveableViewModel : SaveableScreen
{
    private readonly RigidBodyCalculation _calculation;

    public ConfigureRigidBodySaveableViewModel(RigidBodyCalculation calculation, DialogButtons dialogButtons)
        : base(dialogButtons)
    {
        _calculation = calculation;
        UpdateFromModel();
    }

    private RigidBodyConfig Config { get; set; }

    public ConfigureRigidBodyViewModel ViewModel { get; private set; }

    protected override void OnInitialize()
    {
        UpdateFromModel();
        base.OnInitialize();
    }

    private void UpdateFromModel()
    {
        // Makes a new working config and a new editor over it, so each call, as on initialize and
        // on revert, discards any unsaved edits.
        Config = new RigidBodyConfig(_calculation.Config);
        ViewModel = new ConfigureRigidBodyViewModel(Config);
        NotifyOfPropertyChange(nameof(ViewModel));
    }

    public override bool HasChanges()
    {
        return !_calculation.Config.Equals(Config);
    }

    public override void SaveChanges()
    {
        // Refresh follows the update so every child editor re-reads its values once the
        // calculation holds the saved config.
        _calculation.UpdateConfig(Config);
        ViewModel.Refresh();
    }

    public override void RevertChanges()
    {
        UpdateFromModel();
    }
}
