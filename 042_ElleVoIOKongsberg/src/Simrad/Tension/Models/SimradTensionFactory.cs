/*
 * A MEF-exported factory that creates SimradTension devices under the display name "Simrad
 * Tension" and gives each one a logger from the imported logger factory.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

using Microsoft.Extensions.Logging;

namespace ElleVo.IO.Kongsberg.Simrad.Tension.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(SimradTension), "Simrad Tension")]
    public class SimradTensionFactory : IDeviceFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        [ImportingConstructor]
        public SimradTensionFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public Device CreateDevice(Guid id)
        {
            return new SimradTension(id, _loggerFactory.CreateLogger<SimradTension>());
        }
    }
}
