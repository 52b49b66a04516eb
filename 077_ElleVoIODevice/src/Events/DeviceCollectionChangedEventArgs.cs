/*
 * Base event arguments that name the Device whose membership in a collection changed. Subclasses
 * mark whether it was added or removed.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IODevice.Events
{
    public class DeviceCollectionChangedEventArgs : EventArgs
    {
        public DeviceCollectionChangedEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; protected set; }
    }
}
