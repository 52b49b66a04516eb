/*
 * Exported through MEF as an IDeviceFactory tagged "TSS", which creates Tss devices with the
 * supplied id.
 */
using ElleVo.IODevice;
using System.ComponentModel.Composition;

namespace ElleVo.IO.Tss
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Tss), "TSS")]
    public class TssFactory : IDeviceFactory
    {
        public Device CreateDevice(System.Guid id)
        {
            return new Tss(id);
        }
    }
}
