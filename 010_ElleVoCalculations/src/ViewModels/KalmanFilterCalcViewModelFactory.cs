/*
 * Factory for a horizontal Kalman filter calculation adapter. It creates the adapter's edit screen
 * with the caller's buttons, its status view and its explorer item, and it can show the adapter on
 * a map. AddToMap has the parent map layer create an entity layer and registers a wrapping layer
 * view model; RemoveFromMap removes it again by the adapter's Id.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.ViewModels
{
    internal class KalmanFilterCalcViewModelFactory : ICalculationViewModelFactory, IHaveMapLayer
    {
        private readonly HorizontalKalmanFilterCalculationAdapter _calculation;

        public KalmanFilterCalcViewModelFactory(HorizontalKalmanFilterCalculationAdapter calculation)
        {
            // A null adapter is refused at construction, since every view model and map layer here
            // is built from it.
            if (calculation == null) throw new ArgumentNullException();
            _calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new EditKalmanFilterCalculationAdapterViewModel(_calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new StatusHorizontalKalmanFilterAdapterViewModel(_calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return new StatusHorizontalKalmanFilterAdapterExplorerItem(_calculation);
        }

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The entity layer comes from the parent map layer and is then wrapped together with
            // the adapter.
            var entityLayer = parentMapLayerViewModel.CreateEntityLayer(_calculation);

            parentMapLayerViewModel.AddMapEntityLayerViewModel(new CalculationMapEntityLayerViewModel(entityLayer, _calculation));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Lookup is by the adapter's Id, so the same adapter must be used for both adding and
            // removing.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(_calculation.Id);
        }
    }
}
