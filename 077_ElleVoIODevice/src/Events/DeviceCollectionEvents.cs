/*
 * Two subclasses that add no data. Handlers tell an added Device from a removed one only by the
 * runtime type of the arguments.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IODevice.Events
{
    public class DeviceAddedEventArgs : DeviceCollectionChangedEventArgs
    {
        public DeviceAddedEventArgs(Device device)
            : base(device)
        {

        }
    }

    public class DeviceRemovedEventArgs : DeviceCollectionChangedEventArgs
    {
        public DeviceRemovedEventArgs(Device device)
            : base(device)
        {

        }
    }
}
