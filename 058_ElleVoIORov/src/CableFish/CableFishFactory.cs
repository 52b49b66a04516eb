/*
 * Exported through MEF as an IDeviceFactory, so the host can discover it and create a
 * CableFishDevice for a given id.
 */
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.Rov.CableFish
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(CableFishDevice), "Cable Fish")]
    public class CableFishFactory : IDeviceFactory
    {
        public Device CreateDevice(System.Guid id)
        {
            return new CableFishDevice(id);
        }
    }
}
