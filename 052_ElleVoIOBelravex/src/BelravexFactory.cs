/*
 * Exported through MEF as an IDeviceFactory with metadata naming BelravexDevice; it creates one
 * new device for each requested id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.Belravex
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(BelravexDevice), "Belravex")]
    public class BelravexFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new BelravexDevice(id);
        }
    }
}
