/*
 * Event arguments that carry one INetworkServiceClient; the constructor throws
 * ArgumentNullException on null, so handlers can read NetworkServiceClient without checking it.
 */
using System;

namespace ElleVo.NetworkService.Models
{
    public class NetworkServiceClientEventArgs : EventArgs
    {
        public NetworkServiceClientEventArgs(INetworkServiceClient value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            NetworkServiceClient = value;
        }

        public INetworkServiceClient NetworkServiceClient { get; private set; }
    }
}
