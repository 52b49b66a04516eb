/*
 * Exported through MEF as an IDeviceFactory tagged "TRDIPD0"; each call creates a new TRdiPd0
 * device with the given id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.TrdiPd0
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(TRdiPd0), "TRDIPD0")]
    public class TRdiDriversFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new TRdiPd0(id);
        }
    }
}
