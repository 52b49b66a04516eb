/*
 * Carries a DeviceStatusInfo as event data. Unlike the filter and scan args, the constructor does
 * not check for null, so a null status passes through both conversions.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class DeviceStatusEventArgs : EventArgs
    {
        public static implicit operator DeviceStatusEventArgs(DeviceStatusInfo deviceStatus)
        {
            return new DeviceStatusEventArgs(deviceStatus);
        }

        public static explicit operator DeviceStatusInfo(DeviceStatusEventArgs e)
        {
            return e.DeviceStatus;
        }

        public DeviceStatusEventArgs(DeviceStatusInfo deviceStatus)
        {
            this.DeviceStatus = deviceStatus;
        }

        public DeviceStatusInfo DeviceStatus { get; private set; }
    }
}
