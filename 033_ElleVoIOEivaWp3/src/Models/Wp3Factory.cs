/*
 * MEF-exported factory that builds Wp3Device instances. The importing constructor receives the
 * waypoint service and the logger factory once. Each CreateDevice call passes both to a new device
 * with the given id, along with a logger typed to Wp3Device.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;
using ElleVo.Waypoints;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Wp3Device), "EIVA WP3")]
    public class Wp3Factory : IDeviceFactory
    {
        private readonly IWaypointService waypointService;
        private readonly ILoggerFactory loggerFactory;

        [ImportingConstructor]
        public Wp3Factory(IWaypointService waypointService, ILoggerFactory loggerFactory)
        {
            this.waypointService = waypointService;
            this.loggerFactory = loggerFactory;
        }

        public Device CreateDevice(Guid id)
        {
            return new Wp3Device(id, waypointService, loggerFactory.CreateLogger<Wp3Device>());
        }
    }
}
