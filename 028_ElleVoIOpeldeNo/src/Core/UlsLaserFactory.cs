/*
 * Exported through MEF as an IDeviceFactory so the host can create a UlsLaser for a given device
 * id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO._peldeNo.Core
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(UlsLaser), "ULS Laser")]
    public class UlsLaserFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new UlsLaser(id);
        }
    }
}
