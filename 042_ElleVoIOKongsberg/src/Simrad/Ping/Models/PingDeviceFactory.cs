/*
 * A MEF-exported factory that creates PingDevice instances under the display name "Simrad Ping
 * (ASCII)" and gives each one a logger from the imported logger factory.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

using Microsoft.Extensions.Logging;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(PingDevice), "Simrad Ping (ASCII)")]
    public class PingDeviceFactory : IDeviceFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        [ImportingConstructor]
        public PingDeviceFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public Device CreateDevice(Guid id)
        {
            return new PingDevice(id, _loggerFactory.CreateLogger<PingDevice>());
        }
    }
}
