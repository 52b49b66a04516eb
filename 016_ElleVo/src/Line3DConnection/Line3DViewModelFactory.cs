/*
 * Connects one Line3D to the UI: its configuration dialog, its explorer icon, and its layers on
 * the 2D map, the 3D map and the 3DX map. Each method builds a new view model bound to the same
 * line. Map removal finds the layer through the line's Id.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Line3DConnection.ViewModels;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.NetworkService;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Maps;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3D.Tools;
using System;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.Line3DConnection
{
    internal class Line3DViewModelFactory : IConnectionViewModelFactory
    {
        private readonly Line3D line3D;

        public Line3DViewModelFactory(Line3D line3D)
        {
            // The line is required, because every view model the factory builds is bound to it.
            if (line3D == null) { throw new System.ArgumentNullException(); }

            this.line3D = line3D;
        }

        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigureLine3DViewModel(this.line3D, dialogButtons);
        }

        public object ExplorerSymbol
        {
            get
            {
                // A new icon element is created on every read rather than shared, so each caller
                // gets its own instance.
                var tb = IconTextBlock.GetIconTextBlock(ElleVo.ResourceLibrary.Fonts.IconSymbol.Connection_Point);
                return tb;

            }
        }

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The parent creates the entity layer, and the new view model is registered with that
            // same parent.
            var entityLayer = parentMapLayerViewModel.CreateEntityLayer(line3D);

            var mapEntityLayerViewModel = new Line3DMapEntityLayerViewModel(line3D, entityLayer);
            parentMapLayerViewModel.AddMapEntityLayerViewModel(mapEntityLayerViewModel);
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // The layer is found by the line's Id, so it must have been added through AddToMap on
            // the same parent.
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(this.line3D.Id);
        }

        public IDisposable CreateMap3DLayer(LayerControl layerControl)
        {
            return new Line3DMap3DViewModel(layerControl, this.line3D);
        }
        public IUpdateable3DxMapItem CreateMap3DxLayer(ElleVo.Maps3DX.MapLayers.GroupLayer layer)
        {
            return new ElleVo.ConnectionService.Line3DConnection.ViewModels.Line3DMap3DxViewModel(layer, this.line3D);
        }
    }
}
