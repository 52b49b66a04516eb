using ElleVo.IODevice;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.IO.TotalStation
{
    /// <summary>
    /// Exported through MEF so the host can find this factory and create total station devices by
    /// their metadata.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(TotalStation), "Total Station")]
    public class TotalStationFactory : IDeviceFactory
    {
        /// <summary>
        /// The function that creates an instance of a device
        /// </summary>
        /// <returns>An instance of the device</returns>
        public Device CreateDevice(Guid id)
        {
            return new TotalStation(id);
        }
    }
}
