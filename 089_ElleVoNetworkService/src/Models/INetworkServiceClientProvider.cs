using System;
using System.Collections.Generic;

using ElleVo.Common.Interfaces;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Source of the service clients that carry incoming network requests; consumers should track
    /// the added and removed events rather than caching the list once.
    /// </summary>
    public interface INetworkServiceClientProvider : IUniqueName
    {
        /// <summary>
        /// Gets the service clients which are transmitters of incoming network requests
        /// </summary>
        IEnumerable<INetworkServiceClient> ServiceClients { get; }

        /// <summary>
        /// Occurs when a <see cref="INetworkServiceClient"/> is added to the <see cref="NetworkService"/>
        /// </summary>
        event EventHandler<NetworkServiceClientEventArgs> ServiceClientAdded;

        /// <summary>
        /// Occurs when a <see cref="INetworkServiceClient"/> is removed from the <see cref="NetworkService"/>
        /// </summary>
        event EventHandler<NetworkServiceClientEventArgs> ServiceClientRemoved;
    }
}
