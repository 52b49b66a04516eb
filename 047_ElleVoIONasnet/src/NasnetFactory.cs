/*
 * Exported as an IDeviceFactory through MEF so the host can find it and create a Nasnet device for
 * a given id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Nasnet
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Nasnet), "Imenco Nasnet")]
    class NasnetFactory : IDeviceFactory
    {
        #region IDeviceFactory Members

        public Device CreateDevice(Guid id)
        {
            return new Nasnet(id);
        }

        #endregion
    }
}
