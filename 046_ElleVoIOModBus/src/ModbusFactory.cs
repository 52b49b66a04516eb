/*
 * Registers with MEF as an IDeviceFactory, with display metadata, and builds a new Modbus device
 * for each requested Guid.
 */
using System;
using System.ComponentModel.Composition;

using ElleVo.IODevice;

namespace ElleVo.IO.Modbus
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Modbus), "Modbus Slave")]
    public class ModbusFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new Modbus(id);
        }
    }
}
