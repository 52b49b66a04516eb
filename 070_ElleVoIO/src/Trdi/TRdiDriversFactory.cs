/*
 * Exported through MEF as the device factory for the "TRDI ADCP" entry; each call creates a new
 * TRdiPD4Driver with the given id.
 */
using ElleVo.IODevice;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.IO.Trdi
{
    [Export(typeof(IDeviceFactory)), DeviceMetadata(typeof(TRdiPD4Driver), "TRDI ADCP")]
    public class TRdiDriversFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new TRdiPD4Driver(id);
        }
    }
    
}
