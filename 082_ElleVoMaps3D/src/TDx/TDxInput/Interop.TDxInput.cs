/*
 * Declares two COM event delegates for a 3D input device. Both are marked with TypeIdentifier so
 * they are matched by GUID and name as embedded interop types. The device-change handler receives
 * one reserved integer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TDx.TDxInput
{
    [TypeIdentifier("7858b9e0-5793-4be4-9b53-661d922790d2", "TDx.TDxInput._ISimpleDeviceEvents_DeviceChangeEventHandler")]
    public delegate void _ISimpleDeviceEvents_DeviceChangeEventHandler([In] int reserved);
    [TypeIdentifier("7858b9e0-5793-4be4-9b53-661d922790d2", "TDx.TDxInput._ISensorEvents_SensorInputEventHandler")]
    public delegate void _ISensorEvents_SensorInputEventHandler();
}
