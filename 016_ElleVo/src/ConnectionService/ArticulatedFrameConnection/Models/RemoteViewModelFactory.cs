/*
 * Supplies the dialog, icon, 2D map view and 3D map layers for a remote articulated frame. It
 * follows the same pattern as the local factory, except that configuration uses the general
 * ArticulatedFrameConfigViewModel. Every view is bound to the frame passed to the constructor.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Collections;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.Fonts;
using System;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    internal class RemoteViewModelFactory : IConnectionViewModelFactory
    {
        private readonly RemoteArticulatedFrame remoteArticulatedFrame;

        public RemoteViewModelFactory(RemoteArticulatedFrame remoteArticulatedFrame)
        {
            // Throws ArgumentNullException, with no parameter name, when no frame is given.
            this.remoteArticulatedFrame = remoteArticulatedFrame ?? throw new ArgumentNullException();
        }

        //
        // IConnectionViewModelFactory implementation

        public Caliburn.Micro.Screen CreateConfigurationViewModel(Framework.DialogButtons dialogButtons)
        {
            return new ArticulatedFrameConfigViewModel(remoteArticulatedFrame, dialogButtons);
        }

        public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.ArticulatedBus);

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The map entity layer must exist before the MapViewModel that wraps it, which gets
            // null as its third argument.
            var mapEntityLayer = parentMapLayerViewModel.CreateEntityLayer(remoteArticulatedFrame);
            parentMapLayerViewModel.AddMapEntityLayerViewModel(new ViewModels.MapViewModel(remoteArticulatedFrame, mapEntityLayer, null));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // Looks the layer up by Config.Id, so it matches what AddToMap added only while that
            // Id is unchanged.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(remoteArticulatedFrame.Id);
        }

        public IDisposable CreateMap3DLayer(LayerControl layerControl)
        {
            // The caller owns the returned disposable layer; this factory keeps no reference to
            // it.
            return new ArticulatedFrame3DMap(layerControl, remoteArticulatedFrame);
        }

        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
        {
            // Returns a new 3Dx map item on every call; repeated calls produce separate items.
            return new ArticulatedFrame3DxMap(layer, remoteArticulatedFrame);
        }
    }
}
