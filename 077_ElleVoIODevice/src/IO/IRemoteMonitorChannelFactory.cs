/*
 * Creates an IOChannel for the device with the given identifier.
 */
using System;

namespace ElleVo.IODevice.IO
{
    public interface IRemoteMonitorChannelFactory
    {
        IOChannel Create(Guid deviceId);
    }
}
