/*
 * Holds one device status reading: the status, a timestamp and three LED flags, all settable.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx
{
    class DeviceStatusInfo
    {
        public DeviceStatus DeviceStatus { get; set; }
        public DateTime Timestamp { get; set; }
        public bool LED1 { get; set; }
        public bool LED2 { get; set; }
        public bool LED3 { get; set; }
    }
}
