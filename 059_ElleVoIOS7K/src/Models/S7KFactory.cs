/*
 * MEF exports this factory as an IDeviceFactory linked to S7KDevice, and the imported logger
 * factory gives each device it creates a typed logger.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.S7K.Models;

[Export(typeof(IDeviceFactory))]
[DeviceMetadata(typeof(S7KDevice), "S7K")]
public class S7KFactory : IDeviceFactory
{
    private ILoggerFactory _loggerFactory;

    [ImportingConstructor]
    public S7KFactory(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    public Device CreateDevice(Guid id)
    {
        return new S7KDevice(id, Microsoft.Extensions.Logging.LoggerFactoryExtensions.CreateLogger<S7KDevice>(_loggerFactory));
    }
}
