/*
 * Supplies the user interface pieces for a local DitGo: a configuration dialog view model and an
 * explorer icon. It adds nothing to 2D or 3D maps, since both map methods do nothing and both
 * layer factories return null.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.DitGo.ViewModels;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.ResourceLibrary.Fonts;
using System;

#nullable enable

namespace ElleVo.ConnectionService.DitGo
{
    internal class LocalViewModelFactory : IConnectionViewModelFactory
    {
        private readonly LocalDitGo localDitGo;

        /// <summary>
        /// A null source throws ArgumentNullException at construction, so every later call has a
        /// LocalDitGo to pass to the view model.
        /// </summary>
        public LocalViewModelFactory(LocalDitGo userObservationSource) => this.localDitGo = userObservationSource ?? throw new ArgumentNullException();

        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons) => new LocalDitGoConfigViewModel(localDitGo, dialogButtons);

        public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.FormSettingsWheels);

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            return;
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            return;
        }

        public IDisposable? CreateMap3DLayer(LayerControl layerControl) => null;

        public IUpdateable3DxMapItem? CreateMap3DxLayer(GroupLayer layer) => null;
    }
}
