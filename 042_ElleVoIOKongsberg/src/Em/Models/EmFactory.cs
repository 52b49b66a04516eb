/*
 * Exported through MEF as an IDeviceFactory labelled "Kongsberg EM". It receives the logger
 * factory by constructor injection and gives each new EmDevice its own typed logger.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using ElleVo.IODevice;

namespace ElleVo.IO.Kongsberg.Em.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(EmDevice), "Kongsberg EM")]
    public class EmFactory : IDeviceFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        [ImportingConstructor]
        public EmFactory(ILoggerFactory loggerFactory) {
            _loggerFactory = loggerFactory;
        }

        public Device CreateDevice(System.Guid id) {
            return new EmDevice(id, _loggerFactory.CreateLogger<EmDevice>()); ;
        }
    }
}
