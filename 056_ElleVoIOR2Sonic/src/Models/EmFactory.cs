/*
 * Exported through MEF as the device factory for R2Sonic devices. The container supplies the
 * logger factory, and each CreateDevice call builds a new R2SonicDevice with the given id and its
 * own typed logger.
 */
using System.ComponentModel.Composition;
using ElleVo.IODevice;
using Microsoft.Extensions.Logging;


namespace ElleVo.IO.R2Sonic.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(R2SonicDevice), "R2Sonic")]
    public class EmFactory : IDeviceFactory
    {
        private ILoggerFactory _loggerFactory;

        [ImportingConstructor]
        public EmFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }
        
        public Device CreateDevice(System.Guid id)
        {
            var logger = _loggerFactory.CreateLogger<R2SonicDevice>();
            return new R2SonicDevice(id,logger);
        }
    }
}
