/*
 * Supplies the user-interface pieces for a local true-wind connection: its configuration dialog,
 * its explorer icon and its 2D map layer. Each is built around the single LocalEnvironmental
 * passed in, and both 3D map methods return null.
 */
using System;
using Caliburn.Micro;
using ElleVo.ConnectionService.Environmental.ViewModels;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.ConnectionService.Environmental.Models
{
    class LocalViewModelFactory : IConnectionViewModelFactory
    {
        private readonly LocalEnvironmental localEnvironmental;

        public LocalViewModelFactory(LocalEnvironmental userObservationSource)
        {
            // A null source throws at construction, so every later method can use the field
            // without checks.
            localEnvironmental = userObservationSource ?? throw new ArgumentNullException();
        }

        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new LocalEnvironmentalConfigViewModel(localEnvironmental, dialogButtons);
        }

        public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.Curved_Meter);

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Add a Map Entity Layer
            var mapEntityLayer = parentMapLayerViewModel.CreateEntityLayer(localEnvironmental);
            // The entity layer is created first and then wrapped in a map view model that draws
            // this connection on it.
            parentMapLayerViewModel.AddMapEntityLayerViewModel(new ViewModels.MapViewModel(localEnvironmental, mapEntityLayer));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Removal looks the layer up by the connection's Id.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(localEnvironmental.Id);
        }

        public IDisposable CreateMap3DLayer(Maps3D.Models.LayerControl layerControl)
        {
            return null;
        }

        public Maps3DX.ViewModels.IUpdateable3DxMapItem CreateMap3DxLayer(Maps3DX.MapLayers.GroupLayer layer)
        {
            return null;
        }
    }
}
