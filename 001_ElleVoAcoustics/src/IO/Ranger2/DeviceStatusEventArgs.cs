/*
 * Wraps a list of DeviceStatus values as event data, with conversions both ways, so a
 * List<DeviceStatus> can be passed where these args are expected and read back by a cast.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class DeviceStatusEventArgs : EventArgs
    {
        public static implicit operator DeviceStatusEventArgs(List<DeviceStatus> value)
        {
            return new DeviceStatusEventArgs(value);
        }

        public static explicit operator List<DeviceStatus>(DeviceStatusEventArgs e)
        {
            return e.DeviceStatus;
        }

        public DeviceStatusEventArgs(List<DeviceStatus> value)
        {
            DeviceStatus = value;
        }

        public List<DeviceStatus> DeviceStatus { get; private set; }
    }
}
