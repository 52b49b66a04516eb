/*
 * Models a towed body whose calculation is not done here. It reports itself as not local and
 * serializes under its own type name. For an initial heading request it only raises
 * InitializeHeading for listeners, and CreateNetworkServiceClient builds its network subscriber. A
 * coordinate handler lets a single projected point set the heading of any towed body. A view model
 * factory supplies the config dialog, the 2D map layer and the 3D layer for the remote body, but
 * refuses the 3Dx layer.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics.Extensions;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.TowedBody.Events;
using ElleVo.ConnectionService.TowedBody.NetworkServices;
using ElleVo.ConnectionService.TowedBody.ViewModels;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.Maps3DX.ViewModels;
using IConnectionViewModelFactory = ElleVo.ConnectionService.Interfaces.IConnectionViewModelFactory;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    internal class RemoteTowedBody : TowedBody
    {
        /// <summary>
        /// TowedBody.ToXElement writes this value into the Type attribute to record which subclass
        /// produced the element.
        /// </summary>
        internal const string SerializationTypeName = "RemoteTowedBody";

        public RemoteTowedBody(Guid id)
            : base(id)
        {
            ConnectionViewModelFactory = new RemoteViewModelFactory(this);
        }

        public override bool IsLocal => false;

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }

        public override void SetInitialHeading(Geographic2D geographic2D)
        {
            // A null or invalid position is dropped without raising the event. This also keeps the
            // event args constructor from throwing.
            if (geographic2D is not null && geographic2D.IsValid)
            {
                NotifyInitializeHeading(geographic2D);
            }
        }

        public event EventHandler<InitialHeadingEventArgs> InitializeHeading;
        public void NotifyInitializeHeading(Geographic2D targetGeographic2D)
        {
            // The position is converted implicitly to InitialHeadingEventArgs, whose constructor
            // throws on a null or invalid value, so direct callers must pass a valid position.
            InitializeHeading?.Invoke(this, targetGeographic2D);
        }

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new TowedBodyNetworkSubscriber(this, webController);
        }
    }

    internal class TowedBodyAcceptCoordinates : IAcceptCoordinates
    {
        private readonly TowedBody towedBody;

        /// <summary>
        /// There are no child handlers; the list is always empty.
        /// </summary>
        public IReadOnlyList<IAcceptCoordinates> Children { get; } = new List<IAcceptCoordinates>();

        public TowedBodyAcceptCoordinates(TowedBody towedBody)
        {
            this.towedBody = towedBody;
        }

        public string DisplayName => towedBody.Name + " (Set direction)";

        /// <summary>
        /// The coordinate itself is ignored; the answer depends only on whether the body is enabled
        /// and has a nonzero algorithm.
        /// </summary>
        public bool CanProcess(Projected2D coordinate)
        {
            return towedBody.CanInitializeHeading;
        }

        public void Process(Projected2D coordinate)
        {
            // The projected point is converted to geographic coordinates and handed to the body's
            // own SetInitialHeading override.
            towedBody.SetInitialHeading(coordinate.ToGeographic2D());
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            // Lists of coordinates are not accepted: CanProcess returns false and Process does
            // nothing.
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
        }

        public void Dispose()
        {
        }
    }

    internal class RemoteViewModelFactory : IConnectionViewModelFactory
    {
        private readonly RemoteTowedBody remoteTowedBody;

        public RemoteViewModelFactory(RemoteTowedBody remoteTowedBody)
        {
            // A null body throws immediately, so every factory method can use the field without
            // checks.
            this.remoteTowedBody = remoteTowedBody ?? throw new ArgumentNullException();
        }

        public Screen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new RemoteTowedBodyConfigViewModel(remoteTowedBody, dialogButtons);
        }

        public object ExplorerSymbol => ElleVo.ResourceLibrary.Fonts.IconTextBlock.GetIconTextBlock(ElleVo.ResourceLibrary.Fonts.IconSymbol.ConnectionStatus);

        public void AddToMap(MapLayerViewModel parentMapLayerViewModel)
        {
            // An entity layer is created for the body, wrapped in a MapViewModel and registered
            // with the parent; RemoveFromMap later removes it by the body's Id.
            var mapEntityLayer = parentMapLayerViewModel.CreateEntityLayer(remoteTowedBody);

            parentMapLayerViewModel.AddMapEntityLayerViewModel(new ViewModels.MapViewModel(remoteTowedBody, mapEntityLayer));
        }

        public void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel)
        {
            parentMapLayerViewModel.RemoveAndCleanupMapEntityLayerViewModel(remoteTowedBody.Id);
        }

        public IDisposable CreateMap3DLayer(LayerControl layerControl)
        {
            return new TowedBody3DMap(layerControl, remoteTowedBody);
        }

        public IUpdateable3DxMapItem CreateMap3DxLayer(GroupLayer layer)
        {
            // Remote bodies have no 3Dx layer, so this call always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
