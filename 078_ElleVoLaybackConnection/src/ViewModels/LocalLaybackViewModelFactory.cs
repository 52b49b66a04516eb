/*
 * Connects a LocalLayback to the connection UI. It gives an explorer icon, builds the local
 * configuration dialog, and adds or removes a 2D map layer for the layback. The layer is created
 * and later removed by the layback's Id, so both calls must see the same Id. The 3D layer methods
 * return null, so no 3D layers are created.
 */
using System;

using Caliburn.Micro;

using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.LaybackConnection.Models;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;

using ElleVo.ResourceLibrary;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.LaybackConnection.ViewModels
{
    internal class LocalLaybackViewModelFactory : IConnectionViewModelFactory
    {
        private readonly LocalLayback layback;

        public LocalLaybackViewModelFactory(LocalLayback layback)
        {
            // A null layback throws at once, because every other member uses it without a check.
            if (layback == null) throw new ArgumentNullException();

            this.layback = layback;
        }

        // Explorer
        public Object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.HeightField);
        /// <summary>
        /// The dialog buttons are passed through, and the view model edits this factory's layback.
        /// </summary>
        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons) => new ConfigureLocalLaybackViewModel(layback, dialogButtons);

        // Map
        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The new layer is named after the layback and keyed by its Id, the key RemoveFromMap
            // later uses.
            var mapLayer = parentMapLayerViewModel.CreateMapLayer(layback.Name, layback.Id);

            // The layer view model draws this layback on the layer just created.
            parentMapLayerViewModel.AddMapLayerViewModel(new LaybackMapLayerViewModel(layback, mapLayer));
        }
        
        /// <summary>
        /// The layer is found by the layback's Id, matching the key given in AddToMap.
        /// </summary>
        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel) => parentMapLayerViewModel.RemoveAndCleanupMapLayerViewModel(layback.Id);

        // Map3D
        public IDisposable CreateMap3DLayer(LayerControl layerControl) => null;

        // Map3DX
        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer) => null;
    }
}
