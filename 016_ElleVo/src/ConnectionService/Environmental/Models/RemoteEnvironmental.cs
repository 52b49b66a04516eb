/*
 * A connection that reports itself as not local, serializes under the type name
 * RemoteEnvironmental, uses an EnvironmentalNetworkSubscriber as its network link and
 * RemoteViewModelFactory for its configuration screen and map display.
 */
using System;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Microsoft.Extensions.Logging;
using ElleVo.ConnectionService.Environmental.NetworkServices;

namespace ElleVo.ConnectionService.Environmental.Models
{
    internal class RemoteEnvironmental : Environmental
    {
        internal const string SerializationTypeName = "RemoteEnvironmental";

        public RemoteEnvironmental(Guid id, ILogger logger)
            : base(id, logger)
        {
            this.ConnectionViewModelFactory = new RemoteViewModelFactory(this);
        }

        public override bool IsLocal => false;

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new EnvironmentalNetworkSubscriber(this, webController);
        }
    }
}
