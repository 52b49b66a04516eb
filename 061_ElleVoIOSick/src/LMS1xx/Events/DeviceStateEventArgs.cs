/*
 * Carries a DeviceState as event data, with an implicit conversion from the enum and an explicit
 * one back; casting a null args instance back throws NullReferenceException.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class DeviceStateEventArgs : EventArgs
    {
        public static implicit operator DeviceStateEventArgs(DeviceState deviceState)
        {
            return new DeviceStateEventArgs(deviceState);
        }

        public static explicit operator DeviceState(DeviceStateEventArgs e)
        {
            return e.DeviceState;
        }

        public DeviceStateEventArgs(DeviceState deviceState)
        {
            this.DeviceState = deviceState;
        }

        public DeviceState DeviceState { get; private set; }
    }
}
