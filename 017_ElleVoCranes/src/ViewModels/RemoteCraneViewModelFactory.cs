using ElleVo.Cranes.Models;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using System;
using System.Linq;

using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.Cranes.ViewModels
{
    /// <summary>
    /// View model factory for RemoteCrane
    /// </summary>
    class RemoteCraneViewModelFactory : IConnectionViewModelFactory
    {
        private readonly RemoteCrane remoteCrane;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="crane">Remote crane.</param>
        public RemoteCraneViewModelFactory(RemoteCrane crane)
        {
            // A null crane is rejected because every member reads remoteCrane.Crane.
            if (crane == null) { throw new ArgumentNullException(); }

            this.remoteCrane = crane;
        }

        /// <summary>
        /// Create and return a configuration view model for this entity type.
        /// <param name="dialogButtons">Button shown.</param>
        /// </summary>
        public Caliburn.Micro.Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // dialogButtons is not passed on, so the dialog uses the constructor's default
            // buttons.
            return new ConfigureCraneViewModel(this.remoteCrane);
        }

        /// <summary>
        /// The view that can be used to display the menu button for configuration dialog launches.
        /// </summary>
        public object ExplorerSymbol
        {
            get
            {
                return ElleVo.ResourceLibrary.Fonts.IconTextBlock.GetIconTextBlock(ElleVo.ResourceLibrary.Fonts.IconSymbol.Crane);
            }
        }

        /// <summary>
        /// Add an instance of the entity to a parent 2D map layer.
        /// </summary>
        /// <param name="parentMapLayerViewModel">The parent map layer to add a new map entity layer to.</param>
        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            var entityLayer = parentMapLayerViewModel.CreateEntityLayer(this.remoteCrane.Crane);
            // Same layer setup as for real-time cranes, with the Crane model as the map entity and
            // null as the third argument.
            parentMapLayerViewModel.AddMapEntityLayerViewModel(new CraneMapLayer(this.remoteCrane.Crane, entityLayer, null));
        }

        /// <summary>
        /// Remove an instance of the entity from a 2D map.
        /// </summary>
        /// <param name="parentMapLayerViewModel">The parent map layer to remove the map entity layer from.</param>
        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Removal uses Crane.Id as the key, so it has to match the model that AddToMap used.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(this.remoteCrane.Crane.Id);
        }

        /// <summary>
        /// Add an instance of the entity to a 3D map layer.
        /// </summary>
        /// <param name="layerControl">The layer control to add a new 3D layer to.</param>
        /// <returns>IDisposable that can be used to cleanup the view model's hold on this 3D layer.</returns>
        public IDisposable CreateMap3DLayer(LayerControl layerControl)
        {
            // The caller owns the returned layer and disposes it to release its hold on the 3D
            // map.
            return new CraneMap3DLayer(this.remoteCrane.Crane, layerControl);
        }

        /// <summary>
        /// Add an instance of the entity to a 3D map layer.
        /// </summary>
        /// <param name="layer">The GroupLayer to add a new 3D layer to.</param>
        /// <returns>IUpdateable3DxItem object.</returns>
        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
        {
            return new CraneMap3DxLayer(this.remoteCrane.Crane, layer);
        }
    }
}
