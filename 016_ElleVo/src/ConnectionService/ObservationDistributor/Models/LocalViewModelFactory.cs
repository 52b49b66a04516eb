/*
 * Supplies UI pieces for a local distributor: a configuration screen bound to that distributor and
 * a map-pin icon for the explorer. It adds nothing to 2D maps and returns null for both 3D layer
 * kinds, so this connection has no map presence.
 */
using System;
using ElleVo.ResourceLibrary.Fonts;
using Caliburn.Micro;
using ElleVo.ConnectionService.ObservationDistributor.ViewModels;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal class LocalViewModelFactory : IConnectionViewModelFactory
	{
		private readonly LocalObservationDistributor localObservationDistributor;

		public LocalViewModelFactory(LocalObservationDistributor localObservationDistributor)
		{
			// Every screen this factory builds is bound to the distributor, so a null one is
			// rejected at construction.
			this.localObservationDistributor = localObservationDistributor ?? throw new ArgumentNullException();
		}

		public Screen CreateConfigurationViewModel(Framework.DialogButtons dialogButtons)
		{
			return new LocalObservationDistributorConfigViewModel(localObservationDistributor, dialogButtons);
		}

		public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.MapPinCircle);

		public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
		{
		}

		public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
		{
		}

		public IDisposable CreateMap3DLayer(Maps3D.Models.LayerControl layerControl)
		{
			return null;
		}

		public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
		{
			return null;
		}
	}
}
