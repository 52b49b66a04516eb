/*
 * Supplies the UI pieces for one route-distance trigger calculation: the configuration dialog view
 * model, a status view model, an explorer entry that builds a running status view model on demand,
 * and a map layer. Every piece is bound to the same calculation instance given at construction.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.Trigger.ViewModels
{
    internal class RouteDistanceTriggerCalcViewModelFactory : ICalculationViewModelFactory, IHaveMapLayer
    {
        private readonly RouteDistanceTriggerCalc _calculation;

        public RouteDistanceTriggerCalcViewModelFactory(RouteDistanceTriggerCalc calculation)
        {
            _calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureRouteDistanceTriggerCalculationViewModel(_calculation,
                dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // The status view model is returned without being started. Starting it is left to the
            // caller.
            return new StatusOfRouteDistanceTriggerCalculationViewModel(_calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            // The explorer item builds and starts a fresh status view model each time its content
            // is requested, and disposes it through the cleanup callback. Objects of any other
            // type are ignored by the callback.
            return new ExplorerItem(_calculation.Name,
                () =>
                {
                    var viewModel = new StatusOfRouteDistanceTriggerCalculationViewModel(_calculation);
                    viewModel.Start();
                    return viewModel;
                },
                o => (o as StatusOfRouteDistanceTriggerCalculationViewModel)?.Dispose());
        }

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The entity layer is created for this calculation. RemoveFromMap later finds the
            // layer view model by the calculation's Id.
            var mapEntityLayer = parentMapLayerViewModel.CreateEntityLayer(_calculation);

            parentMapLayerViewModel.AddMapEntityLayerViewModel(
                new RouteDistanceTriggerMapEntityLayerViewModel(mapEntityLayer, _calculation));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(_calculation.Id);
        }
    }
}
