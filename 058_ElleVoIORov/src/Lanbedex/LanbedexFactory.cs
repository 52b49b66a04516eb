using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.Rov.Lanbedex
{
    /// <summary>
    /// Found by MEF through the IDeviceFactory export; the "LANBEDEX" metadata names the device type it
    /// creates.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(LanbedexDevice), "LANBEDEX")]
    public class LanbedexFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new LanbedexDevice(id);
        }
    }
}
