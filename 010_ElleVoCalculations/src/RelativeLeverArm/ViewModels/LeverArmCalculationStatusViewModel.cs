/*
 * Exposes the live state of a lever-arm calculation to a status view as display strings and
 * validity flags. The constructor takes a snapshot of calculation.State and copies the name. When
 * the base class calls UpdateData, the snapshot is compared with the calculation's current State
 * using ==; if they differ, the new state is swapped in and one notification covers every
 * property. Each text property formats one part of that snapshot, and each Valid property tests
 * one bit of its CalculationStateFlags, so a view can show a value next to whether it is valid.
 */
using System;
using ElleVo.Common.ViewModel;
using ElleVo.Calculations.RelativeLeverArm.Events;
using ElleVo.Calculations.RelativeLeverArm.Models;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Calculations.RelativeLeverArm.ViewModels;

internal class LeverArmCalculationStatusViewModel : RealTimeUIViewModelBase
{
    #region fields

    private readonly LeverArmCalculation calculation;

    /// <summary>
    /// Snapshot that every display property reads from; it is replaced only in UpdateData.
    /// </summary>
    private CalculationState calculationState;

    #endregion

    #region constructor

    public LeverArmCalculationStatusViewModel(LeverArmCalculation calculation)
    {
        this.calculation = calculation;
        calculationState = calculation.State;
        UpdateConfigFromModel();
        // This subscription is removed in OnDispose, so after disposal the calculation's event no
        // longer references this view model.
        this.calculation.StateChanged += OnStateChanged;
    }

    #endregion

    #region properties

    private string name;
    public string Name
    {
        get => name;
        set
        {
            if (name != value)
            {
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
    }

    public string ReferenceGeographic2D =>
        calculationState.ReferenceGeographic2D.ToFormattedPositionString(" ");

    public string ReferenceElevation =>
        calculationState.ReferenceElevation.ToElevationString();

    public string ReferenceHeading =>
        calculationState.ReferenceHeading.ToDisplayAngleString();

    /// <summary>
    /// Pitch and roll are joined with a single space into one display string.
    /// </summary>
    public string ReferencePitchRoll =>
        calculationState.ReferencePitch.ToDisplayAngleString()
        + " " + calculationState.ReferenceRoll.ToDisplayAngleString();

    public bool ReferenceGeographic2DValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.ReferenceGeographic2DValid);

    public bool ReferenceElevationValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.ReferenceElevationValid);

    public bool ReferenceHeadingValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.ReferenceHeadingValid);

    public bool ReferenceAttitudeValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.ReferenceAttitudeValid);

    public string MeasuredGeographic2D =>
        calculationState.MeasuredGeographic2D.ToFormattedPositionString(" ");

    public string MeasuredElevation =>
        calculationState.MeasuredElevation.ToElevationString();

    public bool MeasuredGeographic2DValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.MeasuredGeographic2DValid);

    public bool MeasuredElevationValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.MeasuredElevationValid);

    public string LeverArm =>
        calculationState.LeverArm.ToFormattedString(", ");

    public bool LeverArmValid =>
        calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.LeverArmValid);

    #endregion

    #region methods

    private void OnStateChanged(object sender, EventArgs e)
    {
    }

    private void UpdateConfigFromModel()
    {
        Name = calculation.Name;
    }

    protected override void UpdateData()
    {
        // Skipping an unchanged state avoids refreshing every binding on each update.
        if (calculationState == calculation.State)
        {
            return;
        }

        calculationState = calculation.State;
        // By the INotifyPropertyChanged convention, an empty property name signals that all
        // properties may have changed. That covers every derived property here in one call.
        RaisePropertyChanged(string.Empty);
    }

    protected override void OnDispose()
    {
        calculation.StateChanged -= OnStateChanged;
        base.OnDispose();
    }

    #endregion
}
