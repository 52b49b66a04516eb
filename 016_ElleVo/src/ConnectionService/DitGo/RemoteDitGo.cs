/*
 * Remote variant of the calculation connection. It reports IsLocal as false, serializes as
 * "RemoteDitGo", and gets its data through a DitGoNetworkSubscriber created for each web
 * controller. Marking a cable body does no local work; it only raises MarkCableBodyTrigger for
 * subscribers. Its view-model factory supplies a configuration dialog and an explorer icon, and
 * adds nothing to 2D or 3D maps.
 */
using System;

using Microsoft.Extensions.Logging;

using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.ConnectionService.DitGo.NetworkServices;
using ElleVo.ConnectionService.DitGo.ViewModels;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.ConnectionService.DitGo
{
    internal class RemoteDitGo : DitGo
    {
        internal const string SerializationTypeName = "RemoteDitGo";

        public RemoteDitGo(Config config, ILogger<DitGo> logger)
            : base(config, logger)
        {
            ConnectionViewModelFactory = new RemoteViewModelFactory(this);

        }

        public override bool IsLocal => false;

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }

        /// <summary>
        /// CanMarkCableBody is not checked here; the trigger is raised on every call.
        /// </summary>
        public override void MarkCableBody()
        {
            NotifyMarkCableBodyTrigger();
        }

        public event EventHandler<EventArgs> MarkCableBodyTrigger;
        public void NotifyMarkCableBodyTrigger()
        {
            MarkCableBodyTrigger?.Invoke(this, EventArgs.Empty);
        }


        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController) => 
                        new DitGoNetworkSubscriber(this, webController);
    }


    internal class RemoteViewModelFactory : Interfaces.IConnectionViewModelFactory
    {
        private readonly RemoteDitGo remoteDitGo;

        public RemoteViewModelFactory(RemoteDitGo remoteDitGo)
        {
            // A null owner throws at construction.
            this.remoteDitGo = remoteDitGo ?? throw new ArgumentNullException();
        }

        public Caliburn.Micro.Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new RemoteDitGoConfigViewModel(remoteDitGo, dialogButtons);
        }

        public object ExplorerSymbol => IconTextBlock.GetIconTextBlock(IconSymbol.CableCounter);

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
        }

        /// <summary>
        /// Both 3D hooks return null, so no 3D layer is created for a remote connection.
        /// </summary>
        public IDisposable CreateMap3DLayer(LayerControl layerControl) => null;

        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer) => null;

    }
}
