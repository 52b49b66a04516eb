using Caliburn.Micro;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.MagneticFieldConnection.ViewModels;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.ResourceLibrary.Fonts;
using Microsoft.Extensions.Logging;
using System;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    /// <summary>
    /// Implements the <see cref="IConnectionViewModelFactory"/> interface to create the
    /// view models for magnetic field connections.
    /// </summary>
    /// <remarks>
    /// Initializes a new instance of the <see cref="LocalViewModelFactory"/> class.<br />
    /// Creates a new <see cref="LocalViewModelFactory"/> object for a magnetic field connection.
    /// </remarks>
    /// <param name="magneticFieldConnection">The magnetic connection for this factory.</param>
    /// <param name="loggerFactory">The logger factory for the connection.</param>
    internal class LocalViewModelFactory(LocalMagneticFieldConnection magneticFieldConnection, ILoggerFactory loggerFactory)
        : IConnectionViewModelFactory
    {
        // the magnetic connection
        private readonly LocalMagneticFieldConnection _magneticFieldConnection
            = magneticFieldConnection ?? throw new ArgumentNullException();
        /// <summary>
        /// Passed to the heat map layer view models so that each layer logs under its own category.
        /// </summary>
        private readonly ILoggerFactory _loggerFactory = loggerFactory;

        /// <summary>
        /// Creates the configuration screen view model.
        /// </summary>
        /// <param name="dialogButtons">A value indicating the dialog buttons to be displayed.</param>
        /// <returns>A configuration screen activatable screen.</returns>
        public Screen? CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // A new view model is created on each call, so dialogs never share edit state.
            return new LocalMagneticFieldConnectionViewModel(_magneticFieldConnection, dialogButtons);
        }

        /// <summary>
        /// Gets the explorer symbol to display for this connection.
        /// </summary>
        public object? ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.Hydrophone);

        /// <summary>
        /// Adds this connection and its elements to the map.
        /// </summary>
        /// <param name="parentMapLayerViewModel">The parent map layer view model.</param>
        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The map layer is keyed to this connection, which lets RemoveFromMap find it again by
            // the connection Id.
            var mapLayer = parentMapLayerViewModel.CreateMapLayer(_magneticFieldConnection);
            var heatMapLayerViewModel = new MagneticFieldMapLayerViewModel(_magneticFieldConnection, mapLayer, _loggerFactory);
            parentMapLayerViewModel.AddMapLayerViewModel(heatMapLayerViewModel);
        }

        /// <summary>
        /// Removes this connection and its elements from the map.
        /// </summary>
        /// <param name="parentMapLayerViewModel">The parent map layer view model.</param>
        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Removes the layer by the connection Id, so it depends on AddToMap having created the
            // layer from this same connection.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(_magneticFieldConnection.Id);
        }

        #region Maps3D

        /// <summary>
        /// Creates the 3D map layer view model for this connection.
        /// </summary>
        /// <param name="layerControl">The parent plugin layer on the 3D map.</param>
        /// <returns>The disposable layer object.</returns>
        public IDisposable? CreateMap3DLayer(LayerControl layerControl)
        {
            // This connection adds nothing to the 3D map; callers have to handle the null result.
            return null;
        }

        /// <summary>
        /// Creates the 3D map layer view model for this connection.
        /// </summary>
        /// <param name="layer">The group layer.</param>
        /// <returns>The <see cref="IUpdateable3DxMapItem"/> object that represents this layer.</returns>
        public IUpdateable3DxMapItem? CreateMap3DxLayer(GroupLayer layer)
        {
            // This connection has no 3DX layer either, so null is returned here too.
            return null;
        }
        #endregion Maps3D
    }
}
