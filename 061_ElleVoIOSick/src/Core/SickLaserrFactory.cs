using ElleVo.IODevice;
using System.ComponentModel.Composition;

namespace ElleVo.IO.Sick.Core
{
    /// <summary>
    /// Class to attach metadata to a SickLaser device instance.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(SickLaser), "SICK Laser")]
    public class SickLaserrFactory : IDeviceFactory
    {
        public Device CreateDevice(System.Guid id)
        {
            // Each call creates a new device using the given id.
            Device device = new SickLaser(id);
            return device;
        }
    }
}
