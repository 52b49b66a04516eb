/*
 * Builds a Device for the given identifier.
 */
using System;

namespace ElleVo.IODevice
{
    public interface IDeviceFactory
    {
        Device CreateDevice(Guid id);
    }
}
