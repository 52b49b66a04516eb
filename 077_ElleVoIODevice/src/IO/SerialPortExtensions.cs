using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace ElleVo.IODevice.IO
{
    public static class SerialPortExtensions
    {
        /// <summary>
        /// The system's serial port names, sorted, with the given port's own name added when it
        /// is not among them (a port configured on another machine stays selectable). With
        /// checkAvailability, each port is probed by opening it (and closing it at once): the given port
        /// counts as available while it is open itself; ports that cannot be probed are unknown.
        /// </summary>
        public static IEnumerable<PortNameAndStatus> GetAvailablePorts(SerialPort serialPort, bool checkAvailability)
        {
            var names = new List<string>();
            try
            {
                names.AddRange(SerialPort.GetPortNames());
            }
            catch (Exception)
            {
                // No serial port support on this machine: only the configured name is offered.
            }

            if (serialPort != null && !string.IsNullOrEmpty(serialPort.PortName))
            {
                names.Add(serialPort.PortName);
            }

            return names.Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(i => i, StringComparer.OrdinalIgnoreCase)
                .Select(name => new PortNameAndStatus(name, checkAvailability ? IsAvailable(serialPort, name) : null))
                .ToList();
        }

        private static bool? IsAvailable(SerialPort serialPort, string portName)
        {
            if (serialPort != null && serialPort.IsOpen && string.Equals(serialPort.PortName, portName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                IntPtr handle = SerialPortStatus.CreateFile(@"\\.\" + portName,
                    SerialPortStatus.DesiredAccess.GENERIC_READ | SerialPortStatus.DesiredAccess.GENERIC_WRITE, SerialPortStatus.ShareMode.NotShared, IntPtr.Zero,
                    SerialPortStatus.CreationDisposition.OPEN_EXISTING, SerialPortStatus.FlagsAndAttributes.None, IntPtr.Zero);
                if (handle.ToInt64() == SerialPortStatus.INVALID_HANDLE_VALUE)
                {
                    return false;
                }

                SerialPortStatus.CloseHandle(handle);
                return true;
            }
            catch (Exception)
            {
                // No Win32 comm API (another platform): the status stays unknown.
                return null;
            }
        }
    }
}
