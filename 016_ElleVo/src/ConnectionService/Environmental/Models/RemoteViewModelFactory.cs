/*
 * Builds the UI for a RemoteEnvironmental: its configuration screen, explorer icon and a 2D map
 * entity layer keyed by the connection's Id. No 3D map layer is created.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using ElleVo.ConnectionService.Environmental.ViewModels;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.ConnectionService.Environmental.Models
{
    internal class RemoteViewModelFactory : IConnectionViewModelFactory
    {
        private readonly RemoteEnvironmental remoteEnvironmental;

        public RemoteViewModelFactory(RemoteEnvironmental remoteEnvironmental)
        {
            // Null is rejected here, so every member below can use the connection without its own
            // check.
            this.remoteEnvironmental = remoteEnvironmental ?? throw new ArgumentNullException();
        }

        public Caliburn.Micro.Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new RemoteEnvironmentalConfigViewModel(remoteEnvironmental, dialogButtons);
        }

        public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.ShipWheel);

        /// <summary>
        /// Creates an entity layer for the connection and wraps it in a MapViewModel; RemoveFromMap
        /// later finds and cleans it up by the same connection Id.
        /// </summary>
        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            var mapEntityLayer = parentMapLayerViewModel.CreateEntityLayer(remoteEnvironmental);
            parentMapLayerViewModel.AddMapEntityLayerViewModel(new ViewModels.MapViewModel(remoteEnvironmental, mapEntityLayer));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(remoteEnvironmental.Id);
        }

        /// <summary>
        /// Returns null, so callers get no 3D layer object for this connection.
        /// </summary>
        public IDisposable CreateMap3DLayer(Maps3D.Models.LayerControl layerControl)
        {
            return null;
        }

        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
        {
            throw new NotImplementedException();
        }
    }
}
