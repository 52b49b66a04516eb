using System;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.TowedBody.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    /// <summary>
    /// Class LocalViewModelFactory.
    /// </summary>
    internal class LocalViewModelFactory : IConnectionViewModelFactory
    {
        private readonly LocalTowedBody localTowedBody;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalViewModelFactory"/> class.
        /// </summary>
        /// <param name="userObservationSource">The user observation source.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public LocalViewModelFactory(LocalTowedBody userObservationSource)
        {
            // A null body throws at once, since every map and view model built here needs it.
            this.localTowedBody = userObservationSource ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Creates the configuration view model.
        /// </summary>
        /// <param name="dialogButtons"></param>
        /// <returns>System.Object.</returns>
        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons) => 
            new LocalTowedBodyConfigViewModel(this.localTowedBody, dialogButtons);

        /// <summary>
        /// Gets the explorer symbol.
        /// </summary>
        /// <value>The explorer symbol.</value>
        public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.IconTowedBody);

        /// <summary>
        /// Adds to map.
        /// </summary>
        /// <param name="parentMapLayerViewModel">The parent map layer view model.</param>
        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The entity layer is keyed to this body, and RemoveFromMap removes it again by the
            // body's Id.
            var mapEntityLayer = parentMapLayerViewModel.CreateEntityLayer(this.localTowedBody);
            parentMapLayerViewModel.AddMapEntityLayerViewModel(new ViewModels.MapViewModel(this.localTowedBody, mapEntityLayer));
        }

        /// <summary>
        /// Removes from map.
        /// </summary>
        /// <param name="parentMapLayerViewModel">The parent map layer view model.</param>
        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel) => 
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(this.localTowedBody.Id);

        /// <summary>
        /// Creates the map 3 d layer.
        /// </summary>
        /// <param name="layerControl">The layer control.</param>
        /// <returns>IDisposable.</returns>
        public IDisposable CreateMap3DLayer(LayerControl layerControl) => 
            new TowedBody3DMap(layerControl, this.localTowedBody);

        /// <summary>
        /// Creates the map3 DX layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <exception cref="NotSupportedException"></exception>
        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer) => 
            throw new NotSupportedException();
    }
}
