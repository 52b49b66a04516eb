/*
 * Supplies the view models a remote magnetic field connection needs: a configuration screen, an
 * explorer icon, and a 2D map layer that is added to or removed from a parent map layer view
 * model. The constructor rejects a null connection but keeps the logger factory as given and
 * passes it on to each map layer view model. Both 3D layer methods return null rather than a
 * layer.
 */
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.MagneticFieldConnection.ViewModels;
using ElleVo.ConnectionService.MagneticFieldConnection.Views;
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
    #region RemoteViewModelFactory

    /// <summary>
    /// Creates the view models for connection summary and editing, and map layer
    /// </summary>
    internal class RemoteViewModelFactory : IConnectionViewModelFactory
    {
        private readonly RemoteMagneticFieldConnection _magneticFieldConnection;

        /// <summary>
        /// Logger factory to create connection & map layer loggers
        /// </summary>
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="magneticFieldConnection"></param>
        /// <param name="loggerFactory"></param>
        public RemoteViewModelFactory(RemoteMagneticFieldConnection magneticFieldConnection,ILoggerFactory loggerFactory)
        {
            _magneticFieldConnection = magneticFieldConnection ?? throw new ArgumentNullException();
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Constructs the summary control for creating and editing
        /// </summary>
        /// <returns></returns>
        public Caliburn.Micro.Screen? CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // A new configuration screen is built on each call, all over the one connection object
            // held by this factory.
            return new RemoteMagneticFieldConnectionViewModel(_magneticFieldConnection, dialogButtons);
        }
 
        public object? ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.Magnetic);
        /// <summary>
        /// Creates the map layer through the parent for this connection, wraps it together with the
        /// connection and logger factory, then registers the wrapper with the parent; RemoveFromMap
        /// undoes this by looking up the same connection Id.
        /// </summary>
        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            var mapLayer = parentMapLayerViewModel.CreateMapLayer(_magneticFieldConnection);
            var viewModel = new MagneticFieldMapLayerViewModel(_magneticFieldConnection, mapLayer,_loggerFactory);
            parentMapLayerViewModel.AddMapLayerViewModel(viewModel);
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(_magneticFieldConnection.Id);
        }

        public IDisposable CreateMap3DLayer(LayerControl layerControl)
        {
            return null;
        }

        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
        {
            return null;
        }
    }
    #endregion RemoteViewModelFactory
}
