/*
 * Exported through MEF as an IDeviceFactory, it builds a ConfigurableInput device for the given
 * Guid on request.
 */
using ElleVo.IODevice;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.IO.ConfigurableInput
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof (ConfigurableInput), "Configurable Input")]
    public class ConfigurableInputFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new ConfigurableInput(id);
        }
    }
}
