/*
 * Builds one connection's UI: its configuration dialog, explorer symbol, 2D map layer add and
 * remove, a disposable 3D layer and an updateable 3Dx map item.
 */
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.ViewModels;
using System;

namespace ElleVo.ConnectionService.Interfaces
{
    public interface IConnectionViewModelFactory
    {
        Caliburn.Micro.Screen CreateConfigurationViewModel(DialogButtons dialogButtons);

        object ExplorerSymbol { get; }

        void AddToMap(MapLayerViewModel mapLayerViewModel);
        void RemoveFromMap(MapLayerViewModel mapLayerViewModel);

        IDisposable CreateMap3DLayer(LayerControl layer);
        IUpdateable3DxMapItem CreateMap3DxLayer(Maps3DX.MapLayers.GroupLayer layer);
    }
}
