/*
 * Metadata for a device kind: a module Type and a name.
 */
using System;

namespace ElleVo.IODevice
{
    public interface  IDeviceMetaData
    {
        Type Module { get; }

        string Name { get; }

    }
}
