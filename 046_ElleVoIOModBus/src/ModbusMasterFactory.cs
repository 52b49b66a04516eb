/*
 * Exported through MEF as an IDeviceFactory; CreateDevice returns a new ModbusMaster carrying the
 * requested id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common;
using ElleVo.IODevice;

namespace ElleVo.IO.Modbus;

/// <summary>
/// Exports ModbusMasterFactory for MEF IoC
/// </summary>
[Export(typeof(IDeviceFactory))]
[DeviceMetadataAttribute(typeof(ModbusMaster), "Modbus Master")]
public class ModbusMasterFactory : IDeviceFactory
{

    public Device CreateDevice(Guid id)
    {
        return new ModbusMaster(id);
    }
}
