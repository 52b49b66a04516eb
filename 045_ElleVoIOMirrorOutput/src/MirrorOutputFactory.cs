using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.MirrorOutput
{
    /// <summary>
    /// Factory class used to export the device to MEF container
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(MirrorOutput), "Mirror Output")]
    class MirrorOutputFactory : IDeviceFactory
    {
        public Device CreateDevice(System.Guid id)
        {
            // The id passed in is the one the device keeps, and it is also the seed for the IO
            // strategy id derived in the constructor.
            return new MirrorOutput(id);
        }
    }
}
