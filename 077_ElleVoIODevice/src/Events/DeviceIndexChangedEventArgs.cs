using ElleVo.NavViewCore.Observations;

namespace ElleVo.IODevice.Events
{
    /// <summary>
    /// Sent when a device moves within the collection, from OldIndex to NewIndex.
    /// </summary>
    public class DeviceIndexChangedEventArgs : DeviceCollectionChangedEventArgs
    {
        public DeviceIndexChangedEventArgs(Device device, int oldIndex, int newIndex)
            : base(device)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; private set; }

        public int NewIndex { get; private set; }
    }
}
