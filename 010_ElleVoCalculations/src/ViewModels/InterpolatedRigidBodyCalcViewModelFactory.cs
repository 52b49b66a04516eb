/*
 * Factory for an interpolated rigid-body calculation that, besides its edit, status and explorer
 * views, can place the calculation on a map. AddToMap asks the parent map layer to create an
 * entity layer for the calculation and registers a layer view model that wraps it. RemoveFromMap
 * later looks that layer up by the calculation's Id and removes it.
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
    internal class InterpolatedRigidBodyCalcViewModelFactory : ICalculationViewModelFactory, IHaveMapLayer
    {
        private readonly InterpolatedRigidBodyCalc _calculation;

        public InterpolatedRigidBodyCalcViewModelFactory(InterpolatedRigidBodyCalc calculation)
        {
            // A null calculation is refused here, because every view model and map layer built
            // below is made from it.
            if (calculation == null) throw new ArgumentNullException();
            _calculation = calculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new EditInterpolatedBodyStateCalcViewModel(_calculation, dialogButtons);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return new StatusInterpolatedRigidBodyCalcViewModel(_calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return new StatusInterpolatedRigidBodyCalcExplorerItem(_calculation);
        }

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The parent map layer creates the entity layer; the wrapping view model pairs that
            // layer with the calculation.
            var entityLayer = parentMapLayerViewModel.CreateEntityLayer(_calculation);

            parentMapLayerViewModel.AddMapEntityLayerViewModel(new CalculationMapEntityLayerViewModel(entityLayer, _calculation));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Removal goes by the calculation's Id, not by the view model object that AddToMap
            // created.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(_calculation.Id);
        }
    }
}
