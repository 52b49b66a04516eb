/*
 * Exported through MEF as an IDeviceFactory; each call builds a new QuavevikEvnevio with the given
 * id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.QuavevikEvnevio
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(QuavevikEvnevio), "QuavevikEvnevio")]
    public class QuavevikEvnevioFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id) => new QuavevikEvnevio(id);
    }
}
