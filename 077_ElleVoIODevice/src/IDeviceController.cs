/*
 * A contract for a service that holds the devices. It creates a device from a type name, adds
 * devices, records all of them to a raw file in a chosen format, and saves or loads configuration.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice.Events;

namespace ElleVo.IODevice
{
    public interface IDeviceController : IUniqueName, IDeviceService
    {
        event EventHandler<DeviceCollectionChangedEventArgs> CollectionChanged;

        event EventHandler<EventArgs> DeviceModified;

        Device CreateDevice(string typeName);

        void AddDevice(Device item);

        // device control operations
        void RecordAllDevices(RawFileFormat fileFormat);
        void SaveConfig();
        void LoadConfig();
    }
}
