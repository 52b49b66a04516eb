/*
 * Bit flags that choose which device controls to offer. Values combine with bitwise OR, and
 * AllowAll sets all six bits, giving 0x3F.
 */
using System;

namespace ElleVo.Devices
{
    [Flags]
    public enum DeviceControlOptions
    {
        None = 0x00,
        ConfigureComms = 0x01,
        ConfigureDevice = 0x02,
        DeviceStatusWindow = 0x04,
        ShowComms = 0x08,
        RecordingButtonAndStatusColumn = 0x10,
        WriteToFileButton = 0x20,
        AllowAll = ConfigureComms | ConfigureDevice | DeviceStatusWindow | ShowComms | RecordingButtonAndStatusColumn | WriteToFileButton
    };
}
