/*
 * Supplies UI pieces for a remote distributor: its own configuration screen bound to that
 * distributor and the same map-pin explorer icon as the local one. The map hooks do nothing and
 * both 3D layer methods return null, so the connection draws nothing on 2D or 3D maps.
 */
using System;
using ElleVo.ResourceLibrary.Fonts;
using Caliburn.Micro;
using ElleVo.ConnectionService.ObservationDistributor.ViewModels;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.ConnectionService.ObservationDistributor.Models
{
	internal class RemoteViewModelFactory : IConnectionViewModelFactory
	{
		private readonly RemoteObservationDistributor remoteObservationDistributor;

		public RemoteViewModelFactory(RemoteObservationDistributor remoteObservationDistributor)
		{
			// A null distributor is rejected at construction, since every screen this factory
			// makes is bound to one.
			this.remoteObservationDistributor = remoteObservationDistributor ?? throw new ArgumentNullException();
		}

		public Screen CreateConfigurationViewModel(Framework.DialogButtons dialogButtons)
		{
			return new RemoteObservationDistributorConfigViewModel(remoteObservationDistributor, dialogButtons);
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

		public IUpdateable3DxMapItem CreateMap3DxLayer(Maps3DX.MapLayers.GroupLayer layer)
		{
			return null;
		}
	}
}
