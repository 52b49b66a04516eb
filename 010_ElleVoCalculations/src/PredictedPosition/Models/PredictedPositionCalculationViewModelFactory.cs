/*
 * Builds the configuration dialog and status view models for one calculation, handing each the
 * same calculation instance; CreateExplorerItem returns null.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.PredictedPosition.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using System;

namespace ElleVo.Calculations.PredictedPosition.Models;

/// <summary>
/// Represents the predicted position calculation view factory.
/// </summary>
internal class PredictedPositionCalculationViewModelFactory : ICalculationViewModelFactory
{
    private readonly PredictedPositionCalculation calculation;

    public PredictedPositionCalculationViewModelFactory(PredictedPositionCalculation calculation)
    {
        // A null calculation is rejected here, so every view model created later has one.
        this.calculation = calculation ?? throw new ArgumentNullException();
    }

    /// <inheritdoc/>
    public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        => new ConfigurePredictedPositionCalculationViewModel(calculation, dialogButtons);

    /// <inheritdoc/>
    public RealTimeUIViewModelBase CreateStatusViewModel()
        => new PredictedPositionCalculationStatusViewModel(calculation);

    /// <inheritdoc/>
    public ExplorerItem CreateExplorerItem()
    {
        return null;
    }
}
