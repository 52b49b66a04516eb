/*
 * MEF exports this as an IDeviceFactory with "Configurable Output" metadata, building a new
 * ConfigurableOutput for each requested id.
 */
using Caliburn.Micro;
using ElleVo.IODevice;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.IO.ConfigurableOutput
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(ConfigurableOutput), "Configurable Output")]
    public class ConfigurableOutputFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new ConfigurableOutput(id);
        }
    }
}
