/*
 * Exposes the current devices as an enumerable sequence.
 */
using System.Collections.Generic;

namespace ElleVo.IODevice
{
    public interface IDeviceService
    {
        IEnumerable<Device> Devices { get; }

    }
}
