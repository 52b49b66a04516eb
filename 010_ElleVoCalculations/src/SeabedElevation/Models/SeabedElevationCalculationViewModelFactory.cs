/*
 * Creates the user-interface objects for one seabed elevation calculation: a configuration view
 * model, a status view model and an explorer item. The explorer item's first delegate builds and
 * starts a new status view model each time it runs, and its second delegate disposes one.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.SeabedElevation.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.SeabedElevation.Models;

internal class SeabedElevationCalculationViewModelFactory : ICalculationViewModelFactory
{
    private readonly SeabedElevationCalculation calculation;

    public SeabedElevationCalculationViewModelFactory(SeabedElevationCalculation calculation)
    {
        // A null calculation throws, so every view model gets a non-null calculation.
        if (calculation == null)
            throw new ArgumentNullException();

        this.calculation = calculation;
    }

    public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
    {
        return new ConfigureSeabedElevationCalculationViewModel(calculation, dialogButtons);
    }

    public RealTimeUIViewModelBase CreateStatusViewModel()
    {
        // Unlike the explorer item's delegate, this does not call Start on the view model.
        return new SeabedElevationCalculationStatusViewModel(calculation);
    }

    public ExplorerItem CreateExplorerItem()
    {
        // The calculation's name is read once, when the item is created.
        return new ExplorerItem(calculation.Name,
            () =>
            {
                var vm = new SeabedElevationCalculationStatusViewModel(calculation);
                vm.Start();
                return vm;
            },
            o => { (o as SeabedElevationCalculationStatusViewModel)?.Dispose(); });
    }
}
