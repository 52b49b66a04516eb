/*
 * Supplies the connection UI for a user observation source: a configuration screen built around
 * the source, and a tree-table icon for the explorer. It adds nothing to or removes nothing from
 * 2D maps, returns null for a 3D layer, and throws NotSupportedException for a 3DX layer.
 */
using System;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.UserObservationConnection.ViewModels;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.Fonts;
namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    internal class NetworkObservationViewModelFactory : IConnectionViewModelFactory
    {
        private readonly UserObservationSource userObservationSource;

        public NetworkObservationViewModelFactory(UserObservationSource userObservationSource)
        {
            // A null source fails here with ArgumentNullException rather than later, when the
            // configuration screen is built.
            this.userObservationSource = userObservationSource ?? throw new ArgumentNullException();
        }
        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new UserObservationSourceConfigViewModel(userObservationSource, dialogButtons);
        }
        public object ExplorerSymbol
        {
            get { return IconTextBlock.GetIconTextBlock(IconSymbol.TreeTable); }
        }

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
        }
        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
        }

        public IDisposable CreateMap3DLayer(LayerControl layerControl)
        {
            return null;
        }

        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
        {
            // Any request for a 3DX layer throws, unlike CreateMap3DLayer, which returns null.
            throw new NotSupportedException();
        }
    }
}
